// Stands in for Prism.Forms: Prism.Navigation.Xaml.GoBackExtension ({prism:GoBack}).
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prism.Navigation.Xaml
{
    /// <summary>
    /// Gives a command that goes back from the page holding the target element. The page is looked
    /// up when the command runs, so the element may be placed in the page after ProvideValue.
    /// </summary>
    public class GoBackExtension : IMarkupExtension<ICommand>, ICommand
    {
        private Element _targetElement;

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            var valueTarget = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            _targetElement = valueTarget?.TargetObject as Element;
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter)
        {
            var element = _targetElement;
            while (element != null && !(element is Page))
            {
                element = element.Parent;
            }

            if (element is Page page)
            {
                await new PageNavigationService(page).GoBackAsync();
            }
        }
    }
}
