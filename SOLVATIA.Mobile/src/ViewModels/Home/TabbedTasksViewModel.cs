/*
 * Lets the tasks tab take part in Prism's active-tab tracking; the only thing it does is raise
 * IsActiveChanged whenever IsActive changes.
 */
using System;
using SOLVATIA.Mobile.Models;
using Prism;
using Prism.Navigation;

namespace SOLVATIA.Mobile.ViewModels.Home
{
    public class TabbedTasksViewModel : ViewModelBase, IActiveAware
    {
        private bool isActive;
        public bool IsActive { get => isActive; set => SetProperty(ref isActive, value, RaiseIsActiveChanged); }

        public event EventHandler IsActiveChanged;

        public TabbedTasksViewModel() : base()
        {
        }

        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
