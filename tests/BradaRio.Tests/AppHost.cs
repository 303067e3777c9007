using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using BradaRio.Views;
using Splat;
using UIKit;
using Xamarin.Forms;
using Xunit;

namespace BradaRio.Tests
{
    // App tests share process-wide state (main loop, Application.Current, Splat): they run one at a time.
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection
    {
    }

    // Starts the server stand-in on a copy of farm.json, then the app against it as the host stand-in does (AppApplication.Main).
    public sealed class AppHost : IDisposable
    {
        /// <summary>
        /// Walks up from the test binaries to the directory holding BradaRio.sln. Paths such as
        /// stubs/Server are relative to it.
        /// </summary>
        static readonly string Root = FindRoot(System.AppContext.BaseDirectory);
        readonly Process _server;

        /// <summary>
        /// A fresh temporary directory per host, so the farm copy, app data and defaults of one
        /// test never reach another.
        /// </summary>
        public string DataDir { get; } = Directory.CreateTempSubdirectory("bradario-").FullName;
        public string ApiUrl { get; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(20);

        public AppHost(bool start = true)
        {
            var farm = Path.Combine(DataDir, "farm.json");
            // The example data was written on 2026-12-10: its dates move with today, so "the last days" keep their data.
            var days = (DateTime.Today - new DateTime(2026, 12, 10)).Days;
            // Every yyyy-MM-dd match must parse as a date, or ParseExact throws. With days = 5,
            // "2026-12-01" becomes "2026-12-06".
            File.WriteAllText(farm, Regex.Replace(File.ReadAllText(Path.Combine(Root, "stubs/Server/farm.json")), @"\d{4}-\d{2}-\d{2}",
                m => DateTime.ParseExact(m.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture).AddDays(days).ToString("yyyy-MM-dd")));
            // Port 0 lets the OS choose an unused port. It is released at once so the server can
            // bind it.
            var port = FreePort();
            ApiUrl = $"http://127.0.0.1:{port}";
            // The directory two levels above the test binaries. For ".../bin/Debug/net10.0/" this
            // is "Debug", so the server comes from the same build configuration.
            var configuration = Path.GetFileName(Path.GetDirectoryName(System.AppContext.BaseDirectory.TrimEnd('/')));
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in new[] { Path.Combine(Root, "stubs/Server/bin", configuration, "net10.0/BradaRio.Server.dll"), "--port", port.ToString(), "--data", farm, "--parent", Environment.ProcessId.ToString(), "--test" }) psi.ArgumentList.Add(a);
            _server = Process.Start(psi);
            // Reading both redirected streams keeps their pipes drained, so the server cannot
            // block on a full output buffer.
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();
            // The app only starts once the server accepts connections, so its first request does
            // not fail.
            Wait(() => CanConnect(port), "the server to listen");
            if (start) Start();
        }

        // Launches the app (again, on the same data: a restart) through AppApplication.Main on a new main thread.
        public void Start()
        {
            // These are process-wide and set before the entry point runs, so a launch sees the
            // values of the host that started it.
            Environment.SetEnvironmentVariable("BRADARIO_DATA_DIR", Path.Combine(DataDir, "data"));
            Environment.SetEnvironmentVariable("NSUSERDEFAULTS_DIR", Path.Combine(DataDir, "defaults"));
            Environment.SetEnvironmentVariable("BRADARIO_API_URL", ApiUrl);
            // The launch is detected by the application delegate changing from this one.
            var previous = UIApplication.SharedApplication.Delegate;
            // A background thread, so a main loop that never returns does not keep the test
            // process alive.
            new Thread(() => typeof(global::BradaRio.App).Assembly.EntryPoint.Invoke(null, new object[] { Array.Empty<string>() })) { IsBackground = true, Name = "Main" }.Start();
            Wait(() => UIApplication.SharedApplication.Delegate != previous, "the app to launch");
            OnMain(() => { }); // runs once FinishedLaunching has returned
        }

        public void Restart() => Start();

        public T Service<T>() => Splat.Locator.Current.GetService<T>();

        // Runs the action on the main thread and waits for it, bounded by Timeout: a blocked main loop fails the test.
        public void OnMain(Action action)
        {
            // The exception is captured on the main thread and rethrown here with its original
            // stack trace.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo error = null;
            var done = new ManualResetEventSlim();
            UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
            {
                try { action(); }
                catch (Exception e) { error = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            });
            // After a timeout the action may still run later on the main thread.
            if (!done.Wait(Timeout)) throw new TimeoutException($"The main thread did not run the action within {Timeout.TotalSeconds}s.");
            error?.Throw();
        }

        public T OnMain<T>(Func<T> func)
        {
            T result = default;
            OnMain(() => { result = func(); });
            return result;
        }

        // Signs in as the example data's user on the sign-in page, as a user does, and waits for the company list.
        public CompanySelectionPage SignIn()
        {
            var login = WaitForPage<LoginPage>();
            OnMain(() =>
            {
                login.UsernameEntry.Text = "farmer";
                login.PasswordEntry.Text = "secret";
                login.LoginButton.SendClicked();
            });
            var page = WaitForPage<CompanySelectionPage>();
            WaitUntil(() => page.ViewModel.FilteredCompanies.Count == 2, "the companies");
            return page;
        }

        // Chooses the company on the selection page and waits for the home page.
        public MasterDetailHomePage ChooseCompany(CompanySelectionPage page, string identifier = "C1")
        {
            // Subscribing runs the command, and the empty handlers drop its result and any error.
            // Success is judged by the home page appearing. First throws if no company has the
            // identifier.
            OnMain(() => page.ViewModel.CompanySelectionCommand.Execute(page.ViewModel.FilteredCompanies.First(c => c.Identifier == identifier)).Subscribe(_ => { }, _ => { }));
            WaitUntil(() => Application.Current.MainPage is MasterDetailHomePage, "the home page");
            return OnMain(() => (MasterDetailHomePage)Application.Current.MainPage);
        }

        // The page the user sees: the top of MainPage's navigation (modal pages first).
        public Page CurrentPage => OnMain(() => Top(Application.Current?.MainPage));

        /// <summary>
        /// Modal pages win over the page below them. Navigation and master-detail pages are
        /// followed down to their visible child. A null page gives null.
        /// </summary>
        static Page Top(Page page) => page?.Navigation.ModalStack.LastOrDefault() is Page modal ? Top(modal) : page switch
        {
            NavigationPage n => Top(n.CurrentPage),
            MasterDetailPage m => Top(m.Detail),
            _ => page,
        };

        // Waits (bounded by Timeout) until the condition, checked on the main thread, holds.
        public void WaitUntil(Func<bool> condition, string what = "the condition") => Wait(() => OnMain(condition), what);

        public T WaitForPage<T>() where T : Page
        {
            WaitUntil(() => Top(Application.Current?.MainPage) is T, "a " + typeof(T).Name);
            return (T)CurrentPage;
        }

        void Wait(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Polls every 20 ms. The time spent evaluating the condition counts towards
                // Timeout.
                if (watch.Elapsed > Timeout) throw new TimeoutException($"Waited {Timeout.TotalSeconds}s for {what}.");
                Thread.Sleep(20);
            }
        }

        static bool CanConnect(int port)
        {
            // A successful connect only proves something accepts on the port.
            try { using var c = new TcpClient(); c.Connect(IPAddress.Loopback, port); return true; }
            catch (SocketException) { return false; }
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static string FindRoot(string dir) => File.Exists(Path.Combine(dir, "BradaRio.sln")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));

        public void Dispose()
        {
            try { _server.Kill(); } catch (InvalidOperationException) { } // already disposed
            _server.Dispose();
        }
    }
}
