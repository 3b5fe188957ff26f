/*
 * Backs the graphing page with the sensors picked by a settings-driven collection view. It offers
 * a command that resets every chart's minimum and maximum, and a command that opens a
 * configuration dialog and then reapplies settings to the view. A switch saves file logging and
 * turns it on or off. The log-to-file flag is read from app settings at construction and written
 * back on every change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Charts;
using CyvaVan.Core.ViewModels.Sensors.SensorCollectionViews;
using GalaSoft.MvvmLight.Command;
using CyvaVan.Common.Shared.Extensions;

namespace CyvaVan.Core.ViewModels
{
    public class GraphingViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly IAppCommonServices services;
        private readonly GraphingSensorsCollectionViewProvider viewProvider;
        private readonly ILog logger;
        private bool logToFile;

        public GraphingViewModel(IAppCommonServices appServices)
        {
            logger = this.CreateLogger();
            logger.Trace("GraphingViewModel.ctor+");
            this.Reset = new RelayCommand(() => this.ResetMinMax());
            this.Configure = new RelayCommand(this.ConfigureAction);
            this.services = appServices;
            this.viewProvider = new GraphingSensorsCollectionViewProvider(this.services.AppSettings);
            this.logToFile = this.services.AppSettings.LogToFileEnabled;
            logger.Trace("GraphingViewModel.ctor-");
        }

        public ICollectionView Sensors
        {
            get { return this.viewProvider.CollectionView; }
        }

        public ICommand Reset { get; private set; }

        public ICommand Configure { get; private set; }

        public bool LogToFile
        {
            get { return this.logToFile; }
            // Settings and logging are updated on every assignment, even when the value is
            // unchanged and Set raises no change notification.
            set
            {
                logger.Trace("LogToFile.set()");
                this.services.AppSettings.LogToFileEnabled = value;
                this.Set(ref this.logToFile, value);

                if (value)
                {
                    this.services.Logging.TurnOn();
                }
                else
                {
                    this.services.Logging.TurnOff();
                }
            }
        }

        private void ResetMinMax()
        {
            logger.Trace("ResetMinMax");
            // Only sensors currently in the view that derive from FloatValueSensorViewModelBase
            // are reset; OfType skips all others.
            foreach (var sensor in this.Sensors.OfType<FloatValueSensorViewModelBase>())
            {
                sensor.ChartDataResetMinMax();
            }
        }

        /// <summary>
        /// UpdateSettings runs only after the dialog task completes, so the view picks up settings
        /// once the dialog closes.
        /// </summary>
        private async void ConfigureAction()
        {
            logger.Trace("ConfigureAction");
            await this.services.DialogService.ShowDialog("GraphingConfigure", null);
            this.viewProvider.UpdateSettings();
        }
    }
}
