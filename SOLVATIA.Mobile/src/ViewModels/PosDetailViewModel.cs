/*
 * Shows the contacts of one point of sale passed in by navigation, numbered from 1. Every
 * navigation to the page runs RefreshCommand. RefreshAsync does nothing without a Pos or while
 * IsRunning is set. A successful response replaces Items as a whole, while a null response or an
 * exception leaves the earlier list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SOLVATIA.Common.Dto;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Services;
using Prism.Logging;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels
{
    public class PosDetailViewModel : ViewModelBase
    {
        public ObservableCollection<PosContactItem> Items { get; }

        private PosDto pos;
        public PosDto Pos { get => pos; set => SetProperty(ref pos, value); }

        public IAsyncCommand RefreshCommand { get; }

        public PosDetailViewModel() : base()
        {
            Items = new ObservableCollection<PosContactItem>();

            RefreshCommand = new AsyncCommand(RefreshAsync);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // If the parameter is missing, the Pos from an earlier navigation is kept.
            if (parameters.TryGetValue("PosDto", out PosDto pos))
            {
                Pos = pos;
            }

            // Runs on every arrival, including returns from other pages.
            RefreshCommand.Execute(null);
        }

        private async Task RefreshAsync()
        {
            if (IsRunning || Pos == null)
            {
                return;
            }

            try
            {
                IsRunning = true;

                var result = await ApiService.GetPosContactItemsAsync(Pos.Id);
                if (result == null)
                {
                    // Because this return is inside the try, the finally block still resets
                    // IsRunning.
                    return;
                }

                PosContactItem create(ContactResultDto c, int index) => new PosContactItem
                {
                    Index = index,
                    FirstName = c.FirstName,
                    MiddleName = c.MiddleName,
                    LastName = c.LastName,
                    ParticipantProgramCode = c.ParticipantProgramCode
                };

                // The pre-increment numbers the contacts 1, 2, 3 for three results. Since the
                // counter is captured, enumerating the sequence a second time would continue from
                // 4.
                int counter = 0;
                var items = result.Select(c => create(c, ++counter));

                Items.ReplaceRange(items);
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
    }
}
