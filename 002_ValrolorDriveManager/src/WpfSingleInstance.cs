/*
 * A named system event links the copies: the first call to Make creates it and starts a background
 * thread that waits on it, while a later process finds it already created, sets it and shuts down.
 */
using System;
using System.Threading;
using System.Windows;

namespace Valrolor.DriveManager
{
    /// <summary>
    /// Keeps one running copy of the program: a second start signals the first, which brings its
    /// main window to the front, and shuts itself down.
    /// </summary>
    public static class WpfSingleInstance
    {
        private static SingleInstanceModes mode = SingleInstanceModes.NotInited;
        private static EventWaitHandle startEvent;

        public static void Make()
        {
            Make(SingleInstanceModes.ForEveryUser);
        }

        public static void Make(SingleInstanceModes singleInstanceMode)
        {
            // Only the first call in a process acts; later calls return at once.
            if (mode != SingleInstanceModes.NotInited)
                return;
            mode = singleInstanceMode;
            bool created;
            // The name joins the Global prefix to the application's assembly name, so every
            // process of that assembly, in any session, opens the same event; created is false
            // when it already exists.
            startEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "Global\\" + Application.ResourceAssembly.GetName().Name + ".SingleInstance", out created);
            if (!created)
            {
                startEvent.Set();
                Application.Current.Shutdown();
                return;
            }
            Thread listener = new Thread(() =>
            {
                // AutoReset: each Set releases one wait and resets the event, so the loop runs
                // once per later start.
                while (startEvent.WaitOne())
                {
                    // The window is touched through the dispatcher because this loop runs off the
                    // UI thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Window main = Application.Current.MainWindow;
                        if (main == null)
                            return;
                        if (main.WindowState == WindowState.Minimized)
                            main.WindowState = WindowState.Normal;
                        main.Activate();
                    }));
                }
            });
            listener.IsBackground = true;
            listener.Start();
        }
    }
}
