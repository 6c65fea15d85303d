// Stand-in for Windows.ApplicationModel.Background (WinRT): recorded background-task registrations that the host can run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.ApplicationModel.Background
{
    public enum BackgroundAccessStatus
    {
        AllowedMayUseActiveRealTimeConnectivity = 2
    }

    public interface IBackgroundTrigger
    {
    }

    public interface IBackgroundCondition
    {
    }

    public interface IBackgroundTask
    {
        void Run(IBackgroundTaskInstance taskInstance);
    }

    public interface IBackgroundTaskInstance
    {
        BackgroundTaskDeferral GetDeferral();
    }

    public interface IBackgroundTaskRegistration
    {
        string Name { get; }

        void Unregister(bool cancelTask);
    }

    public sealed class TimeTrigger : IBackgroundTrigger
    {
        public TimeTrigger(uint freshnessTime, bool oneShot)
        {
            FreshnessTime = freshnessTime;
            OneShot = oneShot;
        }

        public uint FreshnessTime { get; }

        public bool OneShot { get; }
    }

    public static class BackgroundExecutionManager
    {
        public static IAsyncOperation<BackgroundAccessStatus> RequestAccessAsync()
        {
            return AsyncInfo.Run(token => Task.FromResult(BackgroundAccessStatus.AllowedMayUseActiveRealTimeConnectivity));
        }
    }

    public sealed class BackgroundTaskBuilder
    {
        private readonly List<IBackgroundCondition> conditions = new List<IBackgroundCondition>();
        private IBackgroundTrigger trigger;

        public string Name { get; set; }

        public string TaskEntryPoint { get; set; }

        public bool CancelOnConditionLoss { get; set; }

        public void SetTrigger(IBackgroundTrigger trigger)
        {
            this.trigger = trigger;
        }

        public void AddCondition(IBackgroundCondition condition)
        {
            conditions.Add(condition);
        }

        public BackgroundTaskRegistration Register()
        {
            if (trigger == null)
            {
                throw new ArgumentException("A trigger must be set before the task is registered.");
            }
            var registration = new BackgroundTaskRegistration(Name, TaskEntryPoint, trigger, conditions.ToList());
            BackgroundTaskRegistration.Registered[registration.TaskId] = registration;
            return registration;
        }
    }

    public sealed class BackgroundTaskRegistration : IBackgroundTaskRegistration
    {
        internal static readonly ConcurrentDictionary<Guid, IBackgroundTaskRegistration> Registered = new ConcurrentDictionary<Guid, IBackgroundTaskRegistration>();

        internal BackgroundTaskRegistration(string name, string taskEntryPoint, IBackgroundTrigger trigger, IReadOnlyList<IBackgroundCondition> conditions)
        {
            Name = name;
            TaskEntryPoint = taskEntryPoint;
            Trigger = trigger;
            Conditions = conditions;
        }

        public static IReadOnlyDictionary<Guid, IBackgroundTaskRegistration> AllTasks => new Dictionary<Guid, IBackgroundTaskRegistration>(Registered);

        public Guid TaskId { get; } = Guid.NewGuid();

        public string Name { get; }

        public string TaskEntryPoint { get; }

        public IBackgroundTrigger Trigger { get; }

        public IReadOnlyList<IBackgroundCondition> Conditions { get; }

        public void Unregister(bool cancelTask)
        {
            Registered.TryRemove(TaskId, out _);
        }

        public Task RunAsync()
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(TaskEntryPoint)).FirstOrDefault(t => t != null)
                ?? throw new TypeLoadException("Background task entry point not found: " + TaskEntryPoint);
            var instance = new BackgroundTaskInstance();
            ((IBackgroundTask)Activator.CreateInstance(type)).Run(instance);
            return instance.Finish();
        }

        private sealed class BackgroundTaskInstance : IBackgroundTaskInstance
        {
            private readonly List<BackgroundTaskDeferral> deferrals = new List<BackgroundTaskDeferral>();

            public BackgroundTaskDeferral GetDeferral()
            {
                var deferral = new BackgroundTaskDeferral();
                lock (deferrals)
                {
                    deferrals.Add(deferral);
                }
                return deferral;
            }

            public Task Finish()
            {
                lock (deferrals)
                {
                    return Task.WhenAll(deferrals.Select(d => d.Completion.Task).ToList());
                }
            }
        }
    }

    public sealed class BackgroundTaskDeferral
    {
        internal readonly TaskCompletionSource<bool> Completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal BackgroundTaskDeferral()
        {
        }

        public void Complete()
        {
            Completion.TrySetResult(true);
        }
    }
}
