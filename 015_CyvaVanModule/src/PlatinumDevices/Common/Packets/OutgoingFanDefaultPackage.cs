/*
 * Adds to fan packets the option of replacing a fan's curve with a fixed filling curve. Callers
 * pass a fan index, and the code looks up the fan settings and the curve for that index. The
 * filling curve's values replace the curve when the fan has no curve or runs in one of the four
 * fixed PWM or RPM modes.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
using static CyvaVan.Common.DevicesDefinitions.AsetekCooler.CoolerFanProfile;
using System;
using System.Linq;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class OutgoingFanDefaultPackage : OutgoingFanPacketBase
	{
		protected bool debug;

		protected SetPoints fillingCurve;

		public OutgoingFanDefaultPackage(PlatinumDeviceSequenceCounter sequenceCounter, SetPoints fillingCurve, bool debug = true)
			: base(sequenceCounter)
		{
			this.debug = debug;
			this.fillingCurve = fillingCurve;
		}

		protected void CorrectDefaultCurve(OutgoingPumpFanSettings settings, FanIndexType index)
		{
			CorrectDefaultCurve(settings, index, fillingCurve);
		}

		private void CorrectDefaultCurve(OutgoingPumpFanSettings settings, FanIndexType index, SetPoints fillingCurve)
		{
			FanOutgoingSettings fanOutgoingSettings = settings.FanSettings.FirstOrDefault((FanOutgoingSettings c) => c.Index == index);
			FanCurveSettings fanCurveSettings = settings.FanCurveSettings.FirstOrDefault((FanCurveSettings c) => c.Index == index);
			// A null filling curve turns the correction off.
			if (!(fillingCurve is null) && CurveShouldBeReplaced(fanOutgoingSettings, fanCurveSettings))
			{
				FanCurveSettings fanCurveSettings2 = new FanCurveSettings(index, fillingCurve);
				// A missing curve is inserted with the fan index as its list position. An existing
				// curve is overwritten in place with Copy, so any code holding that object sees
				// the new values.
				if (fanCurveSettings is null)
				{
					settings.FanCurveSettings.Insert((int)index, fanCurveSettings2);
				}
				else
				{
					fanCurveSettings.Copy(fanCurveSettings2);
				}
			}
		}

		private bool CurveShouldBeReplaced(FanOutgoingSettings fanSettings, FanCurveSettings curveSettings)
		{
			if (curveSettings is null)
			{
				return true;
			}
			// A curve with no matching fan settings is kept.
			if (fanSettings is null)
			{
				return false;
			}
			if (fanSettings.Mode != FanMode.FixedPWM && fanSettings.Mode != FanMode.FixedPWMWithFallback && fanSettings.Mode != FanMode.FixedRPM)
			{
				return fanSettings.Mode == FanMode.FixedRPMWithFallback;
			}
			return true;
		}
	}
}
