/*
 * A serializable set of profiles and sensors with an owner sensor, an original profile id and a
 * timestamp. The copy constructor copies only the two list contents, shallowly, and a null source
 * gives empty lists. HasProfile matches by profile Id, and HasSensor compares with ==.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class ConfigurationSetSettings
    {
        public ConfigurationSetSettings()
        {
            Profiles = new List<ProfileSettings>();
            Sensors = new List<SensorInstance>();
        }

        public ConfigurationSetSettings(ConfigurationSetSettings source)
        : this()
        {
            if (source != null)
            {
                Profiles.AddRange(source.Profiles);
                Sensors.AddRange(source.Sensors);
            }
        }

        public SensorInstance OwnerSensor { get; set; }

        public string OriginalProfile { get; set; }

        public List<ProfileSettings> Profiles { get; set; }

        public List<SensorInstance> Sensors { get; set; }

        public long TimeStamp { get; set; }

        public bool HasProfile(string profile)
        {
            return Profiles.Any(p => { return p.Id == profile; });
        }

        public bool HasSensor(SensorInstance sensor)
        {
            return Sensors.Any(s => { return s == sensor; });
        }
    }
}
