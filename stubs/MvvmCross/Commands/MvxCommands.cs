// Stand-in for MvvmCross's commands (MvvmCross.Commands): synchronous and async ICommand
// implementations with can-execute checks, change notices and cancellation.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxCommand<T> : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
        void Cancel();
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
        void Cancel();
    }

    public class MvxCommandBase : MvxMainThreadDispatchingObject
    {
        /// <summary>
        /// Handlers are held strongly by a plain event here, unlike MvvmCross, whose command base
        /// keeps CanExecuteChanged subscribers through weak references, so a subscriber that never
        /// unsubscribes stays alive as long as the command does.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
            => InvokeOnMainThread(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));

        /// <summary>Turns a command parameter into T; null (or a value of another type) gives default(T).</summary>
        internal static T ToParameter<T>(object parameter)
        {
            if (parameter is T typed)
                return typed;
            if (parameter == null)
                return default;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (target.IsEnum)
                    return (T)Enum.Parse(target, parameter.ToString());
                return (T)System.Convert.ChangeType(parameter, target, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default;
            }
        }
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute();
        }

        public void Execute() => Execute(null);
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(ToParameter<T>(parameter));

        public bool CanExecute() => CanExecute(null);

        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute(ToParameter<T>(parameter));
        }

        public void Execute() => Execute(null);

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter);
        }
    }

    /// <summary>
    /// Runs an async body. Unless concurrent executions are allowed, a second execution while one
    /// runs is ignored and CanExecute is false meanwhile. Cancel cancels the running executions' token.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly object _syncRoot = new object();
        private readonly bool _allowConcurrentExecutions;
        private CancellationTokenSource _cancellationTokenSource;
        private int _concurrentExecutions;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions = false)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        protected CancellationToken CancelToken
        {
            get
            {
                lock (_syncRoot)
                    return _cancellationTokenSource?.Token ?? CancellationToken.None;
            }
        }

        public bool IsRunning
        {
            get
            {
                lock (_syncRoot)
                    return _concurrentExecutions > 0;
            }
        }

        protected abstract bool CanExecuteImpl(object parameter);

        protected abstract Task ExecuteAsyncImpl(object parameter);

        public void Cancel()
        {
            lock (_syncRoot)
                _cancellationTokenSource?.Cancel();
        }

        public bool CanExecute() => CanExecute(null);

        public bool CanExecute(object parameter)
        {
            if (!_allowConcurrentExecutions && IsRunning)
                return false;
            return CanExecuteImpl(parameter);
        }

        public void Execute() => Execute(null);

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter, true).ConfigureAwait(false);
        }

        protected async Task ExecuteAsync(object parameter, bool hideCanceledException)
        {
            lock (_syncRoot)
            {
                if (_concurrentExecutions == 0)
                    _cancellationTokenSource = new CancellationTokenSource();
                else if (!_allowConcurrentExecutions)
                    return;
                _concurrentExecutions++;
            }

            if (!_allowConcurrentExecutions)
                RaiseCanExecuteChanged();

            try
            {
                await ExecuteAsyncImpl(parameter).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (hideCanceledException)
            {
            }
            finally
            {
                lock (_syncRoot)
                {
                    _concurrentExecutions--;
                    if (_concurrentExecutions == 0)
                    {
                        _cancellationTokenSource?.Dispose();
                        _cancellationTokenSource = null;
                    }
                }
                if (!_allowConcurrentExecutions)
                    RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<CancellationToken, Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this(WithoutToken(execute), canExecute, allowConcurrentExecutions)
        {
        }

        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        private static Func<CancellationToken, Task> WithoutToken(Func<Task> execute)
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
            return _ => execute();
        }

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute();

        protected override Task ExecuteAsyncImpl(object parameter) => _execute(CancelToken) ?? Task.CompletedTask;

        public Task ExecuteAsync(object parameter = null) => ExecuteAsync(parameter, false);
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxCommand, IMvxAsyncCommand<T>
    {
        private readonly Func<T, CancellationToken, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this(WithoutToken(execute), canExecute, allowConcurrentExecutions)
        {
        }

        public MvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        private static Func<T, CancellationToken, Task> WithoutToken(Func<T, Task> execute)
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
            return (p, _) => execute(p);
        }

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute(ToParameter<T>(parameter));

        protected override Task ExecuteAsyncImpl(object parameter) => _execute(ToParameter<T>(parameter), CancelToken) ?? Task.CompletedTask;

        public Task ExecuteAsync(T parameter) => ExecuteAsync(parameter, false);

        public void Execute(T parameter) => base.Execute(parameter);

        public bool CanExecute(T parameter) => base.CanExecute(parameter);
    }
}
