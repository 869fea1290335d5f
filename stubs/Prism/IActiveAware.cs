// Stands in for Prism.Core: Prism.IActiveAware.
using System;

namespace Prism
{
    /// <summary>
    /// Implemented by view models of tabs: the navigation layer sets IsActive when the tab is
    /// selected or left.
    /// </summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
