/*
 * Holds one sensor reading, its class, id, name and value, all set by the constructor and
 * changeable later through public setters.
 */
using CyvaVan.Module.Common;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Module.CpuId
{
	public class SensorReadingInfo
	{
		public int Class{ get; set; }
		public int Id{ get; set; }
		public string Name{ get; set; }
		public float Value{ get; set; }

		public SensorReadingInfo(int @class, int id, string name, float value)
		{
			Class = @class;
			Id = id;
			Name = name;
			Value = value;
		}
	}
}
