/*
 * Backs a modal dialog that chooses how each fan of a ProDevice is detected, and applies that
 * choice. On construction it creates one row per fan index, using the first six values of
 * ProDeviceFanIndexType. Each row is seeded with the detection type stored in app settings and
 * given a localized list of four detection options. Apply saves every row back to settings and
 * passes it to the device view model, then updates matching fan sensor view models. Only when at
 * least one sensor actually changed are the fan list refreshed and ConfigureFansHelper.Update
 * called.
 */
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.ProDevices;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using CyvaVan.Common.Shared.Settings;
using GalaSoft.MvvmLight.Command;
using CyvaVan.Core.Settings;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    /// <summary>
    /// One fan row: Name identifies the fan sensor, and Type is the selected detection mode, chosen
    /// from FanTypes.
    /// </summary>
    public class ConfigureFanItemViewModel : ViewModelBase
    {        
        #region Private fields

        private string name;
        private ProDeviceFanDetectionType type;

        #endregion

        #region Properties

        public string Name
        {
            get { return name; }
            set { Set(ref name, value); }
        }


        public ProDeviceFanDetectionType Type
        {
            get { return type; }
            set { Set(ref type, value); }
        }

        public ObservableCollection<ComboboxItemBase<ProDeviceFanDetectionType>> FanTypes { get; set; }

        #endregion

        public ConfigureFanItemViewModel(IAppCommonServices services, string name, ProDeviceFanDetectionType type)
        {
            Name = name;
            Type = type;
            FillFanTypes(services);
        }

        #region Logic

        protected void FillFanTypes(IAppCommonServices services)
        {
            // A fixed four-entry list in this order. Each label comes from the string provider
            // under the key ProDeviceFanDetectionType followed by a dot and the member name.
            FanTypes = new ObservableCollection<ComboboxItemBase<ProDeviceFanDetectionType>>
            {
                new ComboboxItemBase<ProDeviceFanDetectionType>(services.StringProvider.GetString("ProDeviceFanDetectionType.Auto"), ProDeviceFanDetectionType.Auto),
                new ComboboxItemBase<ProDeviceFanDetectionType>(services.StringProvider.GetString("ProDeviceFanDetectionType.Forced3Pin"), ProDeviceFanDetectionType.Forced3Pin),
                new ComboboxItemBase<ProDeviceFanDetectionType>(services.StringProvider.GetString("ProDeviceFanDetectionType.Forced4Pin"), ProDeviceFanDetectionType.Forced4Pin),
                new ComboboxItemBase<ProDeviceFanDetectionType>(services.StringProvider.GetString("ProDeviceFanDetectionType.Disconnected"), ProDeviceFanDetectionType.Disconnected)
            };
        }

        #endregion
    }

    public class ConfigureFanTypesViewModel : ViewModelBase, IParentDeviceViewModel
    {
        #region Private fields

        private readonly IAppCommonServices services;
        private readonly ProDeviceDeviceViewModel deviceViewModel;

        #endregion

        public ICommand Apply { get; private set; }

        public string Title { get; private set; }
        public string Description { get; private set; }
        public List<ConfigureFanItemViewModel> Fans { get; set; }

        public DeviceViewModelBase ParentDevice { get { return deviceViewModel; } }

        public ConfigureFanTypesViewModel(IAppCommonServices appCommonServices, ProDeviceDeviceViewModel device)
        {
            services = appCommonServices;
            deviceViewModel = device;
            Apply = new RelayCommand(OnApply);

            Title = services.StringProvider.GetString("ConfigureFanTypes.Title");
            // The localized description is used as a format string, with the device name
            // substituted as its first argument.
            Description = String.Format(services.StringProvider.GetString("ConfigureFanTypes.Description"), device.DeviceName);

            FillFans(device);
        }

        #region Logic

        protected void FillFans(ProDeviceDeviceViewModel device)
        {
            Fans = new List<ConfigureFanItemViewModel>();

            // Take(6) keeps the first six values in the order EnumsUtil returns them; if the enum
            // has fewer, there are fewer rows. The sensor name is built from the enum's numeric
            // value plus one, so a value of 0 asks for fan 1.
            foreach (ProDeviceFanIndexType fanIndex in EnumsUtil.GetAllValuesEnum<ProDeviceFanIndexType>().Take(6))
            {
                SensorInstance instance = new SensorInstance(deviceViewModel.InstanceKey, CyvaVan.Core.Utils.ConfigureFansHelper.GetFanSensorName((int)fanIndex + 1));
                var fanDetectionTypeSetting = services.AppSettings.GetProDeviceFanDetectionTypeSettings(instance);
                // OnApply later rebuilds a SensorInstance from this name. Its sensor lookup
                // depends on that rebuilt instance comparing equal to the sensor's InstanceKey.
                Fans.Add(new ConfigureFanItemViewModel(services, instance.OriginalName, fanDetectionTypeSetting.Type));
            }
        }

        void OnApply()
        {
            bool applied = false;

            // Every row is saved and sent to the device, changed or not. The applied flag records
            // only whether some sensor view model's DetectionType actually differed.
            foreach (ConfigureFanItemViewModel viewModel in Fans)
            {
                SensorInstance instance = new SensorInstance(deviceViewModel.InstanceKey, viewModel.Name);
                ProDeviceFanDetectionTypeSettings detectionType = new ProDeviceFanDetectionTypeSettings(instance, viewModel.Type);

                services.AppSettings.SaveProDeviceFanDetectionTypeSettings(detectionType);
                deviceViewModel.UpdateFanDetectionType(detectionType);

                // Takes the first fan sensor whose key matches. If none matches, the setting is
                // still saved, but this fan contributes nothing to applied.
                ProDeviceFanSensorViewModel sensorVM = deviceViewModel.FansNative.OfType<ProDeviceFanSensorViewModel>().Where(s => s.InstanceKey.Equals(instance)).FirstOrDefault();

                if (sensorVM != null && sensorVM.DetectionType != viewModel.Type)
                {
                    sensorVM.DetectionType = viewModel.Type;
                    applied = true;
                }
            }

            // Refreshing and notifying the helper happen once after the loop, and only if at least
            // one sensor changed.
            if (applied)
            {
                deviceViewModel.Fans.Refresh();
                Utils.ConfigureFansHelper.Update();
            }
        }

        #endregion
    }
}
