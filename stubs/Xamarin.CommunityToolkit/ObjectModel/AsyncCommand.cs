// Stand-in for Xamarin.CommunityToolkit (Xamarin.CommunityToolkit.ObjectModel): AsyncCommand and
// AsyncCommand<T>, as the app constructs them.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>
    /// Shared part of the async commands: can-execute logic, the running count and the
    /// fire-and-forget Execute. A fault of the work is rethrown where Execute started (the UI
    /// thread's synchronization context when there is one), so it is never swallowed.
    /// </summary>
    public abstract class BaseAsyncCommand : IAsyncCommand
    {
        readonly Func<object, bool> canExecute;
        readonly bool allowsMultipleExecutions;
        int executionCount;

        protected BaseAsyncCommand(Func<object, bool> canExecute, bool allowsMultipleExecutions)
        {
            this.canExecute = canExecute;
            this.allowsMultipleExecutions = allowsMultipleExecutions;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>True while at least one execution runs.</summary>
        public bool IsExecuting => Volatile.Read(ref executionCount) > 0;

        public bool CanExecute(object parameter)
        {
            if (!allowsMultipleExecutions && IsExecuting)
            {
                return false;
            }
            return canExecute?.Invoke(parameter) ?? true;
        }

        public async void Execute(object parameter)
        {
            var task = StartAsync(parameter);
            await task;
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>Runs the work once; the running count covers the whole task.</summary>
        protected async Task StartAsync(object parameter)
        {
            if (Interlocked.Increment(ref executionCount) == 1 && !allowsMultipleExecutions)
            {
                RaiseCanExecuteChanged();
            }
            try
            {
                var task = ExecuteCore(parameter);
                if (task != null)
                {
                    await task;
                }
            }
            finally
            {
                if (Interlocked.Decrement(ref executionCount) == 0 && !allowsMultipleExecutions)
                {
                    RaiseCanExecuteChanged();
                }
            }
        }

        protected abstract Task ExecuteCore(object parameter);
    }

    /// <summary>Async command without a parameter.</summary>
    public class AsyncCommand : BaseAsyncCommand
    {
        readonly Func<Task> execute;

        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, bool allowsMultipleExecutions = true)
            : base(canExecute, allowsMultipleExecutions)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute, bool allowsMultipleExecutions = true)
            : this(execute, canExecute == null ? (Func<object, bool>)null : _ => canExecute(), allowsMultipleExecutions)
        {
        }

        protected override Task ExecuteCore(object parameter) => execute();
    }

    /// <summary>Async command whose parameter is cast to <typeparamref name="T"/> (null gives default).</summary>
    public class AsyncCommand<T> : BaseAsyncCommand, IAsyncCommand<T>
    {
        readonly Func<T, Task> execute;

        public AsyncCommand(Func<T, Task> execute, Func<object, bool> canExecute = null, bool allowsMultipleExecutions = true)
            : base(canExecute, allowsMultipleExecutions)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        protected override Task ExecuteCore(object parameter) => execute(ConvertParameter(parameter));

        static T ConvertParameter(object parameter)
        {
            switch (parameter)
            {
                case null:
                    return default;
                case T value:
                    return value;
                case IConvertible convertible when typeof(IConvertible).IsAssignableFrom(Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)):
                    var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                    if (target.IsEnum)
                    {
                        return (T)Enum.Parse(target, convertible.ToString(CultureInfo.InvariantCulture));
                    }
                    return (T)Convert.ChangeType(convertible, target, CultureInfo.InvariantCulture);
                default:
                    throw new InvalidCastException($"Command parameter of type {parameter.GetType()} is not {typeof(T)}.");
            }
        }
    }
}
