/*
 * Drives an onboarding carousel whose slides are fetched from the API each time the page appears,
 * then hands off to the login page. Position and OnboardItem are kept in step: the item setter
 * recomputes Position from the item's index, and the skip command advances Position and sets the
 * matching item. Login starts either by skipping on the last slide or when the selection jumps
 * from index 2 to index 0. LoginAsync and RefreshAsync share the IsRunning guard, so a login
 * requested while a refresh runs is dropped.
 */
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels.Intro
{
    public class OnboardingViewModel : ViewModelBase
    {
        // Fields...
        private int position;        
        private OnboardItem onboardItem;

        // Properties...
        public int Position
        {
            get => position;
            set => SetProperty(ref position, value);
        }

        public OnboardItem OnboardItem
        {
            get => onboardItem;
            set
            {
                if (SetProperty(ref onboardItem, value))
                {
                    // PrevPosition takes the old index before Position is overwritten, so the
                    // check below compares old and new.
                    PrevPosition = Position;
                    Position = OnboardItems.IndexOf(value);

                    // Only a change from index 2 to index 0 starts login; reaching index 0 from
                    // any other index does not.
                    if (Position == 0 && PrevPosition == 2)
                    {
                        LoginPageCommand.Execute(null);
                    }
                }
            }
        }

        public ObservableCollection<OnboardItem> OnboardItems { get; }

        public int PrevPosition { get; private set; }

        public ICommand SkipCommand { get; }

        public IAsyncCommand LoginPageCommand { get; }

        public IAsyncCommand RefreshCommand { get; }

        // Constructor...
        public OnboardingViewModel()
        {
            Position = 0;
            PrevPosition = -1;
            
            OnboardItems = new ObservableCollection<OnboardItem>();
            LoginPageCommand = new AsyncCommand(LoginAsync);

            RefreshCommand = new AsyncCommand(RefreshAsync);
            SkipCommand = new DelegateCommand(Skip);
        }

        // Methods...
        public override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the slides are downloaded again each time the page is
            // shown.
            RefreshCommand.Execute(null);
        }

        private void Skip()
        {
            // On the last slide, e.g. Position 4 with Count 5, skipping opens login instead of
            // advancing.
            if (Position == OnboardItems.Count - 1)
            {
                LoginPageCommand.Execute(null);
                return;
            }

            MoveToNextPosition();
        }

        private void MoveToNextPosition()
        {
            Position++;

            // Setting the item runs its setter, which records PrevPosition and sets Position again
            // from IndexOf.
            OnboardItem = OnboardItems[Position];
        }

        private async Task LoginAsync()
        {
            if (IsRunning) { return; }

            IsRunning = true;

            // The leading slash makes the navigation absolute, replacing the navigation stack with
            // the login page.
            await NavigationService.NavigateAsync("/LoginPage");

            IsRunning = false;
        }

        private async Task RefreshAsync()
        {
            if (IsRunning) { return; }

            IsRunning = true;

            var items = await ApiService.GetOnboardItems();

            OnboardItems.ReplaceRange(items);
            // Reselects the slide at the current Position, 0 on first load, so the downloaded list
            // must reach that index. This runs while IsRunning is still true, so a login triggered
            // by the setter here returns at once.
            OnboardItem = OnboardItems[Position];

            IsRunning = false;
        }
    }
}
