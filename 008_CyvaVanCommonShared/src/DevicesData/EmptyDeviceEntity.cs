namespace CyvaVan.Common.Shared.DevicesData
{
    using System;

    /// <summary>
    /// Dummy value for device entities.
    /// </summary>
    [Serializable]
    public class EmptyDeviceEntity : BaseDeviceEntity
    {
    }
}
