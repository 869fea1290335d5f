/*
 * A Xamarin.Forms card that shows one periodic task. Setting the bindable task writes its name
 * into the TaskType label. It then reads the matching task type row from the local SQLite table on
 * a worker thread. Back on the main thread, it picks a visual state from the task's status, its
 * local end date and that type.
 */
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Models.Tables;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SOLVATIA.Common.Enums;

namespace SOLVATIA.Mobile.Views.Tasks.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PloomDeviceCard : ContentView
    {
        /// <summary>
        /// TaskChanged runs whenever the bound value changes; the default is null.
        /// </summary>
        public static readonly BindableProperty PeriodicTaskProperty = BindableProperty.Create(nameof(PeriodicTask), typeof(PeriodicTask),
            typeof(PloomDeviceCard), null, BindingMode.OneWay, null, TaskChanged);

        public PeriodicTask PeriodicTask
        {
            get => (PeriodicTask)GetValue(PeriodicTaskProperty);
            set => SetValue(PeriodicTaskProperty, value);
        }

        public PloomDeviceCard()
        {
            InitializeComponent();
        }

        private static void TaskChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ploomDeviceCard = (PloomDeviceCard)bindable;
            var task = (PeriodicTask)newValue;
            // A null task leaves the label and visual state unchanged.
            if (task == null)
            {
                return;
            }

            ploomDeviceCard.TaskType.Text = task.Name;

            // A missing EndDate becomes DateTime.MinValue, so a Created task with no end date
            // shows as Expired.
            var expirationDate = task.EndDate.GetValueOrDefault().ToLocalTime();

            // Wait blocks the caller until the database lookup finishes; the state change itself
            // is queued to the main thread.
            Task.Run(async () =>
            {
                var taskType = await SQLiteDatabaseService.Current.Table<Models.Tables.TaskType>()
                   .FirstOrDefaultAsync(x => x.Id == task.TaskTypeId);

                // If no row matches TaskTypeId, the visual state is not changed.
                if (taskType == null)
                {
                    return;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetStatusState(ploomDeviceCard, task.PeriodicStatus, expirationDate, taskType.Type);
                });
            }).Wait();
        }

        public static void SetStatusState(PloomDeviceCard ploomDeviceCard, PeriodicTaskStatusType periodicStatus, DateTime expirationDate, SOLVATIA.Common.Enums.TaskType taskType)
        {
            string state;
            switch (periodicStatus)
            {
                case PeriodicTaskStatusType.Created:
                    // This compares against the local time, so an end at 09:00 viewed at 10:00
                    // gives Expired.
                    state = (expirationDate < DateTime.Now) ? "Expired" : "Created";
                    break;

                case PeriodicTaskStatusType.Completed:
                    // Completed PlannedScanning tasks get their own state name.
                    if (taskType == Common.Enums.TaskType.PlannedScanning)
                    {
                        state = "PlanCompleted";
                    }
                    else
                    {
                        state = "Completed";
                    }
                    break;
                case PeriodicTaskStatusType.Canceled:
                    state = "Canceled";
                    break;
                // Any other status maps to None.
                default:
                    state = "None";
                    break;
            }
            VisualStateManager.GoToState(ploomDeviceCard, state);
        }
    }
}
