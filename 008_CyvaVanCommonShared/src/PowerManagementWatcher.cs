/*
 * Tracks whether the machine is suspended by listening for WMI Win32_PowerManagementEvent
 * notifications through one lazily created shared instance. The first read of Instance constructs
 * the object, creates the WMI watcher and starts it in a fire-and-forget retry loop. Arriving
 * events switch the status between Awake and Sleeping, and only a real change raises
 * PowerManagementStatusChanged. SleepDelay is a separate scoped helper that asks Windows to keep
 * the system awake until it is disposed. Dispose unhooks, stops and releases the watcher.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;

namespace CyvaVan.Common.Shared
{
    /// <summary>
    /// Singleton class that watches system suspend and resume events.
    /// </summary>
    public class PowerManagementWatcher : IDisposable
    {
        /// <summary>
        /// Hold this in a using block: the constructor sets a continuous system-required state and
        /// Dispose clears it again.
        /// </summary>
        public class SleepDelay : IDisposable
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            private static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);

            internal SleepDelay()
            {
                SetThreadExecutionState(ExecutionState.ES_SYSTEM_REQUIRED | ExecutionState.ES_CONTINUOUS);
            }

            public void Dispose()
            {
                // Passing ES_CONTINUOUS alone clears the system-required flag set in the
                // constructor.
                SetThreadExecutionState(ExecutionState.ES_CONTINUOUS);
            }
        }

        public enum PowerStatus
        {
            Sleeping,
            Awake
        }

        /// <summary>
        /// The values are the Windows execution-state flags; they are combined with bitwise OR.
        /// </summary>
        public enum ExecutionState:uint  
        {  
            ES_AWAYMODE_REQUIRED = 0x00000040,
            ES_CONTINUOUS = 0x80000000,  
            ES_DISPLAY_REQUIRED = 0x00000002,  
            ES_SYSTEM_REQUIRED = 0x00000001
        }  

        /// <summary>
        /// Start retries up to 50 times, 300 ms apart, so it tries for about 15 seconds before
        /// giving up without an error.
        /// </summary>
        private const int StartWaitInterval = 300;
        private const int StartAttempts = 50;
        private ManagementEventWatcher eventWatcher;
        private PowerStatus powerManagementStatus;
        private bool disposed;
        private ILog logger;

        public event EventHandler<PowerManagementStatusChangedEventArgs> PowerManagementStatusChanged;

        public ILog Logger
        {
            get
            {
                return logger ?? (logger = this.CreateLogger());
            }
        }

        /// <summary>
        /// Lazy uses thread-safe initialization by default, so concurrent first reads of Instance
        /// still produce one watcher. Start is async void and returns at its first await, so
        /// Instance can return before watching has begun.
        /// </summary>
        private static readonly Lazy<PowerManagementWatcher> instance =
            new Lazy<PowerManagementWatcher>(() =>
            {
                var result = new PowerManagementWatcher();
                result.Start();
                return result;
            });

        private PowerManagementWatcher()
        {
            // The field starts as Sleeping, the enum's first value, so this assignment counts as a
            // change and raises the event, though nothing can have subscribed yet.
            PowerManagementStatus = PowerStatus.Awake;
            // Null here means WMI could not be set up; Start tries once more to create it.
            eventWatcher = CreateEventWatcher();
        }

        private ManagementEventWatcher CreateEventWatcher()
        {
            ManagementEventWatcher result = null;
            try
            {
                result = new ManagementEventWatcher();
                result.Query = new WqlEventQuery("Win32_PowerManagementEvent");
                result.EventArrived += WatcherEventArrived;
            }
            catch(Exception)
            {
                // A half-built watcher must not reach its finalizer: where WMI is missing (Mono)
                // the finalizer throws and ends the process.
                if(result != null)
                {
                    GC.SuppressFinalize(result);
                }
                result = null;
            }

            return result;
        }

        /// <summary>
        /// The finalizer only marks the object disposed, because the watcher may already have been
        /// finalized by then.
        /// </summary>
        ~PowerManagementWatcher()
        {
            Dispose(false);
        }

        private async void Start()
        {
            int startAttempts = 0;
            while(startAttempts < StartAttempts)
            {
                try
                {
                    // When creation returns null again, the loop still reaches break, so retries
                    // happen only when a step throws.
                    if(eventWatcher == null)
                    {
                        eventWatcher = CreateEventWatcher();
                    }

                    if(eventWatcher != null)
                    {
                        eventWatcher.Start();
                    }

                    break;
                }
                catch(Exception)
                {
                    ++startAttempts;
                    // Awaiting instead of blocking frees the thread between attempts.
                    await Task.Delay(StartWaitInterval);
                }
            }
        }

        public static PowerManagementWatcher Instance
        {
            get
            {
                return instance.Value;
            }
        }

        public PowerStatus PowerManagementStatus
        {
            get
            {
                return powerManagementStatus;
            }
            private set
            {
                // Repeated events with the same status, such as two suspend notifications, raise
                // no second event.
                if(powerManagementStatus != value)
                {
                    powerManagementStatus = value;
                    OnPowerManagementStatusChanged();
                }
            }
        }

        public bool IsAwake
        {
            get
            {
                return PowerManagementStatus == PowerStatus.Awake;
            }
        }

        /// <summary>
        /// The caller owns the returned object, and the keep-awake request lasts until it is
        /// disposed.
        /// </summary>
        public SleepDelay StartSleepDelay()
        {
            return new SleepDelay();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if(disposed)
            {
                return;
            }

            // Only an explicit Dispose touches the watcher; the finalizer path just sets the flag.
            if(disposing)
            {
                try
                {
                    if(eventWatcher != null)
                    {
                        eventWatcher.EventArrived -= WatcherEventArrived;
                        eventWatcher.Stop();
                        eventWatcher.Dispose();
                        eventWatcher = null;
                    }
                }
                catch(Exception ex)
                {
                    // Failures while stopping are logged and not rethrown, and the object is still
                    // marked disposed.
                    Logger.Error(ex);
                }
            }
            disposed = true;
        }

        protected void OnPowerManagementStatusChanged()
        {
            if(PowerManagementStatusChanged != null)
            {
                // Handlers receive the status as it is when the event is raised.
                PowerManagementStatusChanged(this, new PowerManagementStatusChangedEventArgs(PowerManagementStatus));
            }
        }

        private void WatcherEventArrived(object sender, EventArrivedEventArgs e)
        {
            // Any EventType other than 4 or 7 leaves the status unchanged.
            int eventType = Convert.ToInt32(e.NewEvent.Properties["EventType"].Value);

            switch(eventType)
            {
                case 4: //Suspend (going to sleep)
                    PowerManagementStatus = PowerStatus.Sleeping;
                    break;
                case 7: //Resume from suspend
                    PowerManagementStatus = PowerStatus.Awake;
                    break;
            }
        }
        public class PowerManagementStatusChangedEventArgs : EventArgs
        {
            public PowerManagementStatusChangedEventArgs(PowerStatus powerStatus)
            {
                PowerManagementStatus = powerStatus;
            }

            public PowerStatus PowerManagementStatus { get; private set; }
        }
    }
}
