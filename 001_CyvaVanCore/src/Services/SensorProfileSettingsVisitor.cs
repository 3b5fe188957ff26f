/*
 * Visitor that saves a sensor's profile settings only when it reports unsaved changes, resetting
 * its dialog data first.
 */
using CyvaVan.Core.ViewModels.Sensors;

namespace CyvaVan.Core.Services
{
	public class SensorProfileSettingsVisitor : ISensorViewModelVisitor
	{
		public void Visit(ISensorViewModel sensor)
		{
			if (sensor.HasUnsavedProfileSettings())
			{
				sensor.ResetDialogData();
				sensor.SaveWithNotification();
			}
		}

		public void Visit(FloatValueSensorViewModelBase sensor)
		{
			Visit((ISensorViewModel)sensor);
		}
	}
}
