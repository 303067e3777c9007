// Stand-in for the main-thread scheduler that ReactiveUI's iOS platform registration gives RxApp on the device (ReactiveUI's
// Xamarin.iOS build is not served here): work scheduled on it runs on the main loop, the thread UIApplication.Main runs.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;

namespace Foundation
{
    sealed class MainLoopScheduler : LocalScheduler
    {
        public static readonly MainLoopScheduler Instance = new MainLoopScheduler();

        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var work = new SingleAssignmentDisposable();
            void Run()
            {
                if (!work.IsDisposed) work.Disposable = action(this, state);
            }
            var due = Scheduler.Normalize(dueTime);
            if (due == TimeSpan.Zero)
            {
                MainLoop.PostLater(Run);
                return work;
            }
            var timer = new Timer(_ => MainLoop.PostLater(Run), null, due, Timeout.InfiniteTimeSpan);
            return StableCompositeDisposable.Create(timer, work);
        }
    }
}
