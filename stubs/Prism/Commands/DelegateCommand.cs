// Stands in for Prism.Core: Prism.Commands.DelegateCommand and DelegateCommand<T>.
using System;
using System.Globalization;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// ICommand that runs an action; it can always execute.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        /// <summary>
        /// Never raised: these commands can always execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute()
        {
            _executeMethod();
        }

        bool ICommand.CanExecute(object parameter) => true;

        void ICommand.Execute(object parameter) => Execute();
    }

    /// <summary>
    /// ICommand that runs an action with the command parameter converted to T.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        /// <summary>
        /// Never raised: these commands can always execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        bool ICommand.CanExecute(object parameter) => true;

        void ICommand.Execute(object parameter)
        {
            if (parameter is null)
            {
                Execute(default);
                return;
            }

            if (parameter is T value)
            {
                Execute(value);
                return;
            }

            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            Execute((T)Convert.ChangeType(parameter, target, CultureInfo.InvariantCulture));
        }
    }
}
