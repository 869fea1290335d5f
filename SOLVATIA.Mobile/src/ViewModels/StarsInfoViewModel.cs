/*
 * Drives the stars page, which has two modes switched by IsShowHistoryView. The history mode lists
 * star point entries grouped by local day. The quarter mode shows the star totals for the current
 * and previous quarter. Every refresh first loads the contact for the current league and the
 * league list for thresholds and bonus percentages, then the settings, and after that the content
 * for the active mode. Only RefreshCommand passes forceRefresh, which requires an internet
 * connection and is handed to the contact and settings calls. QuarterlyItems is a plain row type
 * for the quarter list.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SOLVATIA.Mobile.ViewModels
{
    public class StarsInfoViewModel : ViewModelBase
    {
        //Item View
        private bool isShowHistoryView;
        /// <summary>
        /// Keeps the previously loaded settings when the API returns null.
        /// </summary>
        private Setting settings;

        //Quarter View
        private LigaType currentLigaType;
        private double numberStarsInBronze;
        private double bronzeBonus;
        private double numberStarsInSilver;
        private double silverBonus;
        private double numberStarsInGold;
        private double goldBonus;
        private double numberStarsInDiamond;
        private double diamondBonus;

        //ItemView
        public bool IsShowHistoryView
        {
            get { return isShowHistoryView; }
            set { SetProperty(ref isShowHistoryView, value); }
        }

        public Setting Settings
        {
            get { return settings; }
            set { SetProperty(ref settings, value); }
        }

        //Quarter View
        public LigaType CurrentLigaType
        {
            get { return currentLigaType; }
            set { SetProperty(ref currentLigaType, value); }
        }

        public double NumberStarsInBronze
        {
            get { return numberStarsInBronze; }
            set { SetProperty(ref numberStarsInBronze, value); }
        }

        public double BronzeBonus
        {
            get { return bronzeBonus; }
            set { SetProperty(ref bronzeBonus, value); }
        }

        public double NumberStarsInSilver
        {
            get { return numberStarsInSilver; }
            set { SetProperty(ref numberStarsInSilver, value); }
        }

        public double SilverBonus
        {
            get { return silverBonus; }
            set { SetProperty(ref silverBonus, value); }
        }

        public double NumberStarsInGold
        {
            get { return numberStarsInGold; }
            set { SetProperty(ref numberStarsInGold, value); }
        }

        public double GoldBonus
        {
            get { return goldBonus; }
            set { SetProperty(ref goldBonus, value); }
        }

        public double NumberStarsInDiamond
        {
            get { return numberStarsInDiamond; }
            set { SetProperty(ref numberStarsInDiamond, value); }
        }

        public double DiamondBonus
        {
            get { return diamondBonus; }
            set { SetProperty(ref diamondBonus, value); }
        }

        //Item View
        public ObservableCollection<StarGroup> Items { get; }

        public ObservableCollection<QuarterlyItems> QuarterlyItems { get; }

        public IAsyncCommand RefreshCommand { get; }

        public IAsyncCommand HistoryMonthlyCommand { get; }

        public IAsyncCommand HistoryCommand { get; }

        public IAsyncCommand OpenReceivedPointsPageCommand { get; }

        public IAsyncCommand OpenPloomInformationPage { get; }
    

        public StarsInfoViewModel()
            : base()
        {
            // The page opens in history mode.
            IsShowHistoryView = true;

            Items = new ObservableCollection<StarGroup>();

            QuarterlyItems = new ObservableCollection<QuarterlyItems>();

            RefreshCommand = new AsyncCommand(() => RefreshAsync(true));

            // The mode is switched before reloading; if a refresh is already running, the mode
            // still changes but this reload is skipped by the IsRunning guard.
            HistoryCommand = new AsyncCommand(() =>
            {
                IsShowHistoryView = true;
                return RefreshAsync();
            });

            HistoryMonthlyCommand = new AsyncCommand(() =>
            {
                IsShowHistoryView = false;
                return RefreshAsync();
            });

            OpenReceivedPointsPageCommand = new AsyncCommand(() => NavigationService.TryNavigateAsync("ReceivedPointsPage"));

            OpenPloomInformationPage = new AsyncCommand(() => NavigationService.TryNavigateAsync("PloomStatisticPage"));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Reloads on every arrival without forcing, and the call is not awaited.
            RefreshAsync();
        }

        private async Task RefreshAsync(bool forceRefresh = false)
        {
            if (IsRunning) return;

            // Only forced refreshes check connectivity first; a plain reload goes straight to the
            // API.
            if (forceRefresh && !ValidateInternetConnection()) return;

            try
            {
                // Items is cleared in both modes, so the history list is empty while the quarter
                // view is shown; QuarterlyItems is cleared only in quarter mode.
                Items.Clear();
                IsRunning = true;

                var contact = await ApiService.GetContactAsync(forceRefresh);
                CurrentLigaType = contact.LigaStatusType;
                // Awaited inside the try, so a failure while loading leagues stops the whole
                // refresh and leaves the lists empty.
                await FillStartBonusProperty();

                //Setting
                var settings = await ApiService.GetSettingAsync(forceRefresh);
                if (settings != null)
                    Settings = settings;

                // Star points are fetched without forceRefresh; a null result is treated as an
                // empty list, so history mode then shows no groups.
                var items = await ApiService.GetStarPointsAsync();
                if (items == null)
                    items = new List<StarPoint>();

                if (IsShowHistoryView)
                {
                    // Groups are built in a local list and added to Items only after grouping is
                    // complete.
                    var starGroups = new List<StarGroup>();
                    foreach (var item in items.OrderByDescending(x => x.CreatedAt))
                    {
                        // Grouping uses the device's local date, so an entry at 23:30 UTC counts
                        // toward the next day at UTC+2.
                        var pointCreatedDate = item.CreatedAt.GetValueOrDefault().ToLocalTime().Date;

                        var group = starGroups.SingleOrDefault(x => x.CreatedAt.ToLocalTime().Date == pointCreatedDate);
                        if (group == null)
                        {
                            group = new StarGroup(pointCreatedDate);
                            starGroups.Add(group);
                        }
                        group.Add(item);
                    }
                    Items.AddRange(starGroups);
                }
                else
                {
                    this.QuarterlyItems.Clear();
                    IsRunning = true;

                    // Exactly two rows, current quarter first; a missing total becomes 0 stars.
                    var listOfQuarterlyItems = new List<QuarterlyItems>() { new QuarterlyItems { StarsCount = contact.StarsAmountCurrentQuarter.GetValueOrDefault(), Description = Translation.CurrentQuarter },
                                                                            new QuarterlyItems { StarsCount = contact.StarsAmountPreviousQuarter.GetValueOrDefault(), Description = Translation.LastQuarter } };

                    this.QuarterlyItems.AddRange(listOfQuarterlyItems);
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

        /// <summary>
        /// Turns each league's RewardRatio into a bonus percentage and stores its star threshold.
        /// For example, a ratio of 1.15 gives 1.15*100-100 = 15, and 1.0 gives 0. Leagues absent
        /// from the list keep their earlier values, other types are ignored, and if two entries
        /// share a type the last one wins.
        /// </summary>
        private async Task FillStartBonusProperty()
        {
            var ligas = await ApiService.GetLigasAsync();
            foreach(var liga in ligas)
            {
                switch(liga.Type)
                {
                    case LigaType.Bronze:
                        {
                            BronzeBonus = liga.RewardRatio * 100 - 100;
                            NumberStarsInBronze = liga.StarsAmount;
                            break;
                        }
                    case LigaType.Silver:
                        {
                            SilverBonus = liga.RewardRatio * 100 - 100;
                            NumberStarsInSilver = liga.StarsAmount;
                            break;
                        }
                    case LigaType.Gold:
                        {
                            GoldBonus = liga.RewardRatio * 100 - 100;
                            NumberStarsInGold = liga.StarsAmount;
                            break;
                        }
                    case LigaType.Diamond:
                        {
                            DiamondBonus = liga.RewardRatio * 100 - 100;
                            NumberStarsInDiamond = liga.StarsAmount;
                            break;
                        }
                    
                }
            }    
        }
    }

    /// <summary>
    /// A single row of the quarter view, holding a star total and its period label.
    /// </summary>
    public class QuarterlyItems
    {
        public string Description { get; set; }

        /// <summary>
        /// Read from Translation when each instance is created, so a row keeps the label that was
        /// current at that moment.
        /// </summary>
        public string OperationName { get; } = Translation.ReceivedStars;

        public double StarsCount { get; set; }
    }
}
