/*
 * Edits a Schedule and shows only the input controls that fit its ScheduleType. The constructor
 * fills the type combo with the four schedule types once. Whenever the DataContext becomes a
 * Schedule, the control subscribes to that Schedule's PropertyChanged and drops the subscription
 * on the previous one. After that, every change to ScheduleType reruns the visibility update, so
 * the visible fields follow the chosen type.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BackupContracts.Tasks;
using BackupContracts;

namespace Silverlight
{
    public partial class EditTaskScheduleUserControl : UserControl
    {
        public EditTaskScheduleUserControl()
        {
            InitializeComponent();

            ScheduleTypeCombo.Items.Add(ScheduleType.OneTime);
            ScheduleTypeCombo.Items.Add(ScheduleType.Daily);
            ScheduleTypeCombo.Items.Add(ScheduleType.Weekly);
            ScheduleTypeCombo.Items.Add(ScheduleType.Monthly);
            
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(EditTaskScheduleUserControl_DataContextChanged);
        }

        void EditTaskScheduleUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing the old Schedule keeps a replaced model from still driving this
            // control's visibility.
            var oldModel = e.OldValue as Schedule;
            if (oldModel != null)
                oldModel.PropertyChanged -= Model_PropertyChanged;
            // If the new DataContext is not a Schedule, nothing is subscribed and the controls
            // keep their current visibility.
            if (Model != null) {
                Model.PropertyChanged += new PropertyChangedEventHandler(Model_PropertyChanged);
                UpdateScheduleTypeOptions();
            }
        }

        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored, since only a new ScheduleType changes which
            // controls are shown.
            if (e.PropertyName.Equals("ScheduleType"))
                UpdateScheduleTypeOptions();
        }

        private void UpdateScheduleTypeOptions()
        {
            // Everything is hidden first, so each case only turns on what its type needs. A type
            // outside the four cases leaves every option hidden.
            DaysOfWeekCombo.Visibility = Visibility.Collapsed;
            MonthsCombo.Visibility = Visibility.Collapsed;
            DaysCombo.Visibility = Visibility.Collapsed;
            DaysOfWeekText.Visibility = Visibility.Collapsed;
            MonthsText.Visibility = Visibility.Collapsed;
            DaysText.Visibility = Visibility.Collapsed;
            RepeatBox.Visibility = Visibility.Collapsed;
            RepeatText.Visibility = Visibility.Collapsed;

            switch (Model.ScheduleType)
            {
                case ScheduleType.OneTime:
                    // No additional options
                    break;
                case ScheduleType.Daily:
                    RepeatBox.Visibility = Visibility.Visible;
                    RepeatText.Visibility = Visibility.Visible;
                    break;
                case ScheduleType.Weekly:
                    RepeatBox.Visibility = Visibility.Visible;
                    RepeatText.Visibility = Visibility.Visible;
                    DaysOfWeekCombo.Visibility = Visibility.Visible;
                    DaysOfWeekText.Visibility = Visibility.Visible;
                    break;
                // Monthly shows month and day choices but, unlike Daily and Weekly, not the repeat
                // box.
                case ScheduleType.Monthly:
                    MonthsCombo.Visibility = Visibility.Visible;
                    DaysCombo.Visibility = Visibility.Visible;
                    MonthsText.Visibility = Visibility.Visible;
                    DaysText.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Null whenever the DataContext is not a Schedule, which is why UpdateScheduleTypeOptions
        /// is only reached once it is non-null.
        /// </summary>
        private Schedule Model
        {
            get
            {
                return DataContext as Schedule;
            }
        }
    }
}
