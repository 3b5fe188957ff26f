using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using CyvaVan.Module.PlatinumDevices.CujoCooler;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Packets;
using CyvaVan.Module.PlatinumDevices.PlatinumCooler;
using System;
using System.Threading;

namespace CyvaVan.Module.PlatinumDevices.Common
{
	/// <summary>
	/// Collects pending fan/pump and LED changes and writes them to EEPROM as one save. The
	/// semaphore serialises saving against validation.
	/// </summary>
	internal class EepromSaver
	{
		private const int RetryAttemptsCount = 2;

		private readonly PlatinumDeviceDataProcessor processor;
		private readonly DeviceInstance instanceKey;
		private bool isShouldSaveToEEPROM;

		private OutgoingPumpFanSettings fanSettings;
		private bool wasPumpFanSettingsChanged;

		private OutgoingLedSettings ledSettings;
		private bool wasLedSettingsChanged;

		private SemaphoreSlim semaphore;
		private CoolingLogger logger;

		public bool WasPumpFanSettingsChanged => wasPumpFanSettingsChanged;
		public bool WasLedSettingsChanged => wasLedSettingsChanged;

		internal EepromSaver(PlatinumDeviceDataProcessor processor, DeviceInstance instanceKey)
		{
			this.processor = processor;
			this.instanceKey = instanceKey;
			semaphore = new SemaphoreSlim(1);
			isShouldSaveToEEPROM = false;
			logger = new CoolingLogger(instanceKey);
		}

		internal void AllowToSave()
		{
			isShouldSaveToEEPROM = true;
		}

		/// <summary>
		/// A save needs both the AllowToSave flag and at least one recorded change.
		/// </summary>
		internal bool IsReadyToSave => isShouldSaveToEEPROM && (wasLedSettingsChanged || wasPumpFanSettingsChanged);

		internal void Save(int atomicId, bool force = false)
		{
			// The sleep delay covers the whole save, so a suspend cannot cut the EEPROM write
			// short.
			using (PowerManagementWatcher.Instance.StartSleepDelay())
			{
				semaphore.Wait();
				try
				{
					if (IsReadyToSave || force)
					{
						try
						{
							LongRunningTaskNotificationService.Notify(instanceKey, true);


							if (ledSettings != null)
							{
								SaveUsingHardwareLEDPreserveStrategy(atomicId);
							}
							else
							{
								SaveUsingShortStrategy(atomicId);
							}

						}
						finally
						{
							// The flags are cleared even when the save throws, so a failed save is
							// not retried automatically on the next call.
							LongRunningTaskNotificationService.Notify(instanceKey, false);

							this.isShouldSaveToEEPROM = false;
							wasLedSettingsChanged = false;
							wasPumpFanSettingsChanged = false;
						}
					}
					else
					{
						this.isShouldSaveToEEPROM = false;
					}
				}
				finally
				{
					semaphore.Release();
					// This runs after every call, including one that saved nothing.
					LongRunningTaskNotificationService.SwitchToHardwareCompeleted(instanceKey);
				}
			}

		}

		/// <summary>
		/// When LED settings are known, the LED state must be rewritten around the store command so
		/// the hardware effect survives it. Otherwise only the store command is sent.
		/// </summary>
		internal void SaveUsingHardwareLEDPreserveStrategy(int atomicId)
		{
			if (ledSettings.ModeSettings.IsRandom)
			{
				SaveRandomHardwareLED(atomicId);
			}
			else
			{
				SaveAlternatingHardwareLED(atomicId);
			}
		}

		internal void SaveRandomHardwareLED(int atomicId)
		{
			logger.Info("Storing to EEPROM lighting settings (preserving random HW LED effects)...");
			int attemptCount = 0;
			// Up to RetryAttemptsCount (2) attempts are made. Success means the LED mode read back
			// equals the requested mode.
			bool success = false;
			do
			{
				try
				{
					PrecisionDelay.Wait(50);

					processor.ClearAllHardwareLedSettings(atomicId);
					processor.SetLedPaletteIndexSettings(ledSettings.IndexSettings, atomicId);

					PrecisionDelay.Wait(50);

					processor.SetLedModeSettings(ledSettings.ModeSettings, atomicId);

					//fix: random effect has priority otherwise
					//special delay required: otherwise this could lead to SOFTWARE MODE ONLY state
					SaveUsingShortStrategy(atomicId);

					//verify that settings are stored...
					success = processor.ReadLedModeSettings(atomicId).Equals(ledSettings.ModeSettings);

				}
				catch
				{
					success = false;
				}

				if (success)
				{
					break;
				}

			} while (++attemptCount < RetryAttemptsCount);

			//handle case when effect is not present at all (changed after last save and media removed)
			processor.ClearHardwareLedSettings(atomicId);

			PrecisionDelay.Wait(50);

			processor.SetLedPaletteColorSettings(ledSettings.PaletteSettings, atomicId);

			PrecisionDelay.Wait(50);

			processor.SetLedModeSettings(ledSettings.ModeSettings, atomicId);
		}

		internal void SaveAlternatingHardwareLED(int atomicId)
		{
			logger.Info("Storing to EEPROM lighting settings (preserving alternating HW LED effects)...");

			int attemptCount = 0;
			bool success = false;

			//conflict presents when alternating effect there 
			// and other custom has been switched to another mode
			//options: disable alternating settings and store to EEPROM
			PrecisionDelay.Wait(50);

			// All hardware LED settings are cleared once before the retries, and the 200 ms pause
			// lets the device settle before the restore begins.
			processor.ClearAllHardwareLedSettings(atomicId);

			PrecisionDelay.Wait(200);

			//restore
			do
			{
				try
				{
					// Each attempt clears and rewrites index, palette and mode before storing, so
					// a failed attempt leaves nothing half-applied.
					processor.ClearHardwareLedSettings(atomicId);

					PrecisionDelay.Wait(50);

					processor.SetLedPaletteIndexSettings(ledSettings.IndexSettings, atomicId);
					processor.SetLedPaletteColorSettings(ledSettings.PaletteSettings, atomicId);

					PrecisionDelay.Wait(50);

					processor.SetLedModeSettings(ledSettings.ModeSettings, atomicId);

					SaveUsingShortStrategy(atomicId);

					//verify that settings are stored...
					success = processor.ReadLedModeSettings(atomicId).Equals(ledSettings.ModeSettings);
				}
				catch
				{
					success = false;
				}

				if (success)
				{
					break;
				}

			} while (++attemptCount < RetryAttemptsCount);
		}

		/// <summary>
		/// Sends the StoreInEEPROM command between fixed pauses of 200 ms and 2000 ms. Each call
		/// adds about 2.2 s.
		/// </summary>
		internal void SaveUsingShortStrategy(int atomicId)
		{
			logger.Info("Storing to EEPROM performance settings...");

			PrecisionDelay.Wait(200);

			processor.SetFanAndPumpSettings(new OutgoingPumpFanSettings(CyvaVan.Module.PlatinumDevices.Common.Enums.OutgoingSettingsType.StoreInEEPROM), atomicId);

			PrecisionDelay.Wait(2000);
		}

		internal void ValidateCoolingSettings(OutgoingPumpFanSettings defaultSettings, OutgoingPumpFanSettings deviceSettings, int atomicId, CoolingSettingsComparisonMode comparisonMode = CoolingSettingsComparisonMode.CurveAndMode)
		{
			semaphore.Wait();
			try
			{
				if (fanSettings != null)
				{
					//check again only if previos has passed and nothing has been changed yet
					wasPumpFanSettingsChanged = wasPumpFanSettingsChanged || !IsCurrentPumpAndFanSettingsIsSame(defaultSettings);
				}
				else
				{
					//optimize reading from HW
					if (deviceSettings == null)
					{
						// Hardware is read only when the caller did not pass the device settings.
						deviceSettings = processor.ReadCoolingSettings(atomicId);
					}
					wasPumpFanSettingsChanged = !deviceSettings.Equals(defaultSettings, comparisonMode);
				}

				// A clone is kept, so later changes to the caller's object do not affect the
				// comparison.
				fanSettings = defaultSettings.Clone(defaultSettings.Type);
			}
			finally
			{
				semaphore.Release();
			}
		}

		internal void ValidateLedSettings(OutgoingLedSettings settings)
		{
			semaphore.Wait();
			try
			{
				if (ledSettings != null)
				{
					//check against recent only if previous was not changed
					wasLedSettingsChanged = wasLedSettingsChanged || !IsCurrentLedSettingsIsSame(settings);
				}
				else
				{
					//if device is created in normal mode we skip EEPROM BACKUP settings
					//otherwise operational check with "force" argument > false will lead to getting settings from HW
					//and that will override defaults (user values during device creation > default that will be loaded after testing)
					wasLedSettingsChanged = false;
				}

				ledSettings = settings;
			}
			finally
			{
				semaphore.Release();
			}
		}

		private bool IsCurrentLedSettingsIsSame(OutgoingLedSettings settings)
		{
			// Palette colours are compared only when the mode is not random.
			return new OutgoingLedModePacket(new PlatinumDeviceSequenceCounterMock(), settings.ModeSettings).IsSame(new OutgoingLedModePacket(new PlatinumDeviceSequenceCounterMock(), ledSettings.ModeSettings))
				&& new OutgoingLedPaletteIndexPacket(new PlatinumDeviceSequenceCounterMock(), settings.IndexSettings).IsSame(new OutgoingLedPaletteIndexPacket(new PlatinumDeviceSequenceCounterMock(), ledSettings.IndexSettings))
				&& (settings.ModeSettings.IsRandom || new OutgoingLedPaletteColorPacket(new PlatinumDeviceSequenceCounterMock(), settings.PaletteSettings).IsSame(new OutgoingLedPaletteColorPacket(new PlatinumDeviceSequenceCounterMock(), ledSettings.PaletteSettings)));

		}

		/// <summary>
		/// The comparison is made on the encoded packets built from the two settings, and the
		/// packet type depends on the processor and protocol.
		/// </summary>
		private bool IsCurrentPumpAndFanSettingsIsSame(OutgoingPumpFanSettings settings)
		{
			if (this.processor is CujoCoolerDataProcessor)
			{
				//there is no sense to check HydroShock bit, we interested with "soft" change only
				return new CujoOutgoingFanPacket(null, new PlatinumDeviceSequenceCounterMock(), settings, false).IsSame(
														new CujoOutgoingFanPacket(null, new PlatinumDeviceSequenceCounterMock(), fanSettings, false));
			}
			if (this.processor is PlatinumCoolerDataProcessor && ((PlatinumCoolerDataProcessor)this.processor).Protocol == CyvaVan.Module.PlatinumDevices.Common.Enums.ProtocolVersion.V02)
			{
				//there is no sense to check HydroShock bit, we interested with "soft" change only
				//protocol V02 is used only from Platinum HW version 00 (likely to be yellow)
				return new OutgoingFanPacketV2(null, new PlatinumDeviceSequenceCounterMock(), settings, null, false).IsSame(
											   new OutgoingFanPacketV2(null, new PlatinumDeviceSequenceCounterMock(), fanSettings, null, false));
			}
			else
			{
				return new OutgoingFanPacket(null, new PlatinumDeviceSequenceCounterMock(), settings, null).IsSame(
							   new OutgoingFanPacket(null, new PlatinumDeviceSequenceCounterMock(), fanSettings, null));
			}
		}
	}
}
