/*
 * Holds a numeric path code that identifies the controller a packet targets.
 */
using System;

namespace CyvaVan.Common.Shared.DevicesData
{
    [Serializable]
    public struct DevicePathToken
    {

        public DevicePathToken(long data) : this()
        {
            PathCode = data;
        }

        public long PathCode { get; set; }

    }
}
