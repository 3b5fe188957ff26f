using System;

namespace CyvaVan.Module.Dram
{
    /// <summary>
    /// These are flags, so Busy and LastOperationFailed can both be set; OK means that no bit is
    /// set.
    /// </summary>
    [Flags]
    public enum DramRgbProStatus : byte
    {
        /// <summary>
        /// Run state is: all is ok
        /// </summary>
        OK = 0x00,
        Busy = 0x01,
        LastOperationFailed = 0x02
    }
}
