/*
 * Generic access to one Azure table of entities of type T. A derived class names the table, and
 * the constructor opens it, creating it if needed. Upsert, Delete, GetEntity and CreateQuery each
 * run against that one table.
 */
using System.Linq;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Table.DataServices;

namespace BackupManager.Storage
{
    public abstract class TableContextBase<T> where T : TableServiceEntity, new()
    {
        private CloudTable _Table;

        public TableContextBase(CloudTableClient cloudTableClient)
        {
            // GetTableName runs from the base constructor, before the derived constructor body, so
            // it must not rely on derived fields.
            _Table = cloudTableClient.GetTableReference(GetTableName());
            _Table.CreateIfNotExists();
        }

        public abstract string GetTableName();

        public void Upsert(T entity)
        {
            // A merge leaves the stored value of a property that is sent as null.
            bool keepStoredValues = typeof(T).GetProperties()
                .Any(p => p.IsDefined(typeof(DoNotUpdateIfIsNullAttribute), true) && p.GetValue(entity) == null);

            // For example, a property marked DoNotUpdateIfIsNull that is null picks InsertOrMerge;
            // otherwise InsertOrReplace overwrites the whole row.
            _Table.Execute(keepStoredValues ? TableOperation.InsertOrMerge(entity) : TableOperation.InsertOrReplace(entity));
        }

        public void Delete(string partitionKey, string rowKey)
        {
            // The wildcard ETag deletes the row whatever its current version.
            _Table.Execute(TableOperation.Delete(new T() { PartitionKey = partitionKey, RowKey = rowKey, ETag = "*" }));
        }

        public T GetEntity(string partitionKey, string rowKey)
        {
            return (T)_Table.Execute(TableOperation.Retrieve<T>(partitionKey, rowKey)).Result;
        }

        public IQueryable<T> CreateQuery()
        {
            return _Table.CreateQuery<T>();
        }
    }
}
