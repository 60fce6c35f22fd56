// Replacement for UniRx's ReactiveCommand (UniRx): a stream of executions with a CanExecute property fed by an optional bool stream.
using System;

namespace UniRx
{
    public interface IReactiveCommand<T> : IObservable<T>
    {
        IReadOnlyReactiveProperty<bool> CanExecute { get; }
        bool Execute(T parameter);
    }

    /// <summary>A command without a parameter: Execute() sends Unit.</summary>
    public class ReactiveCommand : ReactiveCommand<Unit>
    {
        public ReactiveCommand() { }
        public ReactiveCommand(IObservable<bool> canExecuteSource, bool initialValue = true) : base(canExecuteSource, initialValue) { }

        public bool Execute() { return Execute(Unit.Default); }

        public void ForceExecute() { ForceExecute(Unit.Default); }
    }

    public class ReactiveCommand<T> : IReactiveCommand<T>, IDisposable
    {
        readonly Subject<T> trigger = new Subject<T>();
        readonly IDisposable canExecuteSubscription;
        readonly ReactiveProperty<bool> canExecute;

        public IReadOnlyReactiveProperty<bool> CanExecute { get { return canExecute; } }
        public bool IsDisposed { get; private set; }

        public ReactiveCommand()
        {
            canExecute = new ReactiveProperty<bool>(true);
            canExecuteSubscription = Disposable.Empty;
        }

        public ReactiveCommand(IObservable<bool> canExecuteSource, bool initialValue = true)
        {
            canExecute = new ReactiveProperty<bool>(initialValue);
            canExecuteSubscription = canExecuteSource.Subscribe(new AnonymousObserver<bool>(b => canExecute.Value = b, e => { throw e; }, () => { }));
        }

        /// <summary>Sends the parameter to the observers if the command can execute; returns whether it did.</summary>
        public bool Execute(T parameter)
        {
            if (!canExecute.Value) return false;
            trigger.OnNext(parameter);
            return true;
        }

        /// <summary>Sends the parameter even when the command cannot execute.</summary>
        public void ForceExecute(T parameter)
        {
            trigger.OnNext(parameter);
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
            canExecuteSubscription.Dispose();
        }
    }
}
