/*
 * Keeps a list of the contact's outlets, reloading it from the API each time the tab's active
 * state changes. Entries are reduced to one per outlet Number, and when a current outlet is stored
 * as JSON in global settings, that outlet is placed first. Selecting an entry navigates to the
 * detail page with the outlet as a parameter. IsRunning guards refresh and navigation against
 * overlapping runs.
 */
using SOLVATIA.Common.Dto;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models;
using Newtonsoft.Json;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.ViewModels.Home
{
    public class PosItemsViewModel : ViewModelBase, Prism.IActiveAware
    {
        #region Variables

        public event EventHandler IsActiveChanged;
        private bool isActive;

        #endregion

        #region Properties

        public bool IsActive
        {
            get => isActive;
            // SetProperty calls the callback only when the value actually changes, so a reload
            // happens both when the tab becomes active and when it becomes inactive.
            set => SetProperty(ref isActive, value, RaiseIsActiveChanged);
        }

        public ObservableCollection<PosDto> Items { get; }

        #endregion

        #region Commands

        public IAsyncCommand RefreshCommand { get; }
        public IAsyncCommand<PosDto> OpenPosDetailCommand { get; }

        #endregion

        #region Constructors

        public PosItemsViewModel()
            : base()
        {
            Items = new ObservableCollection<PosDto>();

            RefreshCommand = new AsyncCommand(RefreshAsync, allowsMultipleExecutions: false);
            OpenPosDetailCommand = new AsyncCommand<PosDto>(x => OpenPosDetailAsync(x), allowsMultipleExecutions: false);
        }

        #endregion

        protected  virtual void RaiseIsActiveChanged()
        {
            // Execute starts the refresh without awaiting it; a second trigger while one is in
            // flight is dropped by the command setting or by IsRunning.
            RefreshCommand.Execute(null); 
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        async Task RefreshAsync()
        {
            if (IsRunning)
            {
                return;
            }

            if (!ValidateInternetConnection())
            {
                return;
            }

            try
            {
                IsRunning = true;

                var posItems = await ApiService.GetContactPosItemsAsync();
                // A null result leaves the current items untouched; the finally block still clears
                // IsRunning.
                if (posItems is null)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(GlobalSettings.CurrentPos))
                {
                    // The stored text must deserialize to a PosDto; only its Id is used to pick
                    // the lead entry, and a parse failure is logged by the catch below.
                    var currentPos = JsonConvert.DeserializeObject<PosDto>(GlobalSettings.CurrentPos);
                    Items.Clear();
                    // The stored outlet leads the list while the fetched list still holds it; the
                    // others follow either way.
                    var current = posItems.FirstOrDefault(x=> x.Id == currentPos.Id);
                    if (current != null)
                    {
                        Items.Add(current);
                    }
                    // Grouping by Number keeps the first outlet of each number in source order.
                    // With entries A(1), B(1), C(2), this yields A and C. Other outlets with the
                    // current outlet's number are left out, so that number appears once.
                    var posItemsList = posItems
                       .Where(x => x.Id!= currentPos.Id && (current == null || x.Number != current.Number))
                       .GroupBy(item => item.Number)
                       .Select(group => new { Key = group.Key, Items = group.ToList() })
                       .ToList();
                    // Appends after the lead entry added above, keeping it in first place.
                    Items.AddRange(posItemsList.Select(x=>x.Items.First()));
                }
                else
                {
                    var posItemsList = posItems
                   .GroupBy(item => item.Number)
                   .Select(group => new { Key = group.Key, Items = group.ToList() })
                   .ToList();
                    // ReplaceRange swaps the whole content at once, so a refresh without a stored
                    // outlet never shows a stale leading entry.
                    Items.ReplaceRange(posItemsList.Select(x => x.Items.First()));
                }

               
            }
            catch (Exception ex)
            {
                Logger.Report(ex);
            }
            finally
            {
                IsRunning = false;
            }
        }

        async Task OpenPosDetailAsync(PosDto selectedItem)
        {
            // A null selection is ignored, as is a tap while an earlier navigation is still
            // running.
            if (IsRunning || selectedItem is null)
            {
                return;
            }

            IsRunning = true;

            // The outlet travels under the key "PosDto", the type name given by nameof.
            var parameters = new NavigationParameters
            {
                { nameof(PosDto), selectedItem }
            };

            await NavigationService.TryNavigateAsync("PosDetailPage", parameters);

            IsRunning = false;
        }
    }
}
