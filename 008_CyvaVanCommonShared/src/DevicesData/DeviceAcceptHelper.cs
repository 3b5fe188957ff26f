/*
 * Runs visitor or action work and gathers failures into a list of exceptions instead of letting
 * them escape. An empty list means success.
 */
using CyvaVan.Common.Shared.Communication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyvaVan.Common.Shared.DevicesData
{
    public static class DeviceAcceptHelper
    {
        #region Methods

        /// <summary>
        /// Visits each device in turn, awaiting one before starting the next.
        /// </summary>
        public static async Task<List<Exception>> Accept<T>(Func<IEnumerable<T>> listFunc, Func<T, ISensorVisitor, Task> deviceFunc, ISensorVisitor visitor)
        {
            List<Exception> result = new List<Exception>();
            try
            {
                // If listFunc or the enumeration throws, the outer handler records a
                // ComponentException and any devices not yet reached are skipped.
                foreach (var device in listFunc())
                {
                    try
                    {
                        await deviceFunc(device, visitor);
                    }
                    catch (Exception ex)
                    {
                        // A failing device is wrapped with its description, and the loop moves on
                        // to the next device.
                        result.Add(DeviceException.Create(device, ex));
                    }
                    finally
                    {
                        (device as IDisposable)?.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                result.Add(new ComponentException(ex));
            }

            return result;
        }

        /// <summary>
        /// Only AggregateException is caught, flattened into its inner exceptions; any other
        /// exception type propagates to the caller.
        /// </summary>
        public static async Task<List<Exception>> Accept<T>(T component, ISensorVisitor visitor)
                where T : IDeviceComponent
        {
            List<Exception> list = new List<Exception>();

            try
            {
                await component.Accept(visitor);
            }
            catch (AggregateException agg)
            {
                list.AddRange(agg.InnerExceptions);
            }

            return list;
        }

        public static List<Exception> Accept(Action action)
        {
            List<Exception> list = new List<Exception>();

            try
            {
                // Runs synchronously on the calling thread.
                action();
            }
            catch (AggregateException agg)
            {
                list.AddRange(agg.InnerExceptions);
            }

            return list;
        }

        public static List<Exception> Accept(Task task)
        {
            List<Exception> list = new List<Exception>();

            try
            {
                // Blocks until the task ends; Wait reports faults and cancellation as an
                // AggregateException, whose inner exceptions are collected.
                task.Wait();
            }
            catch (AggregateException agg)
            {
                list.AddRange(agg.InnerExceptions);
            }

            return list;
        }

        #endregion
    }
}
