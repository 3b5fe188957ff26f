using System;

namespace CyvaVan.Common.Shared.DevicesData
{
    /// <summary>    
    /// Event args which will be passed if a new device was added or removed.    
    /// </summary>    
    [Serializable]
    public class DeviceChangedEventArgs : EventArgs
    {
        /// <summary>        
        /// Gets or sets a value indicating whether the device was added or removed.        
        /// </summary>
        public DeviceChangeType ChangeType { get; set; }

        /// <summary>        
        /// Gets or sets the device.        
        /// </summary>
        public BaseDeviceEntity Device { get; set; }

        /// <summary>        
        /// Returns a <see cref="string"/> that represents the current <see cref="DeviceChangedEventArgs"/>.        
        /// </summary>        
        /// <returns>            
        /// The change type and the device.        
        /// </returns>
        public override string ToString()
        {
            // Device is formatted through its ToString, so it shows the device id.
            return string.Format("ChangeType : {0}, Device : {1}", ChangeType, Device);
        }
    }
}
