// Stand-in for Microsoft.WindowsAzure.Storage.Table.DataServices.TableServiceEntity, which
// WindowsAzure.Storage 9.x no longer ships: an entity with a DateTime Timestamp that 9.3.3's table
// client reads and writes by reflection over its public properties.
using System;
using System.Collections.Generic;
using Microsoft.WindowsAzure.Storage;

namespace Microsoft.WindowsAzure.Storage.Table.DataServices
{
    public class TableServiceEntity : ITableEntity
    {
        public string PartitionKey { get; set; }
        public string RowKey { get; set; }
        public DateTime Timestamp { get; set; }
        public string ETag { get; set; }

        DateTimeOffset ITableEntity.Timestamp
        {
            get { return new DateTimeOffset(DateTime.SpecifyKind(Timestamp, DateTimeKind.Utc)); }
            set { Timestamp = value.UtcDateTime; }
        }

        public virtual void ReadEntity(IDictionary<string, EntityProperty> properties, OperationContext operationContext)
        {
            TableEntity.ReadUserObject(this, properties, operationContext);
        }

        public virtual IDictionary<string, EntityProperty> WriteEntity(OperationContext operationContext)
        {
            return TableEntity.WriteUserObject(this, operationContext);
        }
    }
}
