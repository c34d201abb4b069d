/*
 * Polls the drive's analog input buffer on a background thread and turns each buffer into a scope
 * trace. A2DScopeViewModel.Start stores the redraw callback and starts A2DScopeThread. Every 200
 * ms that thread posts work to the dispatcher it captured when it was created. The posted work
 * refreshes Samples from the drive, optionally reads the channel offset, builds an OTrace with the
 * offset subtracted, updates the running SampleAvg and passes the trace to Redraw. Because all
 * view-model access happens inside the posted delegate, it runs on the dispatcher's thread and not
 * on the polling thread.
 */
using log4net;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel.Utilities;
using System;
using System.Windows.Threading;

namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    class A2DScopeThread : SuspendableThread
    {
        private A2DScopeViewModel a2dScopeViewModel;
        private Dispatcher _dispatcher;

        public A2DScopeThread(A2DScopeViewModel a2dScopeViewModel)
        {
            this.a2dScopeViewModel = a2dScopeViewModel;
            // Captures the dispatcher of the thread that constructs this object. Start creates it,
            // so Start must be called on the UI thread for the posted updates to run there.
            _dispatcher = Dispatcher.CurrentDispatcher;
            this.log = LogManager.GetLogger("A2D Scope Thread");
        }

        protected override void OnDoWork()
        {
            try
            {
                while (!HasTerminateRequest())
                {
                    // A true result from SuspendIfNeeded ends OnDoWork instead of continuing the
                    // loop.
                    if (SuspendIfNeeded())
                    {
                        return;
                    }

                    // BeginInvoke queues the update and returns at once, so the sleep below sets
                    // the pace of the loop, not the length of the update.
                    _dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            a2dScopeViewModel.UpdateSync("Samples");

                            // Samples stays null until the drive buffer has been read, and in that
                            // case nothing is drawn this round.
                            if (a2dScopeViewModel.Samples != null)
                            {
                                OTrace trace = new OTrace();
                                trace.Name = a2dScopeViewModel.A2DChannel.ToString();

                                if (a2dScopeViewModel.AdjustByOffset)
                                {
                                    // The offset is read fresh on every update from the indexed
                                    // drive entry for the selected channel, using the channel's
                                    // numeric enum value as the index.
                                    a2dScopeViewModel.ChannelOffset = (ushort)a2dScopeViewModel.AxisDataService.ReadUpdated("a2dchn_offset[" + ((UInt16)(int)a2dScopeViewModel.A2DChannel).ToString() + "]");
                                }
                                else
                                {
                                    a2dScopeViewModel.ChannelOffset = 0;
                                }

                                for (int i = 0; i < a2dScopeViewModel.Samples.Length; ++i)
                                {
                                    // Int16 minus ushort is computed as int, so a sample below the
                                    // offset gives a negative value instead of wrapping: sample
                                    // 100 with offset 120 gives -20.
                                    trace.Values.Add(a2dScopeViewModel.Samples[i] - a2dScopeViewModel.ChannelOffset);
                                    trace.Time.Add(i);
                                }
                                // --Sample average for ADC range calibration
                                float _samplesum = 0;
                                // The sum is divided by a fixed 32 below, so it equals the buffer
                                // mean when Samples holds 32 values.
                                foreach (Int16 s in a2dScopeViewModel.Samples)
                                {
                                    _samplesum += s;
                                }
                                _samplesum = _samplesum / 32f;

                                // Exponential smoothing with weight 0.2: an old average of 100 and
                                // a new block average of 200 give 100 + (200 − 100) × 0.2 = 120,
                                // so the average moves a fifth of the way on each update.
                                a2dScopeViewModel.SampleAvg = a2dScopeViewModel.SampleAvg + ((_samplesum - a2dScopeViewModel.SampleAvg) * 0.2f);
                                a2dScopeViewModel.Redraw(trace);
                            }
                        }
                        catch (Exception)
                        {
                            // Suppress any access exceptions here.
                        }
                    }));

                    // The 200 ms sleep sets both the redraw rate and how often the terminate
                    // request is checked.
                    System.Threading.Thread.Sleep(200);
                }
            }
            finally
            {
                log.Debug("Exiting ThreadEntry()...");
            }
        }
    }

    class A2DScopeViewModel : AbstractViewModel
    {
        bool adjustByOffset;
        float sampleAvg;
        Int16[] samples = null;
        ushort channelOffset = 0;
        A2DChannelEnum channel;
        RefreshOscilloscope redraw;

        private A2DScopeThread a2dScopeThread;

        public bool AdjustByOffset
        {
            get
            {
                return adjustByOffset;
            }

            set
            {
                adjustByOffset = value;
                OnPropertyChanged("AdjustByOffset");
            }
        }

        public float SampleAvg
        {
            get
            {
                return sampleAvg;
            }

            set
            {
                sampleAvg = value;
                OnPropertyChanged("SampleAvg");
            }
        }

        /// <summary>
        /// Samples raises no change notification; the thread reads it directly after UpdateSync.
        /// </summary>
        public Int16[] Samples
        {
            get
            {
                return samples;
            }

            set
            {
                samples = value;
            }
        }

        public ushort ChannelOffset
        {
            get
            {
                return channelOffset;
            }

            set
            {
                channelOffset = value;
                OnPropertyChanged("ChannelOffset");
            }
        }

        public A2DChannelEnum A2DChannel
        {
            get
            {
                return channel;
            }

            set
            {
                channel = value;
                // Setting A2DChannel also sends the new channel to the drive, so later buffer
                // reads come from that channel.
                UpdateObjectDictionary("A2DChannel", channel);
                OnPropertyChanged("A2DChannel");
            }
        }

        public RefreshOscilloscope Redraw
        {
            get
            {
                return redraw;
            }
        }

        public A2DScopeViewModel(DriveAxis axis) :
                base(axis)
        {
            ViewModelName = "A2DScopeViewModel";

            // Links A2DChannel and Samples to the drive entries a2d_channel_select and a2d_buffer,
            // the names UpdateSync and UpdateObjectDictionary use for them.
            AddProperty("A2DChannel", "a2d_channel_select");
            AddProperty("Samples", "a2d_buffer");
        }

        public void Start(RefreshOscilloscope method)
        {
            // Redraw must be set before the thread starts, since the first posted update may call
            // it.
            this.redraw = method;

            a2dScopeThread = new A2DScopeThread(this);
            a2dScopeThread.Start();
        }

        public void Stop()
        {
            // Stop before Start does nothing, because the thread is terminated only once it has
            // been started.
            if (a2dScopeThread != null && a2dScopeThread.ThreadState != System.Threading.ThreadState.Unstarted)
            {
                a2dScopeThread.TerminateAndWait();
            }
        }

        public override void RefreshContent()
        {
            try
            {
                // Exceptions from the base refresh are caught here and not rethrown.
                base.RefreshContent();
            }
            catch (Exception)
            {
                writeEnabled = true;
            }
        }
    }
}
