// Stand-in for Xamarin.CommunityToolkit (Xamarin.CommunityToolkit.ObjectModel): the async command
// interfaces the app's view models expose.
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>An <see cref="ICommand"/> whose work is a <see cref="System.Threading.Tasks.Task"/>.</summary>
    public interface IAsyncCommand : ICommand
    {
        /// <summary>Raises <see cref="ICommand.CanExecuteChanged"/>.</summary>
        void RaiseCanExecuteChanged();
    }

    /// <summary>An <see cref="IAsyncCommand"/> taking a parameter of type <typeparamref name="T"/>.</summary>
    public interface IAsyncCommand<T> : IAsyncCommand
    {
    }
}
