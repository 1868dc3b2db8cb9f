/*
 * Bindable model of a scheduled task: its name, enabled flag, last run times, and the collections
 * of actions and schedules. TaskProvider maps it to and from a table row, and a null run time
 * means the task has not run.
 */
using System;
using System.Collections.ObjectModel;

namespace BackupContracts.Tasks
{
    public class Task : ModelBase
    {
        private string _Id;
        private string _Name;
        private bool _Enabled;
        private DateTimeOffset? _LastExecution;
        private DateTimeOffset? _LastExecutionStart;
        private ObservableCollection<TaskAction> _Actions;
        private ObservableCollection<Schedule> _Schedules;

        /// <summary>
        /// Both collections start empty, so callers and TaskProvider can add items without a null
        /// check. Assigning a new collection raises PropertyChanged, but a change inside one raises
        /// only that collection's own events.
        /// </summary>
        public Task()
        {
            Actions = new ObservableCollection<TaskAction>();
            Schedules = new ObservableCollection<Schedule>();
        }

        public string Id { get { return _Id; } set { SetField(ref _Id, value, () => Id); } }
        public string Name { get { return _Name; } set { SetField(ref _Name, value, () => Name); } }
        public bool Enabled { get { return _Enabled; } set { SetField(ref _Enabled, value, () => Enabled); } }
        public DateTimeOffset? LastExecution { get { return _LastExecution; } set { SetField(ref _LastExecution, value, () => LastExecution); } }
        public DateTimeOffset? LastExecutionStart { get { return _LastExecutionStart; } set { SetField(ref _LastExecutionStart, value, () => LastExecutionStart); } }
        public ObservableCollection<TaskAction> Actions { get { return _Actions; } set { SetField(ref _Actions, value, () => Actions); } }
        public ObservableCollection<Schedule> Schedules { get { return _Schedules; } set { SetField(ref _Schedules, value, () => Schedules); } }
    }
}
