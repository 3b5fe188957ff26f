/*
 * Common base for device view models. It holds the device instance, a title key and a device
 * number, and builds a display title from them through the string provider. Every property change
 * is sent both as a normal notification and through the OnPropertyChanged observable. It also
 * orders devices, filters incoming messages by instance, and unregisters the device's pool sensors
 * on cleanup.
 */
using System;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.DeviceDefinitions;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.Sensors;
using GalaSoft.MvvmLight;

namespace CyvaVan.Core.ViewModels
{
    public abstract class DeviceViewModelBase : ViewModelBase, IUniqueObject, IComparable<DeviceViewModelBase>
    {
        private string titleKey;
        private string deviceName;
        private string deviceNameForSensorPrefix;

        private int deviceNumber;
        /// <summary>
        /// Each change notification raised through RaisePropertyChanged is pushed here as its
        /// property name.
        /// </summary>
        private Subject<string> onPropertyChanged = new Subject<string>();

        protected DeviceViewModelBase(DeviceInstance instance, IAppCommonServices services)
        {
            this.InstanceKey = instance;
            this.StringProvider = services.StringProvider;
            // Title stores a string key, not display text; the getter resolves it through the
            // string provider every time it is read.
            this.Title = DeviceNameRegistry.GetTitle(instance.DeviceTypeInfo);
            this.DeviceName = DeviceNameRegistry.GetDeviceName(instance.DeviceTypeInfo);
        }

        /// <summary>
        /// Bindings can target Self to get the view model itself; raising "Self" makes them
        /// re-evaluate.
        /// </summary>
        public object Self { get { return this; } }

        public IObservable<string> OnPropertyChanged { get { return onPropertyChanged; } }

        public virtual string Title
        {
            get
            {
                // The text is looked up on every read, and a number is added only when
                // GetNumberedTitle allows it.
                return this.GetNumberedTitle(this.StringProvider.GetString(this.titleKey), this.deviceNumber);
            }

            set
            {
                this.Set(ref this.titleKey, value);
            }
        }

        public string DeviceNameForSensorPrefix
        {
            get { return this.deviceNameForSensorPrefix; }
            set { this.Set(ref this.deviceNameForSensorPrefix, value); }
        }

        public int DeviceNumber
        {
            get
            {
                return this.deviceNumber;
            }

            set
            {
                this.Set(ref this.deviceNumber, value);
                // Title depends on the number, so its notification is raised by hand.
                this.RaisePropertyChanged("Title");
            }
        }

        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }

            set
            {
                this.Set(ref this.deviceName, value);
            }
        }

        public string DeviceNameNumbered
        {
            get
            {
                return this.GetNumberedTitle(this.deviceName, this.deviceNumber);
            }
        }

        public DeviceInstance InstanceKey { get; set; }

        protected IStringProvider StringProvider { get; set; }

        /// <summary>
        /// False here, so titles are not numbered unless a subclass overrides this.
        /// </summary>
        protected virtual bool UseNumberInTitle
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsThisDeviceData(DeviceCommunicationData data)
        {
            // A message belongs to this device when its DeviceInfo equals InstanceKey.
            return data.DeviceInfo.Equals(this.InstanceKey);
        }

        public virtual void ProcessData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// A null other gives -1, so this instance sorts before null.
        /// </summary>
        public int CompareTo(DeviceViewModelBase other)
        {
            if (other == null)
            {
                return -1;
            }

            // The order comes from the tile order index and then the serial number, both packed
            // into UniqueIdentifier.
            return this.GetUniqueIdentifier().CompareTo(other.GetUniqueIdentifier());
        }

        public virtual void CleanUp()
        {
            // Removes every pool sensor registered under this instance's key.
            SensorViewModelPool.Instance.UnregisterSensors(this.InstanceKey);
        }

        public UniqueIdentifier GetUniqueIdentifier()
        {
            return new UniqueIdentifier(TilesOrderDefinitions.GetDeviceOrderIndex(this), this.InstanceKey.SerialNumber);
        }

        public override void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.RaisePropertyChanged(propertyName);
            // Runs after the normal notification, so OnPropertyChanged subscribers see the change
            // after bound views.
            onPropertyChanged.OnNext(propertyName);
        }

        private string GetNumberedTitle(string title, int number)
        {
            if (this.UseNumberInTitle && this.DeviceNumber > 0)
            {
                // For example, with numbering on, "Cooler" and number 2 give "Cooler #2"; number 0
                // gives plain "Cooler".
                return title + " #" + this.DeviceNumber;
            }

            return title;
        }
    }
}
