/*
 * Refreshes every open monitor view in a loop while a connection is up and neither bootloader is
 * active. Each pass reloads the views one after another with a 100 ms gap between them, then waits
 * 250 ms. With three open views, a pass takes about 550 ms.
 */
using Valrolor.IO;

namespace Valrolor.DriveManager.ViewModel
{
    public class MonitorThread : SuspendableThread
    {
        private ConnectionManager connectionManager = null;
        private MainWindowViewModel mainWindowViewModel = null;

        public MonitorThread(MainWindowViewModel mainWindowViewModel) : base()
        {
            this.connectionManager = ConnectionManager.getInstance();
            this.mainWindowViewModel = mainWindowViewModel;
            this.log = log4net.LogManager.GetLogger("Monitor Thread");
        }

        protected override void OnDoWork()
        {
            try
            {
                while (HasTerminateRequest() == false)
                {
                    if (SuspendIfNeeded())
                    {
                        break;
                    }

                    // The bootloader flags are static, so they are read again on every pass. No
                    // view is reloaded while either bootloader is active.
                    if ((this.connectionManager.IsConnected) && 
                        (!MainWindowViewModel.BootloaderRS232IsActive) &&
                        (!MainWindowViewModel.BootloaderEtherCATIsActive))
                    {
                        // The ActiveMonitors lock is held through all the reloads and their
                        // pauses, so any other code that locks the same list waits for the whole
                        // pass.
                        lock (this.mainWindowViewModel.ActiveMonitors)
                        {
                            foreach (AbstractViewModel av in this.mainWindowViewModel.ActiveMonitors)
                            {
                                av.ReloadViewSync();
                                System.Threading.Thread.Sleep(100);
                            }
                        }
                    }
                    System.Threading.Thread.Sleep(250);
                }
            }
            finally
            {
                log.Debug("Exiting ThreadEntry()...");
            }
        }
    }
}
