/*
 * Holds where a sensor sits on a configuration tab: a location value plus X and Y coordinates,
 * each setter going through MvvmLight's Set so bound views are told of changes.
 */
using System;
using GalaSoft.MvvmLight;

namespace CyvaVan.Core.ViewModels.Sensors
{
    [Serializable]
    public class ConfigurationTabSensorPosition : ObservableObject
    {
        private ConfigurationTabSensorLocation location;
        public ConfigurationTabSensorLocation Location
        {
            get
            {
                return this.location;
            }
            set
            {
                // Set stores the value and raises PropertyChanged only when it differs from the
                // current one, and the name passed must match the property's name for bindings to
                // update.
                this.Set<ConfigurationTabSensorLocation>(ref this.location, value, "Location");
                return;
            }
        }

        private double coordX;
        public double CoordX
        {
            get
            {
                return this.coordX;
            }
            set
            {
                this.Set<double>(ref this.coordX, value, "CoordX");
                return;
            }
        }

        private double coordY;
        public double CoordY
        {
            get
            {
                return this.coordY;
            }
            set
            {
                this.Set<double>(ref this.coordY, value, "CoordY");
                return;
            }
        }
    }
}
