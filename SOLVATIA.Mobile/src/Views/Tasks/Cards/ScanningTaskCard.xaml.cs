/*
 * Fills a task card from the bound PeriodicTask. Setting the property runs TaskChanged, which
 * writes the name, shows or hides the stars badge and the progress ring, and picks a visual state
 * from the task's type. The task type comes from the local SQLite table. Database reads run on
 * background tasks, and each UI change is posted back with Device.BeginInvokeOnMainThread.
 * TaskChanged waits for the status lookup but not for the progress-bar lookup, so the ring can
 * change after TaskChanged returns.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Helpers;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using System;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TaskTypeEnum = SOLVATIA.Common.Enums.TaskType;
using TaskTypeTable = SOLVATIA.Mobile.Models.Tables.TaskType;

namespace SOLVATIA.Mobile.Views.Tasks.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanningTaskCard : ContentView
    {
        /// <summary>
        /// The binding defaults to TwoWay, and every new value is passed to TaskChanged.
        /// </summary>
        public static readonly BindableProperty PeriodicTaskProperty =
            BindableProperty.Create(nameof(PeriodicTask), typeof(PeriodicTask), typeof(ScanningTaskCard), default(PeriodicTask), defaultBindingMode: BindingMode.TwoWay, propertyChanged: TaskChanged);

        public PeriodicTask PeriodicTask
        {
            get => (PeriodicTask)GetValue(PeriodicTaskProperty);
            set => SetValue(PeriodicTaskProperty, value);
        }

        public ScanningTaskCard()
        {
            InitializeComponent();
        }

        private static void TaskChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var scanningTaskCard = (ScanningTaskCard)bindable;
            var periodicTask = (PeriodicTask)newValue;

            // A null value leaves the card showing whatever the previous task set.
            if (periodicTask == null)
            {
                return;
            }

            scanningTaskCard.TaskType.Text = periodicTask.Name;
            // Converted to local time so SetStatusState compares it with DateTime.Now in the same
            // zone.
            DateTime expirationDate = periodicTask.EndDate.GetValueOrDefault().ToLocalTime();

            SetProgressBar(scanningTaskCard, periodicTask);
            SetStarsPerActivity(scanningTaskCard, periodicTask);

          // Blocks until the type lookup finishes. SetStatusState is still posted to the main
          // thread, so it runs after this method returns. If no row matches TaskTypeId, the visual
          // state is left unchanged.
          Task.Run(async () => {
                var taskType = await SQLiteDatabaseService.Current.Table<TaskTypeTable>()
                                                           .FirstOrDefaultAsync(x => x.Id == periodicTask.TaskTypeId);

                if (taskType == null)
                {
                    return;
                }

                Device.BeginInvokeOnMainThread(() => SetStatusState(scanningTaskCard, periodicTask.PeriodicStatus, expirationDate, taskType.Type));

            }).Wait();
        }

        /// <summary>
        /// Maps the status, end date and task type to a visual state name that GoToState looks up
        /// among the card's visual states. For example, Completed on a PlannedScanning task gives
        /// "PlanCompleted", and on any other type gives "Completed". Any status not listed gives
        /// "None".
        /// </summary>
        public static void SetStatusState(ScanningTaskCard scanningTaskCard, PeriodicTaskStatusType periodicStatus, DateTime expirationDate, TaskTypeEnum taskType)
        {
            string state;

            switch (periodicStatus)
            {
                case PeriodicTaskStatusType.Created:

                    // A missing EndDate becomes DateTime.MinValue, so a created task without one
                    // shows as Expired.
                    state = expirationDate < DateTime.Now ? "Expired" : "Created";

                    break;

                case PeriodicTaskStatusType.Completed:

                    state = taskType == TaskTypeEnum.PlannedScanning ? "PlanCompleted" : "Completed";

                    break;

                case PeriodicTaskStatusType.Canceled:

                    state = "Canceled";

                    break;

                default:

                    state = "None";

                    break;
            }

            VisualStateManager.GoToState(scanningTaskCard, state);
        }

        /// <summary>
        /// Runs its lookups on a task that is not waited on, so the ring is set after the caller
        /// moves on.
        /// </summary>
        private static void SetProgressBar(ScanningTaskCard scanningTaskCard, PeriodicTask periodicTask)
        {
            var doubleCircleProcessBar = scanningTaskCard.FindByName<Controls.DoubleCircleProcessBar>("DoubleCircleProcessBar");

            if (doubleCircleProcessBar == null)
            {
                return;
            }

            Task.Run(async () => {

                var taskType = await SQLiteDatabaseService.Current.Table<TaskTypeTable>().FirstOrDefaultAsync(x => x.Id == periodicTask.TaskTypeId);

                // The ring appears only for planned scanning tasks.
                if (taskType == null || taskType.Type != TaskTypeEnum.PlannedScanning)
                {
                    Device.BeginInvokeOnMainThread(() => doubleCircleProcessBar.IsVisible = false);
                    return;
                }

                // The plan is matched by the task's PlanId. Without a matching plan the ring is
                // hidden rather than drawn empty.
                var periodicTaskPlan = await SQLiteDatabaseService.Current.Table<PeriodicTaskPlan>().FirstOrDefaultAsync(x => x.Id == periodicTask.PlanId);

                if (periodicTaskPlan == null)
                {
                    Device.BeginInvokeOnMainThread(() => doubleCircleProcessBar.IsVisible = false);
                    return;
                }

                Device.BeginInvokeOnMainThread(() => {

                    doubleCircleProcessBar.IsVisible = true;
                    doubleCircleProcessBar.MaxItemsCount = periodicTaskPlan.PlanQty;
                    doubleCircleProcessBar.ProgressItemsCount = periodicTaskPlan.FactQty.GetValueOrDefault();
                    // A FactQty of 3 against a PlanQty of 4 gives 0.75. A null FactQty counts as
                    // 0, for both the count and the progress.
                    doubleCircleProcessBar.Progress = (float)periodicTaskPlan.FactQty.GetValueOrDefault() / (float)periodicTaskPlan.PlanQty;
                });

            });
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. The badge shows only for a non-null, non-zero
        /// StarsPerActivity, and it is also hidden when the StarsAmount label cannot be found.
        /// </summary>
        public static void SetStarsPerActivity(ScanningTaskCard scanningTaskCard, PeriodicTask periodicTask)
        {
            var starsAmount = scanningTaskCard.AmountStarFrame.FindByName<Label>("StarsAmount");

            if (starsAmount != null && periodicTask.StarsPerActivity != null && periodicTask.StarsPerActivity != 0)
            {
                scanningTaskCard.AmountStarFrame.IsVisible = true;
                starsAmount.Text = periodicTask.StarsPerActivity.ToString();
            }
            else
            {
                scanningTaskCard.AmountStarFrame.IsVisible = false;
            }
        }
    }
}
