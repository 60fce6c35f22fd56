// Replacement for UniRx's ReactiveCommand (UniRx): a stream of executions with a CanExecute property.
using System;

namespace UniRx
{
    public interface IReactiveCommand<T> : IObservable<T>
    {
    }

    /// <summary>A command without a parameter: Execute() sends Unit.</summary>
    public class ReactiveCommand : ReactiveCommand<Unit>
    {
        public ReactiveCommand() { }

        public bool Execute() { return Execute(Unit.Default); }
    }

    public class ReactiveCommand<T> : IReactiveCommand<T>, IDisposable
    {
        readonly Subject<T> trigger = new Subject<T>();
        readonly ReactiveProperty<bool> canExecute;

        public IReadOnlyReactiveProperty<bool> CanExecute { get { return canExecute; } }
        public bool IsDisposed { get; private set; }

        public ReactiveCommand()
        {
            canExecute = new ReactiveProperty<bool>(true);
        }

        /// <summary>Sends the parameter to the observers if the command can execute; returns whether it did.</summary>
        public bool Execute(T parameter)
        {
            if (!canExecute.Value) return false;
            trigger.OnNext(parameter);
            return true;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return trigger.Subscribe(observer);
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            canExecute.Dispose();
            trigger.OnCompleted();
        }
    }
}
