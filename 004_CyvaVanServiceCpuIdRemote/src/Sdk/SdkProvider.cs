using System;
using System.Threading.Tasks;
 
namespace CyvaVan.Service.CpuIdRemote.Sdk
{
    /// <summary>
    /// This class can be used for quick initialization in your code.
    /// </summary>
    public static class SdkProvider
    {
        /// <summary>
        /// Sdk instance.
        /// </summary>
        static ISdk sdk = null;
 
        /// <summary>
        /// Counts down once per start attempt; after ten attempts no further native initialization
        /// is tried.
        /// </summary>
        static int attempts = 10;
 
        /// <summary>
        /// Set before the background attempt starts, so later calls to Sdk or Init do not queue a
        /// second attempt while one is running.
        /// </summary>
        static bool isInited = false;
 
        /// <summary>
        /// While true, Sdk returns null and Release does nothing; only Recreate clears it.
        /// </summary>
        static bool isDisposing = false;
 
        static bool disableHddMonitoring = false;
 
        /// <summary>
        /// Disabling HDD monitoring
        /// </summary>
        public static bool DisableHddMonitoring
        {
            get
            {
                return disableHddMonitoring;
            }
            // Only Init may change this, so the value always matches the flag passed to the native
            // library when the current instance was created.
            private set
            {
                disableHddMonitoring = value;
                Console.WriteLine("HDD monitoring " + (value ? "disabled" : "enabled"));
            }
        }
 
        /// <summary>
        /// Returns Sdk singleton instance.
        /// </summary>
        public static ISdk Sdk
        {
            get
            {
                // Every read starts initialization if it has not run yet. Because creation runs on
                // a background task, the first reads can return null until the native library has
                // finished loading, and callers must handle that.
                if (!isDisposing)
                {
                    Init(DisableHddMonitoring);
                    return sdk;
                }
                return null;
            }
 
        }
 
        /// <summary>
        /// Initialize sdk environment.
        /// </summary>
        public static void Init(bool disable)
        {
            // Only the first call takes effect; later calls, even with a different flag, are
            // ignored until Recreate resets isInited.
            if (!isInited)
            {
                //Setting static properties
                DisableHddMonitoring = disable;
                isInited = true;
 
                //Trying to get SDK instance
 
                Task.Run(() =>
                {
                    // Creation runs off the calling thread so a slow native start does not block
                    // the caller. The null check and decrement keep a second task from replacing
                    // an instance that already exists.
                    if (sdk == null)
                    {
                        if (attempts-- > 0)
                        {
                            InitializeInstance(DisableHddMonitoring);
                        }
                    }
                });
            }
        }
 
 
        /// <summary>
        /// Releases the resources.
        /// </summary>
        public static void Release()
        {
            // Safe to call repeatedly. After the first call the instance stays released and Sdk
            // yields null until Recreate runs.
            if (!isDisposing)
            {
                isDisposing = true;
 
                if (sdk != null)
                {
                    // Close comes before DestroyInstance so managed cleanup runs before the native
                    // library is released.
                    sdk.Close();
                    //
                    // Releases the sdk
                    //
                    sdk.DestroyInstance();
                    // Clearing the field lets a later Init build a new instance instead of reusing
                    // one whose native side has been freed.
                    sdk = null;
 
                }
            }
        }
 
        /// <summary>
        /// Rebuilds the instance with a new drive-monitoring flag. The flags must be reset after
        /// Release, otherwise Init would see the old state and do nothing.
        /// </summary>
        public static void Recreate(bool disable)
        {
            Release();
            isInited = isDisposing = false;
            Init(disable);
        }
 
        /// <summary>
        /// Stores null when native initialization fails, so Sdk keeps returning null in that case.
        /// </summary>
        static void InitializeInstance(bool disableMonitoring)
        {
            //
            // Invokes NativeSdk class initialization
            //
            sdk = NativeWrapper.NativeSdk.InitializeInstance(disableMonitoring);
        }
    }
}
