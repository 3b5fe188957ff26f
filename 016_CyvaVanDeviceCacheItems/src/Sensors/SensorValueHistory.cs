/*
 * Keeps the 50 most recent values of a sensor, newest first, behind a lock so that pushes and
 * reads from different threads do not interleave.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyvaVan.DeviceCache.Items.Sensors
{
    public class SensorValueHistory<T>
    {
        #region Private Fields

        private const int maxValue = 50;
        private LinkedList<SensorValueTime<T>> list = new LinkedList<SensorValueTime<T>>();
        private object locker = new object();

        #endregion Private Fields

        #region Public Methods

        public void Push(T value)
        {
            SensorValueTime<T> st = new SensorValueTime<T>(value);
            lock (locker)
            {
                list.AddFirst(st);
                // Adding the 51st entry drops the oldest one at the tail, so the count never
                // exceeds maxValue.
                if (list.Count > maxValue)
                {
                    list.RemoveLast();
                }
            }
        }

        public SensorValueTime<T> GetCurrentValue()
        {
            lock (locker)
            {
                return list.FirstOrDefault();
            }
        }
        public IEnumerable<SensorValueTime<T>> GetHistory()
        {
            lock (locker)
            {
                // Copies the list under the lock, so callers can enumerate the snapshot while
                // later pushes change the live list.
                return list.ToList();
            }
        }

        #endregion Public Methods
    }
}
