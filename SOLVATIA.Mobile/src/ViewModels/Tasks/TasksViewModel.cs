/*
 * Backs the tasks tab. Each time the tab becomes active it reads the at-work flag, shows an
 * onboarding popup on the first visit, and loads periodic tasks from the API, forcing a server
 * load only the first time. Loaded tasks are sorted into SourceItems, and Items shows them one
 * page at a time, with LoadMoreAsync adding the next page until all are shown. Returning to the
 * page can request a reload through "ForceRefresh" unless one of three return handlers takes the
 * navigation first. Commands return early while the shared IsRunning flag is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models;
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Views.Popups;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using SOLVATIA.Mobile.Localization;
using TaskType = SOLVATIA.Mobile.Models.Tables.TaskType;

namespace SOLVATIA.Mobile.ViewModels.Tasks
{
    public class TasksViewModel : ViewModelBase, Prism.IActiveAware
    {
		#region Properties

		bool isCollectionEmpty;
		public bool IsCollectionEmpty
		{
			get => isCollectionEmpty;
			set => SetProperty(ref isCollectionEmpty, value);
		}

		bool isAtWork;
		public bool IsAtWork
		{
			get => isAtWork;
			set => SetProperty(ref isAtWork, value);
		}

		bool isActive;
		public bool IsActive
		{
			get => isActive;
			set => SetProperty(ref isActive, value, RaiseIsActiveChanged);
		}
		public event EventHandler IsActiveChanged;

		/// <summary>
		/// True only until the first activation, so only that activation forces a server load.
		/// </summary>
		bool NeedRefresh { get; set; }

		public ObservableCollection<PeriodicTask> Items { get; }
		/// <summary>
		/// The full sorted list; Items holds a leading part of it.
		/// </summary>
		public List<PeriodicTask> SourceItems { get; }

		public IAsyncCommand RefreshCommand { get; }
		public IAsyncCommand LoadMoreCommand { get; }
		public IAsyncCommand<PeriodicTask> OpenTaskCommand { get; }
		public IAsyncCommand FindPosCommand { get; }
		public IAsyncCommand OpenSurveyIntroPageCommand { get; }

		#endregion

		#region Constructors

		public TasksViewModel() : base()
        {
			Items = new ObservableCollection<PeriodicTask>();
			SourceItems = new List<PeriodicTask>();

			IsCollectionEmpty = false;

			NeedRefresh = true;

			RefreshCommand = new AsyncCommand(() => RefreshAsync(true));
			LoadMoreCommand = new AsyncCommand(LoadMoreAsync);
			OpenTaskCommand = new AsyncCommand<PeriodicTask>((t) => OpenTaskAsync(t));
			FindPosCommand = new AsyncCommand(FindPosAsync);
			OpenSurveyIntroPageCommand = new AsyncCommand(() => NavigationService.TryNavigateAsync("SurveyIntroPage"));
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// SetProperty calls this only when IsActive really changes; the event is raised for both
		/// activation and deactivation.
		/// </summary>
		protected virtual void RaiseIsActiveChanged()
		{
			if (IsActive)
			{
				// RefreshAsync does nothing while IsAtWork is false, so this value must be set
				// before the refresh calls below.
				IsAtWork = GlobalSettings.IsAtWork;

				if (IsAtWork && IntroLaunchSettings.IsFirstLaunchTasksPage)
				{
					// The flag is cleared before the popup is shown, so it appears once even if
					// the tab is activated again quickly.
					IntroLaunchSettings.IsFirstLaunchTasksPage = false;

					ExecuteLaunchPopupAsync();
				}

				if (NeedRefresh)
				{
					RefreshAsync(true);
					NeedRefresh = false;
				}
				else
				{
					RefreshAsync(false);
				}
			}

			IsActiveChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			// If any of these three handlers returns true, ForceRefresh is not read here.
			if (IsOnNavigatedToOOSCheck(parameters)
				|| IsOnNavigatedToScanning(parameters)
				|| IsOnNavigatedToPhoto(parameters))
			{
				return;
			}

			if (parameters.TryGetValue<bool>("ForceRefresh", out bool forceRefresh))
			{
				RefreshAsync(forceRefresh);
			}
		}

		#region Private Methods

		async Task RefreshAsync(bool forceRefresh)
		{
			// The local IsAtWork copy is checked, not GlobalSettings, so it reflects the value
			// read at the last activation.
			if (IsRunning || !IsAtWork)
			{
				return;
			}

			try
			{
				IsRunning = true;

				var items = await ApiService.GetPeriodicTaskItemsAsync(forceRefresh);
				if (items != null)
				{
					var taskTypes = await SQLiteDatabaseService.Current.Table<TaskType>().ToListAsync();

					// Tasks in progress come first. Then come task types in this order: photo,
					// scanning and OOS checks. Completed
					// tasks come next, and the newest are first within each group. A task whose
					// type is not in the local table falls through every type key as false.
					var sortedPeriodicItems = items
						.OrderByDescending(t => t.PeriodicStatus == PeriodicTaskStatusType.Created)
						.ThenByDescending(t => 
						{
							// Example: a created OOS check still comes before any task that is not
							// in created status, even a photo task, because the status key is
							// compared first.
							var taskType = taskTypes.FirstOrDefault(x => x.Id == t.TaskTypeId);
							if (taskType == null)
							{
								return false;
							}	

							return taskType.Type == Common.Enums.TaskType.Photo;
						})
						.ThenByDescending(t => 
						{ 
							var taskType = taskTypes.FirstOrDefault(x => x.Id == t.TaskTypeId);
							if (taskType == null)
							{
								return false;
							}	

							// Planned scanning ranks together with ordinary scanning.
							return taskType.Type == Common.Enums.TaskType.Scanning || taskType.Type == Common.Enums.TaskType.PlannedScanning;
						})
						.ThenByDescending(t => 
						{ 
							var taskType = taskTypes.FirstOrDefault(x => x.Id == t.TaskTypeId);
							if (taskType == null)
							{
								return false;
							}	

							return taskType.Type == Common.Enums.TaskType.OOSCheck;
						})
						.ThenByDescending(t => t.PeriodicStatus == PeriodicTaskStatusType.Completed)
						.ThenByDescending(t => t.CreatedAt);

					// SourceItems gets the whole sorted list and Items only its first PageSize
					// tasks.
					SourceItems.ReplaceRange(sortedPeriodicItems);
					Items.ReplaceRange(SourceItems.Take(PageSize));
				}

				// LoadMoreAsync sets the threshold to -1 once everything is shown, so it is set
				// again after each refresh.
				ItemThreshold = 2;
			}
			catch (Exception ex)
			{
				Logger.Report(ex);
			}
			finally
			{
				IsRunning = false;
				// Worked out in finally, so the empty state also reflects a failed load.
				IsCollectionEmpty = Items.Count == 0;
			}
		}

		async Task OpenTaskAsync(PeriodicTask periodicTask)
		{
			if (IsRunning)
			{
				return;
			}

			try
			{
				IsRunning = true;

				// The task opens its own page and is given this view model.
				await periodicTask.OpenAsync(this);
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

		public async Task FindPosAsync()
		{
			if (IsRunning)
			{
				return;
			}

            try
            {
                IsRunning = true;

				// The path starts with "/", so Prism navigates absolutely and replaces the
				// navigation stack with FindPosPage.
				await NavigationService.NavigateAsync("/NavigationPage/FindPosPage");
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

		async Task ExecuteLaunchPopupAsync()
		{
			var onboardingPopup = new OnboardingPopup(new PopupParameters
			{
				ImageSource = "emoji_onboarding.png",
				ContentMessage = Translation.TasksOnboardingDescription,
				ButtonTitle = Translation.ThanksTitle,
			});
			await PopupNavigation.Instance.PushAsync(onboardingPopup);
		}

		#endregion

		/// <summary>
		/// Example: with 45 source tasks and a page size of 20, Items grows to 20, 40 and then 45,
		/// and on that last step ItemThreshold becomes -1.
		/// </summary>
		public async Task LoadMoreAsync()
		{
			if (IsRunning)
			{
				return;
			}

			IsRunning = true;

			await Device.InvokeOnMainThreadAsync(() =>
			{
				// Items is changed on the main thread because the list view is bound to it.
				Items.AddRange(SourceItems.Skip(Items.Count).Take(PageSize).ToList());

				if (Items.Count == SourceItems.Count)
				{
					ItemThreshold = -1;
				}
			});

			IsRunning = false;
		}
    }
}
