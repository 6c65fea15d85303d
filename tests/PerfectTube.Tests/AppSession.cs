using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using PerfectTube.Helpers;
using PerfectTube.Pages;
using PerfectTube.Stubs.Server;
using Windows.ApplicationModel.Activation;
using Windows.Devices.Sensors;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PerfectTube.Tests
{
    public sealed class AppSession : IDisposable
    {
        private readonly string _root;

        private AppSession(string root, StandInServer server)
        {
            _root = root;
            Server = server;
        }

        public StandInServer Server { get; }

        public List<Exception> Crashes { get; } = new List<Exception>();

        public static async Task<AppSession> StartAsync(string arguments = "", Action<IPropertySet> settings = null)
        {
            // Each session gets its own folder under the temp path, so files and settings from one
            // test never carry over into the next; Dispose deletes it.
            var root = Path.Combine(Path.GetTempPath(), "PerfectTubeTests", Guid.NewGuid().ToString("N"));
            // This is pointed at the fresh folder before LocalSettings is first read below.
            ApplicationData.DataRoot = root;
            // Queued dialog answers and the record of shown dialogs are static, so they are
            // emptied here for each session.
            MessageDialog.NextAnswers.Clear();
            MessageDialog.Shown.Clear();
            // App statics outlive a session in the same process. The assembly-wide
            // DisableTestParallelization exists because two sessions would share them.
            ForgetProcessState();
            var session = new AppSession(root, StandInServer.Start());
            // If launch fails, Dispose stops the host and server and removes the folder before the
            // exception is rethrown.
            try
            {
                var values = ApplicationData.Current.LocalSettings.Values;
                // Settings are written before Application.Start, so the app sees them on launch.
                // The settings callback runs afterwards and may override ApiServer.
                values["ApiServer"] = "https://apps.example";
                settings?.Invoke(values);
                Application.Start(p => new App());
                await ApplicationHost.LaunchAsync(arguments);
                // This handler is added only after launch, so Crashes holds only exceptions raised
                // from then on.
                Application.Current.UnhandledException += (sender, e) => session.Crashes.Add(e.Exception);
                await session.Until(() => MainPage.StaticMainFrame?.Content != null, "the main page opens");
                return session;
            }
            catch
            {
                session.Dispose();
                throw;
            }
        }

        public static async Task<AppSession> StartSignedInAsync(string arguments = "")
        {
            var session = await StartAsync(arguments);
            try
            {
                await session.SignInAsync();
                return session;
            }
            catch
            {
                session.Dispose();
                throw;
            }
        }

        public async Task SignInAsync()
        {
            await Until(() => ApplicationData.Current.LocalSettings.Values["SaveClientId"] != null, "the app has its api keys");
            await Ui(() => MainPage.StaticMainFrame.Navigate(typeof(LoginPage)));
            // Sign-in gets 30 s instead of the default 15 s.
            await Until(() => App.User.IsLogined && App.User.UserId != null, "the user is signed in", 30000);
        }

        public async Task RestartAsync(ApplicationExecutionState previousState = ApplicationExecutionState.Terminated, Uri protocol = null)
        {
            // The app is suspended before it is stopped, so it gets to save its state. The default
            // previousState then relaunches as if after termination.
            await ApplicationHost.SuspendAsync();
            ApplicationHost.Stop();
            ForgetProcessState();
            Application.Start(p => new App());
            await (protocol == null ? ApplicationHost.LaunchAsync("", "App", previousState) : ApplicationHost.ActivateAsync(protocol));
            Application.Current.UnhandledException += (sender, e) => Crashes.Add(e.Exception);
            await Until(() => MainPage.StaticMainFrame?.Content != null, "the main page opens again");
        }

        /// <summary>
        /// Private statics are reached by name through Field, which throws MissingMemberException
        /// if a member is renamed.
        /// </summary>
        private static void ForgetProcessState()
        {
            var suspension = typeof(App).Assembly.GetType("PerfectTube.Common.SuspensionManager");
            foreach (var name in new[] { "_sessionState", "_registeredFrames", "_frameKeys", "_frameStates" })
            {
                var value = Field<object>(suspension, name);
                value.GetType().GetMethod("Clear").Invoke(value, null);
            }
            var settings = typeof(App).Assembly.GetType("PerfectTube.Helpers.SettingsUtils");
            foreach (var name in new[] { "SaveSemaphore", "ReadSemaphore" })
            {
                var semaphore = Field<Semaphore>(settings, name);
                // WaitOne(0) takes the count if it is free and then gives it back. If a previous
                // session left the semaphore held, WaitOne fails and Release frees it. Either way
                // one count ends up free, and Release never exceeds a count it did not take.
                semaphore.WaitOne(0);
                semaphore.Release();
            }
            MainPage.StaticMainFrame = null;
            MainPage.StaticPlayerFrame = null;
            typeof(PlayerPage).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            PlayerPage.Queues.Clear();
            PlayerPage.IsShow = false;
            SimpleOrientationSensor.GetDefault().Orientation = SimpleOrientation.NotRotated;
            App.SystemColor = Colors.White;
            App.videoId = null;
            YoutubeService.ClientId = null;
            YoutubeService.ClientSecret = null;
            YoutubeService.ApiKey = null;
        }

        public IDisposable Offline()
        {
            var proxy = HttpClient.DefaultProxy;
            var webProxy = WebRequest.DefaultWebProxy;
            // Clients that use the default proxy are sent to port 1 on loopback, so their requests
            // fail. Disposing the result restores both previous proxies.
            HttpClient.DefaultProxy = WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            return new Undo(() =>
            {
                HttpClient.DefaultProxy = proxy;
                WebRequest.DefaultWebProxy = webProxy;
            });
        }

        private sealed class Undo : IDisposable
        {
            private readonly Action _undo;

            public Undo(Action undo)
            {
                _undo = undo;
            }

            public void Dispose()
            {
                _undo();
            }
        }

        public Task<T> Ui<T>(Func<T> action)
        {
            return ApplicationHost.RunAsync(action);
        }

        public Task Ui(Func<Task> action)
        {
            return ApplicationHost.RunAsync(action);
        }

        public Task Ui(Action action)
        {
            // This wraps the Action so it can reuse the Func overload; the true result is
            // discarded.
            return ApplicationHost.RunAsync(() =>
            {
                action();
                return true;
            });
        }

        public async Task Until(Func<bool> condition, string what, int timeoutMs = 15000)
        {
            Assert.True(await ApplicationHost.WaitForAsync(condition, timeoutMs), "timed out waiting until " + what);
        }

        public T Page<T>() where T : Page
        {
            // This gives null when the current page is not a T.
            return MainPage.StaticMainFrame.Content as T;
        }

        public Task<T> NavigateAsync<T>(object parameter = null) where T : Page
        {
            return Ui(() =>
            {
                MainPage.StaticMainFrame.Navigate(typeof(T), parameter);
                return (T)MainPage.StaticMainFrame.Content;
            });
        }

        public T Find<T>(FrameworkElement scope, string name) where T : class
        {
            return scope.FindName(name) as T;
        }

        public Task Call(object target, string method, params object[] args)
        {
            return Ui(async () =>
            {
                // The first method with this name and parameter count is picked, so overloads with
                // the same count cannot be told apart. A returned Task is awaited.
                var info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .First(m => m.Name == method && m.GetParameters().Length == args.Length);
                if (info.Invoke(info.IsStatic ? null : target, args) is Task task)
                {
                    await task;
                }
            });
        }

        public static T Field<T>(object target, string name)
        {
            // A Type argument reads static members. The search walks up the base types and checks
            // fields before properties at each level.
            var type = target as Type ?? target.GetType();
            for (; type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    return (T)field.GetValue(target is Type ? null : target);
                }
                var property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (property != null)
                {
                    return (T)property.GetValue(target is Type ? null : target);
                }
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        public void Dispose()
        {
            ApplicationHost.Stop();
            Server.Dispose();
            try
            {
                Directory.Delete(_root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
