/*
 * Lets the user choose which profiles and which compatible sensors receive a sensor's
 * configuration, then saves that choice and performs the copy. The constructor builds two checkbox
 * lists. The profile list holds custom profiles plus the current one when the sensor is in
 * CustomProfiles mode. The sensor list holds sensors from the shared pool that the original
 * accepts as targets. Boxes start checked from the configuration set this sensor owns. Apply
 * builds a new set from the checked items, saves both lists' state and the set, then calls
 * CopyToSensors, printing each step's elapsed time to the console.
 */
namespace CyvaVan.Core.ViewModels.ModalDialog
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceProcess;
    using System.Windows.Input;
    using Common.Shared.Settings;
    using Common.Shared.Settings.CachedSettings;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.Utils;
    using CyvaVan.Core.ViewModels.Sensors;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Messaging;

    public class CopyConfigurationViewModel : ViewModelBase, IParentDeviceViewModel
    {
        private readonly IAppCommonServices services;

        private readonly ISensorViewModel originalSensor;

        private readonly string originalProfile;

        /// <summary>
        /// Checked state of each profile right after construction, in list order.
        /// </summary>
        private bool[] profileMask;

        public CopyConfigurationViewModel(IAppCommonServices appCommonServices, ISensorViewModel originalSensor)
        {
            this.services = appCommonServices;
            this.originalSensor = originalSensor;
            var allprofiles = this.services.AppSettings.GetProfiles().Select(p => new ProfileViewModel(this.services, p));
            if (originalSensor.CopyConfigurationMode == CopyConfigurationMode.CustomProfiles)
            {
                // The current profile is kept whatever its type, because the title and the profile
                // list are built around it.
                allprofiles = allprofiles.Where(p => p.Type == ProfileType.Custom || p.IsCurrent);
            }

            // Materialized once so the ProfileViewModel objects picked as current, added to the
            // list and read on Apply are the same instances; without this, each enumeration of the
            // Select would create new ones.
            allprofiles = allprofiles.ToList();
            var currentProfile = allprofiles.FirstOrDefault(p => p.IsCurrent);

            this.Title = $"{this.services.StringProvider.GetString("CopyConfiguration.Title")} {SensorHelper.GetTitle(originalSensor)} ({currentProfile.Title})";
            // The set owned by this sensor decides which profiles and sensors start checked.
            var configurationSet = this.services.AppSettings.GetOwnedConfigurationSet(originalSensor.InstanceKey);
            this.Profiles = new CheckboxListViewModel<ProfileViewModel>(currentProfile);
            foreach (var profile in allprofiles)
            {
                this.Profiles.Add(profile, configurationSet.HasProfile(profile.Id));
            }

            this.profileMask = this.ProfileView.Select(p => p.Checked).ToArray();
            this.originalProfile = currentProfile.Id;

            this.Sensors = new CheckboxListViewModel<ISensorViewModel>(originalSensor);
            foreach (var sensor in SensorViewModelPool.Instance.Sensors.Data)
            {
                // Only sensors the original accepts as copy targets are listed; each starts
                // checked if the stored set already names it.
                if (originalSensor.CanCopyToSensor(sensor))
                {
                    this.Sensors.Add(sensor, configurationSet.HasSensor(sensor.InstanceKey));
                }
            }

            this.Apply = new GalaSoft.MvvmLight.Command.RelayCommand(this.OnApply);
        }

        public string Title { get; private set; }

        public ICommand Apply { get; private set; }

        public ISensorViewModel OriginalSensor
        {
            get
            {
                return this.originalSensor;
            }
        }

        public CheckboxListViewModel<ISensorViewModel> Sensors { get; private set; }

        public ObservableCollection<CheckboxItemViewModel<ISensorViewModel>> SensorView
        {
            get { return this.Sensors.Data; }
        }

        public CheckboxListViewModel<ProfileViewModel> Profiles { get; private set; }

        public ObservableCollection<CheckboxItemViewModel<ProfileViewModel>> ProfileView
        {
            get
            {
                return this.Profiles.Data;
            }
        }

        public DeviceViewModelBase ParentDevice
        {
            get
            {
                if (this.OriginalSensor != null)
                {
                    return this.OriginalSensor.ParentDevice;
                }

                return null;
            }
        }

        public string OriginalProfile
        {
            get
            {
                return this.originalProfile;
            }
        }

        private void OnApply()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            // A new set is built, not the loaded one edited: this sensor as owner, the checked
            // profiles' settings and the checked sensors' instance keys.
            ConfigurationSetSettings configurationSet = new ConfigurationSetSettings();
            configurationSet.OwnerSensor = this.originalSensor.InstanceKey;
            configurationSet.Profiles = this.Profiles.Data.Where(p => p.Checked).Select(p => p.Item.GetSettings()).ToList();
            configurationSet.Sensors = this.Sensors.Data.Where(s => s.Checked).Select(s => s.Item.InstanceKey).ToList();

            stopwatch.Stop();
            Console.WriteLine("configurationSet " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            this.Profiles.SaveState();
            stopwatch.Stop();
            Console.WriteLine("Profiles.SaveState " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            this.Sensors.SaveState();

            stopwatch.Stop();
            Console.WriteLine("Sensors.SaveState " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            this.services.AppSettings.SaveConfigurationSet(configurationSet);

            stopwatch.Stop();
            Console.WriteLine("Sensors.SaveState " + stopwatch.ElapsedMilliseconds);
            stopwatch.Restart();
            // The copy runs last, after the set is saved, with the checked sensor and profile view
            // models themselves.
            this.originalSensor.CopyToSensors(this.Sensors.Data.Where(s => s.Checked).Select(d => d.Item).ToList(), this.Profiles.Data.Where(d => d.Checked).Select(d => d.Item).ToList());

            stopwatch.Stop();
            Console.WriteLine("originalSensor.CopyToSensors " + stopwatch.ElapsedMilliseconds);
        }
    }
}
