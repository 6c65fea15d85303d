// Stand-in for Windows.UI.Xaml (WinRT): Application, Window and the host side that runs the app on one UI thread.
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.Phone.UI.Input;
using Windows.UI.Core;

namespace Windows.UI.Xaml
{
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    public sealed class ApplicationInitializationCallbackParams
    {
    }

    public delegate void SuspendingEventHandler(object sender, SuspendingEventArgs e);

    public delegate void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e);

    public delegate void WindowActivatedEventHandler(object sender, WindowActivatedEventArgs e);

    public sealed class UnhandledExceptionEventArgs
    {
        internal UnhandledExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }

        public string Message
        {
            get { return Exception.Message; }
        }

        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
        }

        public static Application Current { get; internal set; }

        public ResourceDictionary Resources { get; set; }

        public event SuspendingEventHandler Suspending;

        public event UnhandledExceptionEventHandler UnhandledException;

        protected virtual void OnLaunched(LaunchActivatedEventArgs args)
        {
        }

        protected virtual void OnActivated(IActivatedEventArgs args)
        {
        }

        public static void Start(ApplicationInitializationCallback callback)
        {
            if (CoreDispatcher.Main != null)
            {
                throw new InvalidOperationException("The application is already running.");
            }
            ThemeResources.Reset();
            var dispatcher = new CoreDispatcher();
            CoreDispatcher.Main = dispatcher;
            Window.Current = new Window();
            var started = new TaskCompletionSource<object>();
            dispatcher.Start(() =>
            {
                try
                {
                    callback(new ApplicationInitializationCallbackParams());
                    started.SetResult(null);
                }
                catch (Exception e)
                {
                    started.SetException(e);
                }
            });
            started.Task.GetAwaiter().GetResult();
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }

        internal void Launch(LaunchActivatedEventArgs args)
        {
            OnLaunched(args);
        }

        internal void Activate(IActivatedEventArgs args)
        {
            OnActivated(args);
        }

        internal void RaiseSuspending(SuspendingEventArgs args)
        {
            Suspending?.Invoke(this, args);
        }

        internal static void ReportUnhandled(Exception exception)
        {
            var args = new UnhandledExceptionEventArgs(exception);
            Current?.UnhandledException?.Invoke(Current, args);
            if (!args.Handled)
            {
                Console.Error.WriteLine("Unhandled exception on the UI thread: " + exception);
            }
        }
    }

    public sealed class Window
    {
        private UIElement _content;

        public static Window Current { get; internal set; }

        public Rect Bounds
        {
            get { return new Rect(0, 0, 400, 640); }
        }

        public UIElement Content
        {
            get { return _content; }
            set
            {
                if (_content == value)
                {
                    return;
                }
                _content?.SetLive(false);
                _content = value;
                _content?.SetLive(true);
            }
        }

        public event WindowActivatedEventHandler Activated;

        public void Activate()
        {
            CoreDispatcher.Main?.Post(() => Activated?.Invoke(this, new WindowActivatedEventArgs(CoreWindowActivationState.CodeActivated)));
        }

        internal void Deactivate()
        {
            Activated?.Invoke(this, new WindowActivatedEventArgs(CoreWindowActivationState.Deactivated));
        }
    }

    public static class ApplicationHost
    {
        public static Task LaunchAsync(string arguments, string tileId = "App", ApplicationExecutionState previousState = ApplicationExecutionState.NotRunning)
        {
            var args = new LaunchActivatedEventArgs(arguments, tileId, previousState);
            return RunAsync(() =>
            {
                Application.Current.Launch(args);
                return true;
            });
        }

        public static Task ActivateAsync(Uri protocolUri)
        {
            var args = new ProtocolActivatedEventArgs(protocolUri, ApplicationExecutionState.NotRunning);
            return RunAsync(() =>
            {
                Application.Current.Activate(args);
                return true;
            });
        }

        public static Task<bool> PressBackAsync()
        {
            return RunAsync(() => HardwareButtons.PressBack());
        }

        public static Task SuspendAsync()
        {
            return RunAsync(async () =>
            {
                Window.Current?.Deactivate();
                var args = new SuspendingEventArgs(new SuspendingOperation());
                Application.Current.RaiseSuspending(args);
                await args.SuspendingOperation.WhenDeferralsComplete();
            });
        }

        public static Task<T> RunAsync<T>(Func<T> function)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Dispatcher().Post(() =>
            {
                try
                {
                    result.SetResult(function());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task;
        }

        public static Task RunAsync(Func<Task> function)
        {
            var result = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            Dispatcher().Post(async () =>
            {
                try
                {
                    await function();
                    result.SetResult(null);
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task;
        }

        public static async Task<bool> WaitForAsync(Func<bool> condition, int timeoutMs = 10000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                if (await RunAsync(condition))
                {
                    return true;
                }
                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }
                await Task.Delay(20);
            }
        }

        public static void Stop()
        {
            var dispatcher = CoreDispatcher.Main;
            CoreDispatcher.Main = null;
            Application.Current = null;
            Window.Current = null;
            HardwareButtons.Release();
            dispatcher?.Shutdown();
        }

        private static CoreDispatcher Dispatcher()
        {
            var dispatcher = CoreDispatcher.Main;
            if (dispatcher == null)
            {
                throw new InvalidOperationException("The application is not running.");
            }
            return dispatcher;
        }
    }
}
