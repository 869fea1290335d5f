namespace SOLVATIA.Mobile.ViewModels
{
    /// <summary>
    /// Keys of navigation parameters used by the task pages.
    /// </summary>
    public static class ParameterKey
    {
        public const string PeriodicTask = "PeriodicTask";
        public const string ForceRefresh = "ForceRefresh";
    }
}
