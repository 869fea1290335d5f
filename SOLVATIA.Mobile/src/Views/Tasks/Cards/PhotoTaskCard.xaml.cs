/*
 * Shows one periodic photo task as a card: its name, end date, a localized status line, a visual
 * state and an optional star count. Assigning PeriodicTask triggers TaskChanged, which converts
 * the end date to local time once and passes it to the public static setters in turn. Each setter
 * writes directly to elements named in the XAML. A value that is not a PeriodicTask is ignored, so
 * the card keeps its previous contents.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Localization;

namespace SOLVATIA.Mobile.Views.Tasks.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoTaskCard : ContentView
    {
        public PhotoTaskCard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// TaskChanged is the only code here that fills the card, so a card whose PeriodicTask is
        /// never set keeps whatever the XAML shows.
        /// </summary>
        public static readonly BindableProperty PeriodicTaskProperty = BindableProperty.Create(nameof(PeriodicTask), typeof(PeriodicTask), typeof(PhotoTaskCard), propertyChanged: TaskChanged);
        public PeriodicTask PeriodicTask
        {
            get => (PeriodicTask)GetValue(PeriodicTaskProperty);
            set => SetValue(PeriodicTaskProperty, value);
        }

        static void TaskChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var periodicCard = (PhotoTaskCard)bindable;
            // On null or a value of another type, the card returns early and leaves the previous
            // name, date, status and stars in place.
            if (!(newValue is PeriodicTask periodicTask))
                return;
            periodicCard.TaskType.Text = periodicTask.Name;
            // A null EndDate becomes DateTime.MinValue, so a Created task without an end date is
            // styled as Expired. The result has Kind Local, so the later ToLocalTime calls leave
            // it unchanged.
            var expirationDate = periodicTask.EndDate.GetValueOrDefault().ToLocalTime();
            SetDate(periodicCard, expirationDate);
            // The text and the visual state are set separately from the same status, so a Created
            // task past its end shows the active-until text but takes the Expired state.
            SetStatus(periodicCard, periodicTask.PeriodicStatus, expirationDate);
            SetStatusState(periodicCard, periodicTask.PeriodicStatus, expirationDate);
            SetStarsPerActivity(periodicCard, periodicTask);
        }

        public static void SetDate(PhotoTaskCard photoTaskCard, DateTime expirationDate)
        {
            // The custom format gives a two-digit day and month and a four-digit year, separated
            // by literal dots and independent of culture.
            photoTaskCard.Date.Text = expirationDate.ToLocalTime().ToString("dd.MM.yyyy");
        }

        public static void SetStatus(PhotoTaskCard photoTaskCard, PeriodicTaskStatusType periodicStatus, DateTime expirationDate)
        {
            // A status not listed in the switch leaves the status label empty.
            var statusText = string.Empty;

            switch (periodicStatus)
            {
                case PeriodicTaskStatusType.Created:
                    // HH is the 24-hour clock, so a task ending at 6:05 pm shows the title
                    // followed by 18:05.
                    statusText = Translation.ActiveUntilTitle + " " + expirationDate.ToLocalTime().ToString("HH:mm");
                    break;
                case PeriodicTaskStatusType.Completed:
                case PeriodicTaskStatusType.ExecutedByAnotherMemberOfPOS:
                    statusText = Translation.CompletedTitle;
                    break;
                case PeriodicTaskStatusType.NotVerified:
                    statusText = Translation.NotVerifiedTitle;
                    break;
                case PeriodicTaskStatusType.OnVerification:
                    statusText = Translation.OnVerificationTitle;
                    break;
                case PeriodicTaskStatusType.Verified:
                    statusText = Translation.Verified;
                    break;
                case PeriodicTaskStatusType.Canceled:
                    statusText = Translation.DeclinedTitle;
                    break;
            }

            photoTaskCard.Status.Text = statusText;
        }

        public static void SetStatusState(PhotoTaskCard photoTaskCard, PeriodicTaskStatusType periodicStatus, DateTime expirationDate)
        {
            // Each string is handed to VisualStateManager.GoToState, which changes the state only
            // if the card defines a state with that name.
            var state = string.Empty;

            switch (periodicStatus)
            {
                case PeriodicTaskStatusType.Created:
                    // Both values are local times, so the comparison reflects the device clock; a
                    // Created task becomes Expired from its end moment onward.
                    if (expirationDate < DateTime.Now) state = "Expired";
                    else state = "Created";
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
                // Any other status value falls back to None.
                default:
                    state = "None";
                    break;

            }
            VisualStateManager.GoToState(photoTaskCard, state);
        }

        public static void SetStarsPerActivity(PhotoTaskCard photoTaskCard, PeriodicTask periodicTask)
        {
            // The count label is found by name inside the frame. The frame is shown only when that
            // label exists and StarsPerActivity is non-null and non-zero. Negative counts are
            // still shown.
            if (photoTaskCard.AmountStarFrame.FindByName<Label>(nameof(StarsAmount)) is Label starsAmount && periodicTask.StarsPerActivity != null && periodicTask.StarsPerActivity != 0)
            {
                photoTaskCard.AmountStarFrame.IsVisible = true;
                starsAmount.Text = periodicTask.StarsPerActivity.ToString();
            }
            else
            {
                // Hiding the frame here clears the stars left from a previously assigned task that
                // had a star count.
                photoTaskCard.AmountStarFrame.IsVisible = false;
            }
        }
    }
}
