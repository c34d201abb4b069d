/*
 * Application startup. It sets the UI culture from the saved settings, registers dialog, axis-data
 * and message-broker services with the ServiceLocator, and logs exceptions that reach the
 * dispatcher.
 */
using System.Windows;
using System;
using Valrolor.DriveManager.Properties;
using System.Threading;
using log4net;

// Ignore Spelling: Util Utils

namespace Valrolor.DriveManager
{
    /// <summary>
    /// App class. 
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// On Startup method.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            WpfSingleInstance.Make();
            base.OnStartup(e);

            // Setup culture info.
            Valrolor.DriveManager.Properties.Resources.Culture = Settings.Default.ApplicationCulture;
            // Resources.Culture is assigned first, so the UI thread's formatting and resource
            // lookups both use the same configured culture.
            Thread.CurrentThread.CurrentCulture = Valrolor.DriveManager.Properties.Resources.Culture;
            Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Resources.Culture;
            // Register common services
            Service.ServiceLocator.RegisterSingleton<Service.IDialogService, Service.DialogService>();

            // Register services
            Service.ServiceLocator.Register<Service.FrameworkDialogs.OpenFile.IOpenFileDialog, Service.FrameworkDialogs.OpenFile.OpenFileDialogViewModel>();
            Service.ServiceLocator.Register<Service.FrameworkDialogs.FolderBrowse.IFolderBrowserDialog, Service.FrameworkDialogs.FolderBrowse.FolderBrowserDialogViewModel>();
            Service.ServiceLocator.Register<Service.IAxisDataService, Service.AxisDataService>();

            Service.ServiceLocator.RegisterSingleton<Service.IMessageBroker, Service.MessageBroker>();

            // The handler is attached last, so exceptions thrown earlier in OnStartup don't reach
            // it.
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
        }

        void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // The message and the stack trace are written as two separate error entries. e.Handled
            // stays false, so WPF's default handling of the exception still follows.
            ILog error = LogManager.GetLogger(typeof(App));
            error.Error(e.Exception.Message);
            error.Error(e.Exception.StackTrace);
        }

        /// <summary>
        /// This is a static auto-property that starts as false; nothing in this file assigns it.
        /// </summary>
        public static bool IsOffline
        {
            get;
            set;
        }
    }
}
