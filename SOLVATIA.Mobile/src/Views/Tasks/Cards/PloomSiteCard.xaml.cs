/*
 * Shows one periodic task as a card: setting PeriodicTask fills in the task name and picks a
 * visual state. The change handler looks up the task's type in the local SQLite table on a
 * background task, then moves to the main thread to call SetStatusState, which maps status, end
 * date and task type to a named state for VisualStateManager.
 */
using System;
using System.Threading.Tasks;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Tasks.Cards {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PloomSiteCard : ContentView {
    /// <summary>
    /// Each change runs TaskChanged; the default value is null, which the handler ignores.
    /// </summary>
    public static readonly BindableProperty PeriodicTaskProperty = BindableProperty.Create(nameof(PeriodicTask), typeof(PeriodicTask), typeof(PloomSiteCard), null, BindingMode.OneWay, null, TaskChanged);
    public PeriodicTask PeriodicTask {
      get => (PeriodicTask) GetValue(PeriodicTaskProperty);
      set => SetValue(PeriodicTaskProperty, value);
    }

    public PloomSiteCard() {
      InitializeComponent();
    }

    private static void TaskChanged(BindableObject bindable, object oldValue, object newValue) {
      PloomSiteCard ploomSiteCard = (PloomSiteCard) bindable;
      PeriodicTask periodicTask = (PeriodicTask) newValue;

      if(periodicTask == null)
        return;

      ploomSiteCard.TaskType.Text = periodicTask.Name;
      // A missing EndDate becomes DateTime.MinValue, so a Created task with no end date shows as
      // Expired.
      DateTime expirationDate = periodicTask.EndDate.GetValueOrDefault()
                                            .ToLocalTime();
      // Wait blocks until the lookup finishes, but the state itself is applied later, when the
      // queued main-thread call runs.
      Task.Run(async () => {
              Models.Tables.TaskType taskType = await SQLiteDatabaseService.Current.Table<Models.Tables.TaskType>()
                                                        .FirstOrDefaultAsync(x => x.Id == periodicTask.TaskTypeId);

              // With no matching type row the name is shown but no visual state is set.
              if(taskType == null)
                return;

              Device.BeginInvokeOnMainThread(() => {
                       SetStatusState(ploomSiteCard, periodicTask.PeriodicStatus, expirationDate, taskType.Type);
                     }
              );
            }
      ).Wait();
    }

    public static void SetStatusState(PloomSiteCard ploomSiteCard, PeriodicTaskStatusType periodicStatus, DateTime expirationDate, SOLVATIA.Common.Enums.TaskType taskType) {
      string visualState;

      switch(periodicStatus) {
        case PeriodicTaskStatusType.Created:
          // Both sides are local time, so a Created task past its end date shows as Expired.
          visualState = expirationDate < DateTime.Now ? "Expired" : "Created";
          break;
        case PeriodicTaskStatusType.Completed:
          // Only the PloomSiteEcom task type counts as a plan completion.
          if(taskType == SOLVATIA.Common.Enums.TaskType.PloomSiteEcom)
            visualState = "PlanCompleted";
          else
            visualState = "Completed";
          break;
        case PeriodicTaskStatusType.Canceled:
          visualState = "Canceled";
          break;
        // Any other status falls back to the None state.
        default:
          visualState = "None";
          break;
      }

      VisualStateManager.GoToState(ploomSiteCard, visualState);
    }
  }
}
