/*
 * Wraps synchronous or asynchronous delegates, with or without a parameter, into an ICommand whose
 * work is a Task. Every constructor feeds into the one taking Func<object, Task>, so CanExecute,
 * Execute and ExecuteAsync all use the same two stored delegates. Execute awaits ExecuteAsync and
 * logs any exception, so nothing escapes the async void method. ExecuteAsync lets callers await
 * the work and see its failures. The generic subclass casts the object parameter to T before
 * calling the typed delegates.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Amp.Logging;

namespace Amp.Forms.Commands
{
    public class AsyncCommand : ICommand
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<AsyncCommand>();
        private readonly Func<object, Task> _execute;
        private readonly Func<object, bool> _canExecute;

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
            : this(_ => execute(), canExecute == null ? null : _ => canExecute())
        {
        }

        public AsyncCommand(Action execute, Func<bool> canExecute = null)
            : this(_ => execute(), canExecute == null ? null : _ => canExecute())
        {
        }

        public AsyncCommand(Action<object> execute, Func<object, bool> canExecute = null)
            : this(p =>
            {
                execute(p);
                return Task.CompletedTask;
            }, canExecute)
        {
        }

        public AsyncCommand(Func<object, Task> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Without a predicate the command is always enabled.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync(parameter);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Command failed");
            }
        }

        public async Task ExecuteAsync(object parameter = null) => await _execute(parameter);

        /// <summary>
        /// CanExecuteChanged is raised only here, so callers must call this whenever the
        /// predicate's inputs change.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class AsyncCommand<T> : AsyncCommand
    {
        public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
            : base(p => execute(Cast(p)), canExecute == null ? null : p => canExecute(Cast(p)))
        {
        }

        public AsyncCommand(Action<T> execute, Func<T, bool> canExecute = null)
            : base(p => execute(Cast(p)), canExecute == null ? null : p => canExecute(Cast(p)))
        {
        }

        /// <summary>
        /// A null parameter becomes default(T), for example 0 for int. A value of any other type
        /// throws InvalidCastException inside the delegate, and Execute logs it.
        /// </summary>
        private static T Cast(object parameter) => parameter == null ? default : (T)parameter;
    }
}
