using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace CyvaVan.Module.HidDevices.Mocks
{
    /// <summary>
    /// Registers of a simulated device: settings written are kept per register and index, and
    /// readings are computed from them and from the time since the device was made.
    /// </summary>
    public abstract class FakeHidRegisters : IHidRegisters
    {
        private readonly Dictionary<Tuple<Type, int, int>, byte[]> settings = new Dictionary<Tuple<Type, int, int>, byte[]>();

        private readonly Dictionary<Tuple<Type, int, int>, long> writeOrder = new Dictionary<Tuple<Type, int, int>, long>();

        private readonly Stopwatch clock = Stopwatch.StartNew();

        private long writes;

        public virtual byte Identify()
        {
            return 0;
        }

        public byte[] Read(Enum register, int index)
        {
            lock (settings)
            {
                return ReadValue(register, index);
            }
        }

        public void Write(Enum register, int index, byte[] data)
        {
            lock (settings)
            {
                CheckWrite(register, index, data);
                settings[Key(register, index)] = data;
                writeOrder[Key(register, index)] = ++writes;
            }
        }

        protected abstract byte[] ReadValue(Enum register, int index);

        /// <summary>
        /// Refuses, by throwing, a write the device does not take.
        /// </summary>
        protected abstract void CheckWrite(Enum register, int index, byte[] data);

        protected byte[] Setting(Enum register, int index)
        {
            byte[] data;
            return settings.TryGetValue(Key(register, index), out data) ? data : null;
        }

        /// <summary>
        /// The one of several settings of a port that was written last, or null if none was.
        /// </summary>
        protected Enum LatestOf(int index, params Enum[] registers)
        {
            Enum latest = null;
            long latestOrder = 0;
            foreach (var register in registers)
            {
                long order;
                if (writeOrder.TryGetValue(Key(register, index), out order) && order > latestOrder)
                {
                    latest = register;
                    latestOrder = order;
                }
            }

            return latest;
        }

        /// <summary>
        /// A value between -1 and 1 that goes round once per period.
        /// </summary>
        protected double Wave(double periodSeconds)
        {
            return Math.Sin(2 * Math.PI * clock.Elapsed.TotalSeconds / periodSeconds);
        }

        protected static byte[] Number(double value)
        {
            return BitConverter.GetBytes((float)value);
        }

        protected static byte[] Text(string value)
        {
            return Encoding.ASCII.GetBytes(value);
        }

        private static Tuple<Type, int, int> Key(Enum register, int index)
        {
            return Tuple.Create(register.GetType(), Convert.ToInt32(register), index);
        }
    }
}
