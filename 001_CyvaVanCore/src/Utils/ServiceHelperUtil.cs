/*
 * Starts, stops and restarts the Windows service named by ServiceDefinitions.ServiceName through
 * ServiceController. Each action happens only from certain current statuses, and starts are
 * skipped while PowerManagementWatcher reports the machine is not awake. The Try variants turn any
 * exception into false, and RestartService retries each phase up to five times on one controller.
 */
namespace CyvaVan.Core.Utils
{
    using System;
    using System.ServiceProcess;
    using CyvaVan.Common.Shared;
    using CyvaVan.Common.Shared.Communication;

    public static class ServiceHelperUtil
    {
        public static void StartService()
        {
            StartService(GetService());
        }

        /// <summary>
        /// Returns true even when no start was attempted because the machine is not awake; only an
        /// exception gives false.
        /// </summary>
        public static bool TryStartService()
        {
            try
            {
                if (PowerManagementWatcher.Instance.IsAwake)
                {
                    StartService();
                }

                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }

        public static void StopService()
        {
            StopService(GetService());
        }

        public static bool TryStopService()
        {
            try
            {
                StopService();

                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }

        public static void RestartService(long timeout = 3000)
        {
            var service = GetService();

            // Stopping
            int tryCount = 5;
            // tryCount-- is a post-decrement. A stop that succeeds on the first try leaves
            // tryCount at 4, so the start phase runs; five failures leave it at -1, so nothing is
            // started.
            while (tryCount-- > 0)
            {
                try
                {
                    StopService(service);
                }
                catch
                {
                    continue;
                }
                break;
            }
            
            // Starting
            if (tryCount > 0)
            {
                tryCount = 5;
                // Waits up to timeout milliseconds, 3000 by default, for the stop to finish before
                // starting.
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(timeout));
                while (tryCount-- > 0)
                {
                    try
                    {
                        // When the machine is not awake, no start is made and the loop ends after
                        // one pass without retrying.
                        if (PowerManagementWatcher.Instance.IsAwake)
                        {
                            StartService(service);
                        }
                    }
                    catch
                    {
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Each call makes a new controller; RestartService keeps one instance for both phases.
        /// </summary>
        private static ServiceController GetService()
        {
            return new ServiceController(ServiceDefinitions.ServiceName);
        }

        private static void StopService(ServiceController serviceController)
        {
            // Only StartPending or Running leads to Stop; StopPending and every other status, such
            // as Stopped or Paused, is left alone.
            switch (serviceController.Status)
            {
                case ServiceControllerStatus.StartPending:
                case ServiceControllerStatus.Running:
                    serviceController.Stop();
                    break;

                case ServiceControllerStatus.StopPending:

                    break;
            }
        }

        private static void StartService(ServiceController serviceController)
        {
            // Start is issued from stopped, stopping or paused states. StartPending, Running and
            // ContinuePending need no call, and any other status does nothing.
            switch (serviceController.Status)
            {
                case ServiceControllerStatus.Stopped:
                case ServiceControllerStatus.StopPending:
                case ServiceControllerStatus.PausePending:
                case ServiceControllerStatus.Paused:
                    serviceController.Start();
                    break;

                case ServiceControllerStatus.StartPending:
                case ServiceControllerStatus.Running:
                case ServiceControllerStatus.ContinuePending:
                    break;
            }
        }
    }
}
