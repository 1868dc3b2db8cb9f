/*
 * Maps tasks and maintenance tasks between their models and TaskEntity rows of one table, telling
 * them apart only by partition key. Each public method makes a new TaskEntityContext, so every
 * call reopens the table. A task's actions go through an XmlSerializer that skips
 * SqlDatabase.Server, and its schedules go through a second serializer. On load, the schedule id
 * lists are read back from the XML separately. A null run time is stored as the 1601 date and
 * turned back into null on read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using BackupContracts.Sql;
using BackupContracts.Tasks;
using BackupManager.Storage;
using BackupManager.Tasks.Data;
using Microsoft.WindowsAzure.Storage;

namespace BackupManager.Tasks
{
    /// <summary>
    /// Keeps tasks (partition "tasks") and maintenance tasks (partition "maintenance") in one table;
    /// a task's actions and schedules are stored as XML.
    /// </summary>
    public class TaskProvider
    {
        private const string _TaskPartitionKey = "tasks";
        private const string _MaintenancePartitionKey = "maintenance";

        /// <summary>
        /// Built once and shared, since building an XmlSerializer is costly.
        /// </summary>
        private static readonly XmlSerializer _ScheduleSerializer = new XmlSerializer(typeof(List<Schedule>));
        /// <summary>
        /// A serializer built with attribute overrides is not cached by the framework, so it is
        /// built once and kept in a static field.
        /// </summary>
        private static readonly XmlSerializer _ActionSerializer = CreateActionSerializer();

        private CloudStorageAccount _StorageAccount;

        public TaskProvider(CloudStorageAccount storageAccount)
        {
            _StorageAccount = storageAccount;
        }

        /// <summary>
        /// A fresh context per operation; its constructor calls CreateIfNotExists on the table each
        /// time.
        /// </summary>
        private TaskEntityContext CreateContext()
        {
            return new TaskEntityContext(_StorageAccount.CreateCloudTableClient());
        }

        #region Tasks

        public List<Task> ListTasks()
        {
            // The partition filter runs in the table query. The first ToList ends that query, so
            // EntityToModel then runs in memory, where any method may be called.
            return CreateContext().CreateQuery()
                .Where(entity => entity.PartitionKey == _TaskPartitionKey)
                .ToList()
                .Select(entity => EntityToModel(entity))
                .ToList();
        }

        public void UpsertTask(Task task)
        {
            // This replaces the whole row, because TaskEntity marks no property
            // DoNotUpdateIfIsNull. So RepeatEveryXMinutes is written as 0, and actions other than
            // SqlBackupTaskAction are dropped by OfType.
            var model = new TaskEntity()
            {
                PartitionKey = _TaskPartitionKey,
                RowKey = task.Id,
                Name = task.Name,
                Enabled = task.Enabled,
                LastExecution = TableStorageHelper.NullableDateTimeOffsetToDateTime(task.LastExecution),
                LastExecutionStart = TableStorageHelper.NullableDateTimeOffsetToDateTime(task.LastExecutionStart),
                // Only the database and its server id are kept: a server filled in may hold its password.
                Actions = Serialize(_ActionSerializer, task.Actions.OfType<SqlBackupTaskAction>()
                    .Select(a => (TaskAction)new SqlBackupTaskAction()
                    {
                        // An action without a database is stored with a null Database.
                        Database = a.Database == null ? null : new SqlDatabase() { Name = a.Database.Name, ServerId = a.Database.ServerId }
                    })
                    .ToList()),
                Schedules = Serialize(_ScheduleSerializer, task.Schedules.ToList())
            };

            CreateContext().Upsert(model);
        }

        /// <summary>
        /// Brings the task's own values up to date from storage; its actions and schedules stay the same objects.
        /// </summary>
        public void RefreshTask(Task task)
        {
            // A missing row gives a null entity, and the task is left as it was.
            var entity = CreateContext().GetEntity(_TaskPartitionKey, task.Id);
            if (entity != null)
                CopyValues(entity, task);
        }

        /// <summary>
        /// Ids and collections are left alone. A stored 1601 date turns back into null, so a task
        /// that never ran reads LastExecution as null.
        /// </summary>
        private static void CopyValues(TaskEntity entity, Task task)
        {
            task.Name = entity.Name;
            task.Enabled = entity.Enabled;
            task.LastExecution = TableStorageHelper.DateTimeToNullableDateTimeOffset(entity.LastExecution);
            task.LastExecutionStart = TableStorageHelper.DateTimeToNullableDateTimeOffset(entity.LastExecutionStart);
        }

        public void DeleteTask(string taskId)
        {
            // Goes through the context's wildcard-ETag delete, so the row is removed whatever its
            // version.
            CreateContext().Delete(_TaskPartitionKey, taskId);
        }

        private static Task EntityToModel(TaskEntity entity)
        {
            // The row key is the task's id.
            var task = new Task() { Id = entity.RowKey };
            CopyValues(entity, task);

            if (!string.IsNullOrEmpty(entity.Actions))
            {
                // An empty or missing Actions column yields no actions. Items are added one by one
                // into the collection the Task constructor created.
                foreach (var action in (List<TaskAction>)_ActionSerializer.Deserialize(new StringReader(entity.Actions)))
                    task.Actions.Add(action);
            }

            if (!string.IsNullOrEmpty(entity.Schedules))
            {
                var schedules = (List<Schedule>)_ScheduleSerializer.Deserialize(new StringReader(entity.Schedules));

                // The serializer adds the *Ids items to the copies that their getters return, so they are set here.
                var elements = XDocument.Parse(entity.Schedules).Root.Elements().ToList();
                // Pairs each schedule with the root's child element at the same index. This relies
                // on the serializer writing one element per list item, in order.
                for (int i = 0; i < schedules.Count; i++)
                {
                    // Each assignment replaces whatever the serializer left in these properties.
                    schedules[i].DaysIds = ReadIds(elements[i], "DaysIds");
                    schedules[i].DaysOfWeekIds = ReadIds(elements[i], "DaysOfWeekIds");
                    schedules[i].MonthsIds = ReadIds(elements[i], "MonthsIds");
                    task.Schedules.Add(schedules[i]);
                }
            }

            return task;
        }

        private static List<int> ReadIds(XElement schedule, string name)
        {
            var ids = schedule.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            // Finds the child by local name, ignoring namespaces, and casts each of its children
            // to int. For example, <DaysIds><int>1</int><int>15</int></DaysIds> gives [1, 15], and
            // a missing element gives an empty list.
            return ids == null ? new List<int>() : ids.Elements().Select(e => (int)e).ToList();
        }

        private static XmlSerializer CreateActionSerializer()
        {
            var overrides = new XmlAttributeOverrides();
            // Server is ignored in both directions, so a loaded SqlDatabase has a null Server and
            // only ServerId links it to its server.
            overrides.Add(typeof(SqlDatabase), "Server", new XmlAttributes() { XmlIgnore = true });
            // SqlBackupTaskAction is listed as an extra type, so its items inside a
            // List<TaskAction> serialize and deserialize as the derived type.
            return new XmlSerializer(typeof(List<TaskAction>), overrides, new[] { typeof(SqlBackupTaskAction) }, null, null);
        }

        private static string Serialize(XmlSerializer serializer, object value)
        {
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        #endregion

        #region Maintenance Tasks

        public List<MaintenanceTask> ListMaintenanceTasks()
        {
            // Same query pattern as ListTasks, over the maintenance partition; actions and
            // schedules are never read here.
            return CreateContext().CreateQuery()
                .Where(entity => entity.PartitionKey == _MaintenancePartitionKey)
                .ToList()
                .Select(entity =>
                {
                    var maintenanceTask = new MaintenanceTask() { Id = entity.RowKey };
                    CopyValues(entity, maintenanceTask);
                    return maintenanceTask;
                })
                .ToList();
        }

        public void UpsertTask(MaintenanceTask maintenanceTask)
        {
            // Also a full replace. Actions and Schedules are left null, so the row holds no XML.
            var model = new TaskEntity()
            {
                PartitionKey = _MaintenancePartitionKey,
                RowKey = maintenanceTask.Id,
                Name = maintenanceTask.Name,
                Enabled = maintenanceTask.Enabled,
                RepeatEveryXMinutes = maintenanceTask.RepeatEveryXMinutes,
                LastExecution = TableStorageHelper.NullableDateTimeOffsetToDateTime(maintenanceTask.LastExecution),
                LastExecutionStart = TableStorageHelper.NullableDateTimeOffsetToDateTime(maintenanceTask.LastExecutionStart)
            };

            CreateContext().Upsert(model);
        }

        public void RefreshTask(MaintenanceTask maintenanceTask)
        {
            // As with the task overload, a missing row changes nothing.
            var entity = CreateContext().GetEntity(_MaintenancePartitionKey, maintenanceTask.Id);
            if (entity != null)
                CopyValues(entity, maintenanceTask);
        }

        private static void CopyValues(TaskEntity entity, MaintenanceTask maintenanceTask)
        {
            maintenanceTask.Name = entity.Name;
            maintenanceTask.Enabled = entity.Enabled;
            // Only maintenance tasks copy RepeatEveryXMinutes; the task overload leaves it out.
            maintenanceTask.RepeatEveryXMinutes = entity.RepeatEveryXMinutes;
            maintenanceTask.LastExecution = TableStorageHelper.DateTimeToNullableDateTimeOffset(entity.LastExecution);
            maintenanceTask.LastExecutionStart = TableStorageHelper.DateTimeToNullableDateTimeOffset(entity.LastExecutionStart);
        }

        #endregion
    }
}
