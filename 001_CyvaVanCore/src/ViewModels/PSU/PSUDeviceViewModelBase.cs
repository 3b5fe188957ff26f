/*
 * Shared base for PSU device view models. It builds a main page, three output pages and a
 * temperature-and-fan page. It registers the output and temperature-and-fan pages as tiles, but
 * not the main page. It also derives a device alert state from the temperature and fan sensors.
 * Profile changes are passed on to every tile in both collections that implements
 * IReactProfileChanging. The constructor must run its steps in order, since tile registration and
 * alert subscriptions read the pages created first.
 */
namespace CyvaVan.Core.ViewModels.PSU
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Reactive.Linq;

    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.Utils;
    using CyvaVan.Core.ViewModels.PSU.OCPPages;


    public abstract class PSUDeviceViewModelBase : ExpandableDeviceViewModelBase, IPSUViewModel, IContainsFirmwareVersion, IAlertStateTile, IReactProfileChanging
    {
        /// <summary>
        /// Fan power bounds exposed as public constants; this class does not read them.
        /// </summary>
        public const int MinFanPower = 40;

        public const int MaxFanPower = 100;

        /// <summary>
        /// Holds the 12V, 5V, 3.3V and temperature-and-fan pages; derived classes may add more, as
        /// the unit view model adds its OCP page.
        /// </summary>
        public CyvaVanSortedCollection<IPSUTileViewModel> Tiles { get; private set; }

        /// <summary>
        /// Created empty in RegisterTiles.
        /// </summary>
        public CyvaVanSortedCollection<IPSUTileViewModel> ChannelTiles { get; private set; }

        public PSUMainPageViewModel MainPage { get; private set; }

        public PSUOutputPageViewModel Output12VPage { get; private set; }

        public PSUOutputPageViewModel Output5VPage { get; private set; }

        public PSUOutputPageViewModel Output3dot3VPage { get; private set; }

        public PSUTempAndFanPageViewModel TempAndFanPage { get; private set; }

        public PSUDeviceViewModelBase(DeviceInstance instance, IAppCommonServices appCommonServices)
            : base(instance, appCommonServices)
        {
            // Pages first, then tiles that reference them, then subscriptions on the
            // temperature-and-fan page's sensors; reordering would hit null pages.
            this.CreateSensors(appCommonServices);
            this.RegisterTiles();
            this.SetAlertStateSubscription();
        }

        public bool IsInAlertState
        {
            // True when either the temperature or the fan sensor is alerting; it is recomputed on
            // each read.
            get => this.TempAndFanPage.TemperatureSensor.IsInAlertState || this.TempAndFanPage.FanSensor.IsInAlertState;

            set => throw new System.InvalidOperationException("Alert state of PSU device can't be set");
        }

        public virtual string FirmwareVersion => this.StringProvider.GetString("Firmware.NotApplicableLabel");

        public virtual void OnProfileChange(string s)
        {
            // Both collections are notified; MainPage is in neither, so it gets no profile change
            // from here.
            this.OnProfileChange(this.Tiles, s);
            this.OnProfileChange(this.ChannelTiles, s);
        }

        public abstract void UpdateFanState(object param);

        private void OnProfileChange(CyvaVanSortedCollection<IPSUTileViewModel> collection, string s)
        {
            // OfType skips tiles that do not implement IReactProfileChanging.
            foreach (IReactProfileChanging reactor in collection.Data.OfType<IReactProfileChanging>())
            {
                reactor.OnProfileChange(s);
            }
        }

        private void CreateSensors(IAppCommonServices appCommonServices)
        {
            this.MainPage = new PSUMainPageViewModel(this, "PSUExpandedTileTitle.Main", appCommonServices);
            this.Output12VPage = new PSUOutputPageViewModel(this, "PSUExpandedTileTitle.12V", appCommonServices);
            this.Output5VPage = new PSUOutputPageViewModel(this, "PSUExpandedTileTitle.5V", appCommonServices);
            this.Output3dot3VPage = new PSUOutputPageViewModel(this, "PSUExpandedTileTitle.3.3V", appCommonServices);
            this.TempAndFanPage = new PSUTempAndFanPageViewModel(this, appCommonServices);
        }

        private void RegisterTiles()
        {
            this.Tiles = new CyvaVanSortedCollection<IPSUTileViewModel>();
            this.Tiles.Add(this.Output12VPage);
            this.Tiles.Add(this.Output5VPage);
            this.Tiles.Add(this.Output3dot3VPage);
            this.Tiles.Add(this.TempAndFanPage);

            this.ChannelTiles = new CyvaVanSortedCollection<IPSUTileViewModel>();
        }

        #region Alert State
        private void SetAlertStateSubscription()
        {
            this.SetAlertStateSubscription(this.TempAndFanPage.TemperatureSensor);
            this.SetAlertStateSubscription(this.TempAndFanPage.FanSensor);
        }

        private void SetAlertStateSubscription(IAlertStateTile sensor)
        {
            // Takes the property name from an expression rather than a literal string, for use in
            // the event filter below.
            string propertyName = ReflectionUtil.GetPropertyInfo(sensor, s => s.IsInAlertState).Name;
            // Raises IsInAlertState on this device whenever a sensor reports its own
            // IsInAlertState changed; other property changes are filtered out.
            Observable.FromEventPattern<PropertyChangedEventArgs>(sensor, "PropertyChanged")
                .Where(e => e.EventArgs.PropertyName == propertyName).Subscribe(e => this.RaisePropertyChanged(() => this.IsInAlertState));
        }
        #endregion
    }
}
