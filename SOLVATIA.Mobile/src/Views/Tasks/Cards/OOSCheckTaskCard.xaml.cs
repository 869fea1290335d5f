/*
 * Fills a task card from the PeriodicTask bound to it. Setting PeriodicTask fires TaskChanged,
 * which writes the name and converts the end date to local time once. It then hands that date to
 * static helpers that set the date text, the status text and the visual state, and finally shows
 * or hides the star count. The status text and the visual state come from two separate switches on
 * PeriodicStatus, so a new status value needs a case in each. The helpers touch only the controls
 * of the card passed in and keep no state of their own.
 */
namespace SOLVATIA.Mobile.Views.Tasks.Cards;

using System;
using Localization;

using Models.Tables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PeriodicTaskStatusType = SOLVATIA.Common.Enums.PeriodicTaskStatusType;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class OOSCheckTaskCard : ContentView
{
    /// <summary>
    /// Registers the bindable property so that bindings can supply the task; TaskChanged runs
    /// whenever its value changes.
    /// </summary>
    public static readonly BindableProperty PeriodicTaskProperty = BindableProperty.Create(
        propertyName: "PeriodicTask",
        returnType: typeof(PeriodicTask),
        declaringType: typeof(OOSCheckTaskCard),
        defaultValue: default(PeriodicTask),
        propertyChanged: TaskChanged);

    public PeriodicTask PeriodicTask
    {
        get => (PeriodicTask)GetValue(PeriodicTaskProperty);
        set => SetValue(PeriodicTaskProperty, value);
    }

    public OOSCheckTaskCard()
    {
        InitializeComponent();
    }

    private static void TaskChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var oosCheckTaskCard = (OOSCheckTaskCard)bindable;
        var periodicTask = (PeriodicTask)newValue;

        // A null task returns before any control is touched, so the card keeps the texts and state
        // of the task it showed before.
        if (periodicTask == null)
            return;

        oosCheckTaskCard.TaskType.Text = periodicTask.Name;
        // A missing EndDate becomes DateTime.MinValue, a date far in the past, so a Created task
        // without one shows as Expired.
        var expirationDate = periodicTask.EndDate.GetValueOrDefault().ToLocalTime();

        SetDate(oosCheckTaskCard, expirationDate);
        SetStatus(oosCheckTaskCard, periodicTask.PeriodicStatus, expirationDate);
        SetStatusState(oosCheckTaskCard, periodicTask.PeriodicStatus, expirationDate);
        SetStarsPerActivity(oosCheckTaskCard, periodicTask);
    }

    public static void SetDate(OOSCheckTaskCard oosCheckTaskCard, DateTime expirationDate)
    {
        // When called from TaskChanged the value already has local Kind, so this second
        // ToLocalTime returns it unchanged. The format pads day and month to two digits, so the
        // fifth of March shows as 05.03 followed by the four-digit year.
        oosCheckTaskCard.Date.Text = expirationDate.ToLocalTime().ToString("dd.MM.yyyy");
    }

    public static void SetStatus(OOSCheckTaskCard oosCheckTaskCard, PeriodicTaskStatusType periodicStatus, DateTime expirationDate)
    {
        // Canceled, and any status without a case, leave the text empty. For Created the end time
        // follows the localized title as HH:mm, for example 18:30.
        string periodicStatusString = string.Empty;
        switch (periodicStatus)
        {
            case PeriodicTaskStatusType.Created:
                periodicStatusString = $"{Translation.ActiveUntilTitle} {expirationDate.ToLocalTime().ToString("HH:mm")}";
                break;
            case PeriodicTaskStatusType.Completed:
            // Completed and ExecutedByAnotherMemberOfPOS share one label here and one visual state
            // below.
            case PeriodicTaskStatusType.ExecutedByAnotherMemberOfPOS:
            	periodicStatusString = Translation.CompletedTitle;
                break;
            case PeriodicTaskStatusType.NotVerified:
                periodicStatusString = Translation.NotVerifiedTitle;
                break;
            case PeriodicTaskStatusType.OnVerification:
                periodicStatusString = Translation.OnVerificationTitle;
                break;
            case PeriodicTaskStatusType.Verified:
                periodicStatusString = Translation.Verified;
                break;
        }
        oosCheckTaskCard.Status.Text = periodicStatusString;
    }

    public static void SetStatusState(OOSCheckTaskCard oosCheckTaskCard, PeriodicTaskStatusType periodicStatus, DateTime expirationDate)
    {
        string state;

        // Each status maps to a state name spelled like the enum member, and GoToState applies it
        // to the card. Values without a case fall to "None".
        switch (periodicStatus)
        {
            case PeriodicTaskStatusType.Created:
                // Only Created depends on the clock. Once the local end date has passed, the card
                // switches to Expired, and that state hides the status text. Both sides are local
                // time.
                state = expirationDate < DateTime.Now ? "Expired" : "Created";
                break;
            case PeriodicTaskStatusType.Completed:
            case PeriodicTaskStatusType.ExecutedByAnotherMemberOfPOS:
                state = "Completed";
                break;
            case PeriodicTaskStatusType.NotVerified:
                state = "NotVerified";
                break;
            case PeriodicTaskStatusType.OnVerification:
                state = "OnVerification";
                break;
            case PeriodicTaskStatusType.Verified:
                state = "Verified";
                break;
            case PeriodicTaskStatusType.Canceled:
                state = "Canceled";
                break;
            default:
                state = "None";
                break;
        }
        VisualStateManager.GoToState(oosCheckTaskCard, state);
    }

    public static void SetStarsPerActivity(OOSCheckTaskCard oosCheckTaskCard, PeriodicTask periodicTask)
    {
        // The star label is found by name at runtime and may be null, in which case the whole
        // frame is hidden.
        var starsAmountLabel = oosCheckTaskCard.AmountStarFrame.FindByName<Label>("StarsAmount");
        // A null or zero star value hides the frame. Any other value is shown through ToString
        // under the current culture, so 1.5 can appear as "1,5".
        if (starsAmountLabel != null && periodicTask.StarsPerActivity != null && periodicTask.StarsPerActivity != default(double))
        {
            oosCheckTaskCard.AmountStarFrame.IsVisible = true;
            starsAmountLabel.Text = periodicTask.StarsPerActivity.ToString();
        }
        else
        {
            oosCheckTaskCard.AmountStarFrame.IsVisible = false;
        }
    }
}
