/*
 * Starts the tray application as a single instance guarded by a named mutex, after making sure a
 * Task Scheduler logon task exists that launches the installed executable from the user's roaming
 * application data folder with the highest run level. When the mutex is already held, the new
 * process kills one other process with the same name, takes over the mutex and runs in its place,
 * so a later start replaces the earlier one instead of exiting. Before the WPF application runs, a
 * style dictionary is merged into the application resources. OnStartup then creates the main
 * window, keeps it in a static field and shows it.
 */
namespace AdEnoughTray
{
    using Microsoft.Win32.TaskScheduler;
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static MainWindow mainWindow;
        /// <summary>
        /// Being a static field initializer, the mutex is created before Main runs; because it is
        /// named, a second process of the same session opens the same object rather than a new one.
        /// </summary>
        static Mutex mutex = new Mutex(true, "{5fb46ab0-4289-4fe6-9120-93ba11da6da1}");
        private static object applicationLoaderLock = new object();


        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [STAThread]
        public static void Main()
        {
            // Runs before the instance check, so every start, including one that replaces a
            // running instance, makes sure the logon task exists.
            CreateTaskForStartup();
            // A zero timeout returns at once, and true means this process now holds the mutex, so
            // no other instance is running.
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {
                try
                {
                    App app = new App();
                    // Must come after new App(), because LoadResources reaches the application
                    // through Application.Current.
                    lock (applicationLoaderLock)
                        LoadResources();
                    app.InitializeComponent();
                    app.Run();
                }
                finally
                {
                    // Released only after Run returns at shutdown, so the mutex is held for the
                    // whole lifetime of this instance.
                    mutex.ReleaseMutex();
                }
            }
            else
            {
                // The list includes this process too, which is skipped by comparing ids below.
                var processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                foreach (var process in processes)
                {
                    if (process.Id != Process.GetCurrentProcess().Id)
                    {
                        if (mainWindow != null)
                        {
                            mainWindow._notifyIcon.Visible = false;
                            mainWindow._notifyIcon.Dispose();
                            mainWindow._notifyIcon = null;
                        }

                        // Only the first other process found is killed; the loop stops after it.
                        KillRunningInstance(process.Id);
                        break;
                    }
                }

                // The killed instance abandons the mutex: take it over, so that a later start finds it owned
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                App app = new App();
                lock (applicationLoaderLock)
                    LoadResources();
                app.InitializeComponent();
                app.Run();
            }
        }

        private static void CreateTaskForStartup()
        {
            try
            {
                using (TaskService ts = new TaskService())
                {
                    // An existing task with this name is left unchanged, so the definition below
                    // only takes effect where the task does not exist yet.
                    var task = TaskService.Instance.GetTask("AdEnoughTask");
                    if (task == null)
                    {
                        TaskDefinition td = TaskService.Instance.NewTask();
                        // Highest run level with an interactive token, triggered at this user's
                        // logon: the task starts the app elevated in that user's session.
                        td.Principal.RunLevel = TaskRunLevel.Highest;
                        td.Principal.LogonType = TaskLogonType.InteractiveToken;
                        td.Principal.UserId = WindowsIdentity.GetCurrent().Name;
                        LogonTrigger trig = new LogonTrigger { UserId = td.Principal.UserId };
                        td.Triggers.Add(trig);
                        td.RegistrationInfo.Description = "AdEnough starter";
                        td.Settings.Enabled = true;
                        string AppDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        td.Actions.Add(new ExecAction(AppDataFolderPath + "\\" + @"AdEnough\AdEnoughTray.exe", null, null));
                        // Any exception while reading or registering the task is swallowed by the
                        // empty catch, and startup goes on without the task.
                        ts.RootFolder.RegisterTaskDefinition(@"AdEnoughTask", td, TaskCreation.CreateOrUpdate, null, null, TaskLogonType.InteractiveToken, null);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Kills the process with this id if it is still running; every exception is ignored, for
        /// instance when the id no longer belongs to a running process.
        /// </summary>
        private static void KillRunningInstance(int processId)
        {
            try
            {
                var p = Process.GetProcessById(processId);
                if (!p.HasExited)
                {
                    p.Kill();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called from Run; any exception while creating or showing the window is swallowed.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                base.OnStartup(e);

                mainWindow = new MainWindow();
                mainWindow.Show();
            }
            catch (Exception)
            {


            }

        }

        /// <summary>
        /// Substring match on process names, using the case-sensitive string.Contains, so "Tray"
        /// matches "AdEnoughTray".
        /// </summary>
        public bool IsProcessOpen(string name)
        {
            var processList = Process.GetProcesses();
            foreach (var item in processList)
            {
                if (item.ProcessName.Contains(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each call appends another copy of the dictionary to the merged dictionaries, so it
        /// should run once per application.
        /// </summary>
        private static void LoadResources()
        {
            var source = new Uri("pack://application:,,,/AdEnoughTray;component/Resources/Styles/MainStyles.xaml", UriKind.RelativeOrAbsolute);
            var resourceDictionary = new ResourceDictionary { Source = source };
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }
    }
}
