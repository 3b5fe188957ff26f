/*
 * Hands out packet sequence ids that step by 8 through 8..248 and skip 0 on wrap, so the low three
 * bits stay zero. The mock subclass always returns 0.
 */
namespace CyvaVan.Module.PlatinumDevices.Common
{
    internal class PlatinumDeviceSequenceCounter
    {
        private volatile byte sequenceId = 8;

        public virtual byte NextId
        {
            get
            {
                do
                {
                    sequenceId = (byte)((sequenceId & byte.MaxValue) + 8);
                }
                while (sequenceId == 0);
                return sequenceId;
            }
        }
    }
    internal class PlatinumDeviceSequenceCounterMock : PlatinumDeviceSequenceCounter
    {
        public override byte NextId => 0;
    }
}
