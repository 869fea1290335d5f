using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.ViewModels;
using Prism.Navigation;
using System.Threading.Tasks;
using TaskType = SOLVATIA.Mobile.Models.Tables.TaskType;

namespace SOLVATIA.Mobile.Extensions
{
    public static class PeriodicTaskExtensions
    {
        /// <summary>
        /// Opens the task's page by its type, modally from the given view model's page. Scanning
        /// and OOS check start with their rule page on the first launch, a photo task always
        /// does. A task whose type is not in the local table does nothing.
        /// </summary>
        public static async Task OpenAsync(this PeriodicTask periodicTask, ViewModelBase viewModel)
        {
            if (!viewModel.ValidateInternetConnection())
            {
                return;
            }

            var taskType = await SQLiteDatabaseService.Current.Table<TaskType>().FirstOrDefaultAsync(x => x.Id == periodicTask.TaskTypeId);
            string pageName;
            switch (taskType?.Type)
            {
                case Common.Enums.TaskType.Photo:
                    pageName = "PhotoRulePage";
                    break;
                case Common.Enums.TaskType.Scanning:
                case Common.Enums.TaskType.PlannedScanning:
                    pageName = IntroLaunchSettings.IsFirstLaunchScanningPage ? "ScanningRulePage" : "ScanningPage";
                    break;
                case Common.Enums.TaskType.OOSCheck:
                    pageName = IntroLaunchSettings.IsFirstLaunchOOSCheckPage ? "OOSCheckRulePage" : "OOSCheckPage";
                    break;
                case Common.Enums.TaskType.PloomSite:
                case Common.Enums.TaskType.PloomSiteEcom:
                    pageName = "PloomSitePage";
                    break;
                case Common.Enums.TaskType.PloomDevice:
                    pageName = "PloomDevicePage";
                    break;
                case Common.Enums.TaskType.PloomPhoneSite:
                case Common.Enums.TaskType.PloomPhoneSiteDevice:
                    pageName = "PloomPhonePage";
                    break;
                default:
                    return;
            }

            var parameters = new NavigationParameters { { nameof(PeriodicTask), periodicTask } };
            await viewModel.NavigationService.TryNavigateModallyAsync(pageName, parameters);
        }
    }
}
