/*
 * Runs application startup and shutdown. At startup it creates a per-user data folder, loads
 * device history into the shared static Context, shows the main window and then subscribes
 * handlers that log exceptions and their inner exceptions through Logger. On exit it saves the
 * device history and disconnects the device if one is set. Context and AppFolder are static, so
 * other code reaches them through App.
 */
using DSOGen3.GUI;
using MLFrameWork;
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Application = System.Windows.Application;

namespace DSOGen3
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Single connection state for the whole application; its device history is loaded at
        /// startup and saved on exit.
        /// </summary>
        public static ConnectionContext Context = new ConnectionContext();
        /// <summary>
        /// Stays empty until Application_Startup fills it in.
        /// </summary>
        public static string AppFolder = "";

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            AppFolder = Path.Combine( Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Fenlato_Inc\\DsoGen3");
            // Creates the folder if it is missing and leaves an existing folder unchanged.
            Directory.CreateDirectory(AppFolder);
            Context.LoadDeviceHistory();

            this.Exit += App_Exit;

            MainWindow wnd = new MainWindow();
            // WPF makes the first Window created on the application thread the
            // Application.MainWindow, so this shows wnd.
            MainWindow.Show();

            // These handlers are attached only after the window has been built and shown, so
            // exceptions raised earlier in startup don't reach them.
            this.Dispatcher.UnhandledException += OnDispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
           

        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // Saving runs before the disconnect, so a failure while saving skips the
                // disconnect. Any exception is swallowed so that exit still completes.
                Context.SaveDeviceHistory();
                if (Context.DSODevice != null)
                {
                    Context.DSODevice.Disconnect();
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exceptionObj = e.ExceptionObject as Exception;
            if (exceptionObj != null)
            {
                // An exception that was created but never thrown has no stack trace, so it is not
                // logged here, though its inner exception still can be.
                if (exceptionObj.StackTrace != null)
                {
                    Logger.Exception(exceptionObj);
                }

                if (exceptionObj.InnerException != null)
                {
                    Logger.Exception(exceptionObj.InnerException);
                }
            }
        }
        private void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            if (e.Exception.StackTrace != null)
            {
                Logger.Exception(e.Exception);
            }

            if (e.Exception.InnerException != null)
            {
                Logger.Exception(e.Exception.InnerException);
            }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            if (e.Exception.StackTrace != null)
            {
                Logger.Exception(e.Exception);
            }

            if (e.Exception.InnerException != null)
            {
                Logger.Exception(e.Exception.InnerException);
            }
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception.StackTrace != null)
            {
                Logger.Exception(e.Exception);
            }

            if (e.Exception.InnerException != null)
            {
                Logger.Exception(e.Exception.InnerException);
            }

            // Marks the exception as handled so the UI thread keeps running instead of the
            // application shutting down.
            e.Handled = true;
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception.StackTrace != null)
            {
                Logger.Exception(e.Exception);
            }

            if (e.Exception.InnerException != null)
            {
                Logger.Exception(e.Exception.InnerException);
            }

            e.Handled = true;
        }

        private void StopProcessingAndKillSimulator()
        {
        }
    }
}
