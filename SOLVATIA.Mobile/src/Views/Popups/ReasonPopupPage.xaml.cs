/*
 * Shows a popup that lists reasons for declining participation, lets the user pick at most one,
 * and saves the chosen reason to the contact on confirm. The constructor wires up both buttons and
 * calls FillReasons, which builds one row Grid per dictionary entry and stores the row's position
 * in its TabIndex. Each tap goes to GridTapGestureRecognizerTapped. It uses PreviousSelectedGrid
 * (-1 for none) to deselect the old row and select the new one through ToggleReasonSelection. That
 * call in turn sets Reason and enables or disables the confirm button. ConfirmAsync fetches the
 * contact, updates it with the reason code, then replaces this popup with ConfirmPopupPage.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Localization;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReasonPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Position of the selected row, matching its TabIndex and its index in itemList.Children,
        /// or -1 when no row is selected.
        /// </summary>
        public int PreviousSelectedGrid { get; set; }
        public DeclineParticipationReasoncode Reason { get; set; }

        /// <summary>
        /// Pairs each reason code with its translated title. The entries are read in the same order
        /// to build the rows and to turn a row position back into a code with ElementAt.
        /// </summary>
        Dictionary<DeclineParticipationReasoncode, string> AvailablerReasons = new Dictionary<DeclineParticipationReasoncode, string>
        {
            { DeclineParticipationReasoncode.NotWorkWithCategory, Translation.NotWorkWithCategoryTitle },
            { DeclineParticipationReasoncode.ChangedWorkPlace, Translation.ChangedWorkPlaceTitle },
            { DeclineParticipationReasoncode.ComplexMechanics, Translation.ComplexMechanicsTitle },
            { DeclineParticipationReasoncode.SmallRewardAmount, Translation.SmallRewardAmountTitle },
            { DeclineParticipationReasoncode.Other, Translation.OtherTitle }
        };

        public ReasonPopupPage()
        {
            InitializeComponent();
            closeButton.Command = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(CloseAsync);
            confirmButton.Command = new Xamarin.CommunityToolkit.ObjectModel.AsyncCommand(ConfirmAsync);
            // Stays disabled until a row is selected, so ConfirmAsync only runs with a chosen
            // Reason.
            confirmButton.IsEnabled = false;
            PreviousSelectedGrid = -1;
            FillReasons();
        }

        private async System.Threading.Tasks.Task ConfirmAsync()
        {
            // The API service is resolved from the Prism container each time the user confirms.
            var apiService = Prism.PrismApplicationBase.Current.Container.Resolve<Interfaces.IJTIApiService>();
            var contact = await apiService.GetContactAsync(false);
            // The reason code and the declined flag, under the contact's field names.
            var reasonData = new { DeclineParticipationReasoncode = Reason, DeclinedParticipationProgram = true };
            // The anonymous object carries the reason code and a true declined flag alongside the
            // fetched contact.
            await apiService.UpdateContactAsync(contact, reasonData);
            // This popup is popped before ConfirmPopupPage is pushed, so the confirmation replaces
            // it on the popup stack.
            await PopupNavigation.Instance.PopAsync();
            var popup = new ConfirmPopupPage();
            await PopupNavigation.Instance.PushAsync(popup, animate: true);
        }

        private async System.Threading.Tasks.Task CloseAsync()
        {
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Add decline reasons to the list of reasons that need to be chosen
        /// </summary>
        public void FillReasons()
        {
            var keyIndex = 0;
            foreach (var reason in AvailablerReasons)
            {
                // The first row holds the content and the second is a 0.1-high separator. The text
                // column takes the remaining width and the image column sizes to fit. TabIndex
                // records the loop position, for example 2 for ComplexMechanics.
                var grid = new Grid
                {
                    RowDefinitions = 
                    {
                        new RowDefinition{ Height= GridLength.Star },
                        new RowDefinition{ Height= 0.1 }
                    },
                    ColumnDefinitions = 
                    {
                        new ColumnDefinition{ Width = GridLength.Star },
                        new ColumnDefinition{ Width = GridLength.Auto }
                    },
                    TabIndex = keyIndex
                };
                // Sets the row's attached Row to its loop position.
                Grid.SetRow(grid, keyIndex);

                var itemText = new Label { Text = reason.Value, VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center };
                // Starts hidden and shares column 1 with the unselected image. Toggling both keeps
                // exactly one of them visible.
                var checkedSource = new Image
                {
                    Source = "selected_item.png",
                    HeightRequest = 28,
                    WidthRequest = 28,
                    IsVisible = false,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(checkedSource, 1);
                var uncheckedSource = new Image
                {
                    Source = "unselected_item.png",
                    HeightRequest = 28,
                    WidthRequest = 28,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(uncheckedSource, 1);
                var line = new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Color = (Color)Application.Current.Resources["LightGreenColor"]
                };
                Grid.SetRow(line, 1);
                Grid.SetColumnSpan(line, 2);
                // The add order fixes the child indexes: text is 0, the unselected image 1, the
                // selected image 2 and the separator 3. ToggleReasonSelection depends on these
                // indexes.
                grid.Children.Add(itemText);
                grid.Children.Add(uncheckedSource);
                grid.Children.Add(checkedSource);
                grid.Children.Add(line);
                var parentTapGesture = new TapGestureRecognizer();
                // All rows share one handler, and the sender tells them apart.
                parentTapGesture.Tapped += GridTapGestureRecognizerTapped;
                grid.GestureRecognizers.Add(parentTapGesture);
                itemList.Children.Add(grid);
                keyIndex++;
            }
        }

        /// <summary>
        /// Change the reason selection state
        /// </summary>
        private void GridTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            var currentGrid = sender as Grid;
            Grid previousGrid = null;
            if (PreviousSelectedGrid != -1)
            {
                // The lookup works because each row's position in itemList.Children equals its
                // TabIndex.
                previousGrid = itemList.Children[PreviousSelectedGrid] as Grid;
            }
            else
            {
                // With nothing selected yet, the current row stands in so the null check below
                // passes.
                previousGrid = currentGrid;
            }

            if (currentGrid == null || previousGrid == null)
            {
                return;
            }

            // Tapping the selected row again toggles its images back to unselected and clears
            // Reason through ToggleReasonSelection, so the same call both selects and deselects.
            if (PreviousSelectedGrid == currentGrid.TabIndex)
            {
                PreviousSelectedGrid = -1;
                ToggleReasonSelection(currentGrid, true);
            }
            else
            {
                if (PreviousSelectedGrid != -1)
                {
                    // The old row is flipped back without setReason, so Reason is not cleared
                    // before the new row sets it.
                    ToggleReasonSelection(previousGrid, false);
                }
                ToggleReasonSelection(currentGrid, true);
                PreviousSelectedGrid = currentGrid.TabIndex;
            }
        }

        private void ToggleReasonSelection(Grid grid, bool setReason = false)
        {
            var uncheckedSource = grid.Children[1] as Image;
            var checkedSource = grid.Children[2] as Image;
            if (uncheckedSource == null || checkedSource == null)
            {
                return;
            }

            // The images are flipped rather than set, so two calls on the same row restore its
            // original state.
            uncheckedSource.IsVisible = !uncheckedSource.IsVisible;
            checkedSource.IsVisible = !checkedSource.IsVisible;
            if (setReason)
            {
                // The selected image's visibility after the flip tells whether the row is now
                // selected.
                SetConfirmButtonAvailability(checkedSource.IsVisible, grid.TabIndex);
            }
        }

        private void SetConfirmButtonAvailability(bool isSelectedReason, int keyIndex)
        {
            if (isSelectedReason)
            {
                confirmButton.IsEnabled = true;
                // Uses the row position, for example TabIndex 4 gives
                // DeclineParticipationReasoncode.Other.
                Reason = AvailablerReasons.ElementAt(keyIndex).Key;
            }
            else
            {
                confirmButton.IsEnabled = false;
                // None is stored when nothing is selected; the button is disabled at the same
                // time, so ConfirmAsync cannot send it.
                Reason = DeclineParticipationReasoncode.None;
            }
        }
    }
}
