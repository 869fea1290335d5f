/*
 * Chooses which typed task card a TaskCard shows for its bound PeriodicTask. When Task is set to a
 * non-null value, the change callback looks up the task's type row in the local SQLite database on
 * a background thread. On the main thread it then moves the view to the visual state for that type
 * and hands the task to the card that state leaves in Content. A null task, a missing type row or
 * an unmatched type changes nothing.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TaskType = SOLVATIA.Common.Enums.TaskType;

namespace SOLVATIA.Mobile.Views.Tasks.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskCard : ContentView
    {
        /// <summary>
        /// The default is null, and TaskChanged runs whenever the value changes.
        /// </summary>
        public static readonly BindableProperty TaskProperty = BindableProperty.Create(nameof(Task), typeof(PeriodicTask), typeof(TaskCard), null, propertyChanged: TaskChanged);

        public PeriodicTask Task
        {
            get { return (PeriodicTask)GetValue(TaskProperty); }
            set { SetValue(TaskProperty, value); }
        }



        public TaskCard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static callback for TaskProperty; bindable is the TaskCard whose Task changed.
        /// </summary>
        static void TaskChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var taskCardView = (TaskCard)bindable;
            var task = (PeriodicTask)newValue;
            // Setting Task back to null returns here, so the earlier state and card stay as they
            // were.
            if (task == null)
                return;

            // Wait blocks the caller until the lookup and switch finish, but the UI updates are
            // only queued on the main thread, so they can run after this method returns.
            System.Threading.Tasks.Task.Run(async () =>
            {
                // The qualified name picks the table model, since the TaskType alias refers to the
                // enum; the row is matched by Id against task.TaskTypeId.
                var taskType = await SQLiteDatabaseService.Current.Table<Models.Tables.TaskType>().FirstOrDefaultAsync(x => x.Id == task.TaskTypeId);
                if(taskType != null)
                {
                    // Some states serve two enum values, such as Scanning and PlannedScanning both
                    // going to "Scanning"; values with no case leave the card untouched.
                    switch (taskType.Type)
                    {
                        case TaskType.Scanning:
                        case TaskType.PlannedScanning:
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    VisualStateManager.GoToState(taskCardView, "Scanning");
                                    // Content is read only after GoToState, so the check sees the
                                    // content the new state leaves; if it is not a
                                    // ScanningTaskCard, the task is not passed on.
                                    if (taskCardView.Content is ScanningTaskCard scannerView)
                                        scannerView.PeriodicTask = task;
                                });
                            break;
                        case TaskType.Photo:
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    VisualStateManager.GoToState(taskCardView, "Photo");
                                    if (taskCardView.Content is PhotoTaskCard photoView)
                                        photoView.PeriodicTask = task;
                                });
                            break;
                        case TaskType.OOSCheck:
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    VisualStateManager.GoToState(taskCardView, "OOSCheck");
                                    if (taskCardView.Content is OOSCheckTaskCard oosCheckView)
                                        oosCheckView.PeriodicTask = task;
                                });
                            break;
                        case TaskType.PloomSite:
                        // PloomSiteEcom shares the "PloomSite" state and card with PloomSite.
                        case TaskType.PloomSiteEcom:
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    VisualStateManager.GoToState(taskCardView, "PloomSite");
                                    if (taskCardView.Content is PloomSiteCard siteCardView)
                                        siteCardView.PeriodicTask = task;
                                });
                            break;
                        case TaskType.PloomDevice:
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    VisualStateManager.GoToState(taskCardView, "PloomDevice");
                                    if (taskCardView.Content is PloomDeviceCard deviceCardView)
                                        deviceCardView.PeriodicTask = task;
                                });
                            break;
                        case TaskType.PloomPhoneSite:
                        // PloomPhoneSiteDevice shares the "PloomPhone" state and card with
                        // PloomPhoneSite.
                        case TaskType.PloomPhoneSiteDevice:
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    VisualStateManager.GoToState(taskCardView, "PloomPhone");
                                    if (taskCardView.Content is PloomPhoneCard phoneCardView)
                                        phoneCardView.PeriodicTask = task;
                                });
                            break;
                    }
                }                
            }).Wait();
        }
    }
}
