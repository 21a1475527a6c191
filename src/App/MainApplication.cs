using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using MahApps.Metro;

namespace App
{
    public sealed class MainApplication : Application, IDisposable
    {
        private Mutex instanceMutex;

        private bool contentLoaded;

        public readonly int Version = 4000;

        public readonly int BenchVersion = 4004;

        public MainApplication()
        {
            Dispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            bool createdNew;
            instanceMutex = new Mutex(true, StringDecoder.GetString(1563738606), out createdNew);
            if (!createdNew)
            {
                instanceMutex = null;
                Current.Shutdown();
                return;
            }
            ThemeManager.AddAccent(StringDecoder.GetString(1563738581), new Uri(StringDecoder.GetString(1563738563)));
            ThemeManager.ChangeAppStyle(Current, ThemeManager.GetAccent(StringDecoder.GetString(1563738581)), ThemeManager.GetAppTheme(StringDecoder.GetString(1563738638)));
            if (e.Args.Length != 0)
            {
                try
                {
                    string path = e.Args[0];
                    Uri uri = new Uri(path);
                    path = uri.LocalPath;
                    if (path.EndsWith(StringDecoder.GetString(1563738750)))
                    {
                        Properties[StringDecoder.GetString(1563738737)] = path;
                    }
                }
                catch
                {
                }
            }
            base.OnStartup(e);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(StringDecoder.GetString(1563738727) + e.Exception.Message);
            Current.Shutdown();
            e.Handled = true;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            instanceMutex?.ReleaseMutex();
            base.OnExit(e);
        }

        protected void DisposeCore(bool disposing)
        {
            if (disposing)
            {
                instanceMutex.Close();
            }
        }

        public void Dispose()
        {
            DisposeCore(true);
            GC.SuppressFinalize(this);
        }

        public void InitializeStartupUri()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            StartupUri = new Uri(StringDecoder.GetString(1563738768), UriKind.Relative);
            Uri resourceLocator = new Uri(StringDecoder.GetString(1563738870), UriKind.Relative);
            LoadComponent(this, resourceLocator);
        }

        [STAThread]
        public static void Main()
        {
            MainApplication app = new MainApplication();
            app.InitializeStartupUri();
            app.Run();
        }
    }
}
