// Stand-in for MvvmCross's MvxNotifyTask (MvvmCross.ViewModels): watches a task and raises change
// notices for its status when it ends.
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public sealed class MvxNotifyTask : INotifyPropertyChanged
    {
        private readonly Action<Exception> _onException;

        private MvxNotifyTask(Task task, Action<Exception> onException)
        {
            Task = task;
            _onException = onException;
            TaskCompleted = MonitorTaskAsync(task);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The task being watched.</summary>
        public Task Task { get; }

        /// <summary>Completes when Task ends; never faults nor is cancelled.</summary>
        public Task TaskCompleted { get; }

        public TaskStatus Status => Task.Status;
        public bool IsCompleted => Task.IsCompleted;
        public bool IsNotCompleted => !Task.IsCompleted;
        public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;
        public bool IsCanceled => Task.IsCanceled;
        public bool IsFaulted => Task.IsFaulted;
        public AggregateException Exception => Task.Exception;
        public Exception InnerException => Exception?.InnerException;
        public string ErrorMessage => InnerException?.Message;

        public static MvxNotifyTask Create(Task task, Action<Exception> onException = null)
            => new MvxNotifyTask(task, onException);

        public static MvxNotifyTask Create(Func<Task> asyncAction, Action<Exception> onException = null)
        {
            Task task;
            try
            {
                task = asyncAction() ?? Task.CompletedTask;
            }
            catch (Exception e)
            {
                task = Task.FromException(e);
            }
            return new MvxNotifyTask(task, onException);
        }

        private async Task MonitorTaskAsync(Task task)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _onException?.Invoke(e is AggregateException ae && ae.InnerException != null ? ae.InnerException : e);
            }
            finally
            {
                NotifyProperties(task);
            }
        }

        private void NotifyProperties(Task task)
        {
            var handler = PropertyChanged;
            if (handler == null)
                return;

            void Raise(string name) => handler(this, new PropertyChangedEventArgs(name));

            if (task.IsCanceled)
            {
                Raise(nameof(Status));
                Raise(nameof(IsCanceled));
            }
            else if (task.IsFaulted)
            {
                Raise(nameof(Exception));
                Raise(nameof(InnerException));
                Raise(nameof(ErrorMessage));
                Raise(nameof(Status));
                Raise(nameof(IsFaulted));
            }
            else
            {
                Raise(nameof(Status));
                Raise(nameof(IsSuccessfullyCompleted));
            }
            Raise(nameof(IsCompleted));
            Raise(nameof(IsNotCompleted));
        }
    }
}
