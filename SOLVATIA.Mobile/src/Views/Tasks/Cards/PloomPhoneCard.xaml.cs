/*
 * A Xamarin.Forms card that shows one periodic task. Each time its bindable task is set, it shows
 * the task's name, then looks up the task's type in the local SQLite database on a background
 * thread. When that type is found, it sets the card's visual state on the main thread from the
 * task's status, end date and type.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Tasks.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PloomPhoneCard : ContentView
    {
        /// <summary>
        /// Two-way binding with a null default; TaskChanged runs after each change of value.
        /// </summary>
        public static readonly BindableProperty PeriodicTaskProperty
         = BindableProperty.Create(nameof(PeriodicTask),
                                   typeof(PeriodicTask),
                                   typeof(PloomPhoneCard),
                                   null,
                                   BindingMode.TwoWay,
                                   propertyChanged: TaskChanged);

        public PeriodicTask PeriodicTask
        {
            get => (PeriodicTask)GetValue(PeriodicTaskProperty);
            set => SetValue(PeriodicTaskProperty, value);
        }

        public PloomPhoneCard()
        {
            InitializeComponent();
        }

        static void TaskChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ploomPhoneCard = (PloomPhoneCard)bindable;
            var periodicTask = (PeriodicTask)newValue;

            // A null task, such as a cleared binding, leaves the previous name and visual state on
            // the card.
            if (periodicTask == null)
            {
                return;
            }

            ploomPhoneCard.TaskType.Text = periodicTask.Name;
            // A missing EndDate becomes default(DateTime), which is earlier than the current time,
            // so a Created task with no end date shows as Expired.
            var expirationDate = periodicTask.EndDate.GetValueOrDefault().ToLocalTime();

            // Wait blocks the caller until the lookup ends, but BeginInvokeOnMainThread only
            // queues the state change, so the wait does not depend on the main thread.
            Task.Run(async () =>
            {
                var taskType = await SQLiteDatabaseService.Current
                                         .Table<SOLVATIA.Mobile.Models.Tables.TaskType>()
                                         .FirstOrDefaultAsync(x => x.Id == periodicTask.TaskTypeId);
                // An unknown TaskTypeId leaves the visual state unchanged.
                if (taskType == null)
                {
                    return;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetStatusState(ploomPhoneCard, periodicTask.PeriodicStatus, expirationDate, taskType.Type);
                });
            }).Wait();
        }

        public static void SetStatusState(PloomPhoneCard ploomPhoneCard, PeriodicTaskStatusType periodicStatus, DateTime expirationDate, SOLVATIA.Common.Enums.TaskType taskType)
        {
            string state;
            // For example, Created with an end date of yesterday gives "Expired", and Completed
            // with PloomPhoneSiteDevice gives "PlanCompleted".
            switch (periodicStatus)
            {
                case PeriodicTaskStatusType.Created:
                    state = expirationDate < DateTime.Now ? "Expired" : "Created";
                    break;
                case PeriodicTaskStatusType.Completed:
                    if (taskType == SOLVATIA.Common.Enums.TaskType.PloomPhoneSiteDevice)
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
                // Any other status shows "None".
                default:
                    state = "None";
                    break;
            }

            VisualStateManager.GoToState(ploomPhoneCard, state);
        }
    }
}
