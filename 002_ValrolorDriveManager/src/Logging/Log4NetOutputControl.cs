/*
 * Log panel at the bottom of the main window. MainWindow hands it log4net's TraceAppender as
 * DataContext; that appender writes each event, laid out by its pattern, to System.Diagnostics.Trace.
 * While it has such a DataContext the panel listens on Trace and shows each written line in a list.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using log4net.Appender;

namespace Valrolor.Logging
{
    public class Log4NetOutputControl : UserControl
    {
        private readonly ObservableCollection<string> lines = new ObservableCollection<string>();
        private readonly ListBox list = new ListBox();
        private OutputListener listener;

        public Log4NetOutputControl()
        {
            Height = 120;
            list.ItemsSource = lines;
            Content = list;
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (listener != null)
            {
                Trace.Listeners.Remove(listener);
                listener = null;
            }
            if (e.NewValue is TraceAppender)
            {
                listener = new OutputListener(AddLine);
                Trace.Listeners.Add(listener);
            }
        }

        // Trace may be written from any thread; the list is changed on the control's own.
        private void AddLine(string line)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                lines.Add(line);
                list.ScrollIntoView(line);
            }));
        }

        /// <summary>
        /// Gathers what is written to Trace and hands on each completed line.
        /// </summary>
        private class OutputListener : TraceListener
        {
            private readonly Action<string> lineWritten;
            private readonly StringBuilder pending = new StringBuilder();

            public OutputListener(Action<string> lineWritten)
            {
                this.lineWritten = lineWritten;
            }

            // TraceAppender passes the logger name as category: the line already holds it.
            public override void Write(string message, string category)
            {
                Write(message);
            }

            public override void Write(string message)
            {
                lock (pending)
                {
                    pending.Append(message);
                    string text = pending.ToString();
                    int end;
                    while ((end = text.IndexOf('\n')) >= 0)
                    {
                        lineWritten(text.Substring(0, end).TrimEnd('\r'));
                        text = text.Substring(end + 1);
                    }
                    pending.Clear().Append(text);
                }
            }

            public override void WriteLine(string message)
            {
                Write(message + "\n");
            }
        }
    }
}
