/*
 * Decides the order in which device view models are sorted. A static constructor fills three
 * tables: a list whose positions serve as each view model type's order index, a table of sort
 * ranks per view model type, and a table of ranks per DeviceType. GetDeviceOrderIndex turns a
 * device into an index, either its list position or a value the device supplies. Compare resolves
 * two indices back to types and compares their ranks, and GetOrderByType finds a rank from device
 * identification data. The list fixes the indices, while the rank table fixes the sort.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.ViewModels.CpuId;
using CyvaVan.Core.ViewModels.CpuId.Tiles;
using CyvaVan.Core.ViewModels.DisplayAdapter;
using CyvaVan.Core.ViewModels.ProDevices.Crystal;
using CyvaVan.Core.ViewModels.ProDevices.Revenant;
using CyvaVan.Core.ViewModels.ProDevices.Snark;
using CyvaVan.Core.ViewModels.ProDevices.SpecOmega;
using CyvaVan.Core.ViewModels.ProDevices.Surtur;
using CyvaVan.Core.ViewModels.Coolit;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Jotun;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Antigua;
using CyvaVan.Core.ViewModels.Dram;
using CyvaVan.Core.ViewModels.PSU;
using CyvaVan.Core.ViewModels.IxsavoPSU;

using System;
using System.Collections.Generic;

namespace CyvaVan.Core.ViewModels
{
	static public class TilesOrderDefinitions
	{
		/// <summary>
		/// This is 1073741823, half of int.MaxValue, and custom providers get it as their base.
		/// Compare treats any index at or above it as outside the list and compares such indices as
		/// plain numbers. Adding up to 1073741824 to it still fits in an int.
		/// </summary>
		private const int MaxValue = int.MaxValue / 2;

		/// <summary>
		/// A type's position here is its order index. Compare indexes back into this list, so
		/// inserting or moving an entry shifts the index of every later type, while appending keeps
		/// existing indices.
		/// </summary>
		static readonly List<Type> ListOfSupportedDevices = new List<Type>();
		/// <summary>
		/// Sort rank per view model type. A lower rank sorts first, and equal ranks compare as 0,
		/// which leaves the tie to the caller.
		/// </summary>
		static readonly Dictionary<Type, int> OrderOfSupportedDevices = new Dictionary<Type, int>();
		/// <summary>
		/// Rank per DeviceType. The constructor uses it to derive most view model ranks, and
		/// GetOrderByType returns it directly.
		/// </summary>
		static readonly Dictionary<DeviceType, int> OrderOfDeviceType = new Dictionary<DeviceType, int>();


		/// <summary>
		/// Runs once, before the class is first used. Dictionary.Add throws on a repeated key, and
		/// each OrderOfDeviceType lookup below throws KeyNotFoundException unless its Add came
		/// earlier. Either failure breaks static initialization and makes the class unusable.
		/// Statement order matters only for those lookups, not for the sort.
		/// </summary>
		static TilesOrderDefinitions()
		{
			#region DEVICES_ORDER_LIST
			// There are 45 entries, indices 0 to 44. For example, SystemInformationViewModel is 0,
			// DisplayAdaptersViewModel is 5, DramsViewModel is 8 and
			// CrystalBootloaderDeviceViewModel is 44.
			ListOfSupportedDevices.Add(typeof(SystemInformationViewModel));
			ListOfSupportedDevices.Add(typeof(MainBoardViewModel));
			ListOfSupportedDevices.Add(typeof(ProcessorViewModel));
			ListOfSupportedDevices.Add(typeof(DrivesTileViewModel));
			ListOfSupportedDevices.Add(typeof(DriveViewModel));

			ListOfSupportedDevices.Add(typeof(DisplayAdaptersViewModel));
			ListOfSupportedDevices.Add(typeof(DisplayAdapterViewModel));

			ListOfSupportedDevices.Add(typeof(MemoryModulesTileViewModel));
			ListOfSupportedDevices.Add(typeof(DramsViewModel));
			
			ListOfSupportedDevices.Add(typeof(AsetekCoolerViewModel));
			ListOfSupportedDevices.Add(typeof(AsetekCoolerV2ViewModel));
			ListOfSupportedDevices.Add(typeof(CoolitCoolerViewModel));

			ListOfSupportedDevices.Add(typeof(PowerSupplyUnitViewModel));
			ListOfSupportedDevices.Add(typeof(FlextronicsDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(IxsavoPsuViewModel));

			// These three node view models (indices 15 to 17) get the literal ranks 33, 34 and 35
			// below, the highest of all, and they add nothing to OrderOfDeviceType.
			ListOfSupportedDevices.Add(typeof(WhiptailViewModel));
			ListOfSupportedDevices.Add(typeof(CoolingNodeViewModel));
			ListOfSupportedDevices.Add(typeof(LightingNodeViewModel));
			
			ListOfSupportedDevices.Add(typeof(BarbudaDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(BarbudaLedDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(BarbudaBootloaderDeviceViewModel));

			ListOfSupportedDevices.Add(typeof(AntiguaLedDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(AntiguaBootloaderDeviceViewModel));
			
			ListOfSupportedDevices.Add(typeof(DramLedViewModel));
			// Holds index 24, between DramLedViewModel at 23 and DramViewModel at 25; removing it
			// would shift every later index down by one.
			ListOfSupportedDevices.Add(typeof(DummyReservationObject));

			ListOfSupportedDevices.Add(typeof(DramViewModel));
			ListOfSupportedDevices.Add(typeof(DramLedsViewModel));
			ListOfSupportedDevices.Add(typeof(DramTimingsViewModel));
			
			ListOfSupportedDevices.Add(typeof(JotunDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(JotunLedDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(JotunBootloaderDeviceViewModel));

			ListOfSupportedDevices.Add(typeof(AsetekCoolerProViewModel));

			ListOfSupportedDevices.Add(typeof(RevenantDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(RevenantLedDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(RevenantBootloaderDeviceViewModel));

			ListOfSupportedDevices.Add(typeof(SpecOmegaLedDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(SpecOmegaBootloaderDeviceViewModel));

			ListOfSupportedDevices.Add(typeof(SurturDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(SurturLedDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(SurturBootloaderDeviceViewModel));

			ListOfSupportedDevices.Add(typeof(SnarkLedDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(SnarkBootloaderDeviceViewModel));

			ListOfSupportedDevices.Add(typeof(CrystalDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(CrystalLedDeviceViewModel));
			ListOfSupportedDevices.Add(typeof(CrystalBootloaderDeviceViewModel));
			#endregion


			#region DEVICES_ORDER_DICTIONARY

			//DeviceType.CpuId
			OrderOfDeviceType.Add(DeviceType.CpuId, 0);

			// CpuId has rank 0, so the next five view models get ranks 0 to 4 in list order.
			OrderOfSupportedDevices.Add(typeof(SystemInformationViewModel),            OrderOfDeviceType[DeviceType.CpuId]);
			OrderOfSupportedDevices.Add(typeof(MainBoardViewModel),                    (OrderOfDeviceType[DeviceType.CpuId]) + 1);
			OrderOfSupportedDevices.Add(typeof(ProcessorViewModel),                    (OrderOfDeviceType[DeviceType.CpuId]) + 2);
			OrderOfSupportedDevices.Add(typeof(DrivesTileViewModel),                   (OrderOfDeviceType[DeviceType.CpuId]) + 3);
			OrderOfSupportedDevices.Add(typeof(DriveViewModel),                        (OrderOfDeviceType[DeviceType.CpuId]) + 4);
			// 0 + 7 = 7, because ranks 5 and 6 go to the two display adapter view models below.
			OrderOfSupportedDevices.Add(typeof(MemoryModulesTileViewModel),            (OrderOfDeviceType[DeviceType.CpuId]) + 7);

			//DeviceType.DisplayAdapter
			OrderOfDeviceType.Add(DeviceType.DisplayAdapter, 5);

			OrderOfSupportedDevices.Add(typeof(DisplayAdaptersViewModel), OrderOfDeviceType[DeviceType.DisplayAdapter]);
			OrderOfSupportedDevices.Add(typeof(DisplayAdapterViewModel),  (OrderOfDeviceType[DeviceType.DisplayAdapter]) + 1);

			//DeviceType.Dram
			//DeviceType.DramTimings
			//DeviceType.DramLed
			OrderOfDeviceType.Add(DeviceType.Dram, 8);
			// The three DRAM device types share rank 8, so GetOrderByType returns 8 for any of
			// them.
			OrderOfDeviceType.Add(DeviceType.DramTimings, 8);
			OrderOfDeviceType.Add(DeviceType.DramLed, 8);

			// All three of these rank 8, so Compare returns 0 between any two of them, and
			// UniqueIdentifier.CompareTo then falls through to Serial, OriginalName and Minor.
			OrderOfSupportedDevices.Add(typeof(DramsViewModel),                 OrderOfDeviceType[DeviceType.Dram]);
			OrderOfSupportedDevices.Add(typeof(DramViewModel),                  OrderOfDeviceType[DeviceType.Dram]);
			OrderOfSupportedDevices.Add(typeof(DramTimingsViewModel),           OrderOfDeviceType[DeviceType.Dram]);

			// Rank 9 puts the LED view models after the other DRAM ones, whatever their list
			// position. For example, Compare(23, 25), for DramLedViewModel against DramViewModel,
			// compares ranks 9 and 8 and returns a positive value.
			OrderOfSupportedDevices.Add(typeof(DramLedsViewModel),              OrderOfDeviceType[DeviceType.Dram] + 1);
			OrderOfSupportedDevices.Add(typeof(DramLedViewModel),               OrderOfDeviceType[DeviceType.Dram] + 1);

			//DeviceType.AsetekCooler
			OrderOfDeviceType.Add(DeviceType.AsetekCooler, 10);

			// Coolers and power supplies each get their own rank, from 10 for AsetekCooler through
			// 16 for IxsavoPSU.
			OrderOfSupportedDevices.Add(typeof(AsetekCoolerViewModel),         OrderOfDeviceType[DeviceType.AsetekCooler]);
			//DeviceType.AsetekCooler

			//DeviceType.AsetekCoolerV2
			OrderOfDeviceType.Add(DeviceType.AsetekCoolerV2, 11);

			OrderOfSupportedDevices.Add(typeof(AsetekCoolerV2ViewModel),       OrderOfDeviceType[DeviceType.AsetekCoolerV2]);
			//DeviceType.AsetekCoolerV2

			//DeviceType.AsetekCoolerPro
			OrderOfDeviceType.Add(DeviceType.AsetekCoolerPro, 12);

			OrderOfSupportedDevices.Add(typeof(AsetekCoolerProViewModel),      OrderOfDeviceType[DeviceType.AsetekCoolerPro]);
			//DeviceType.AsetekCoolerPro

			//DeviceType.Coolit
			OrderOfDeviceType.Add(DeviceType.Coolit, 13);

			OrderOfSupportedDevices.Add(typeof(CoolitCoolerViewModel),         OrderOfDeviceType[DeviceType.Coolit]);
			//DeviceType.Coolit

			//DeviceType.PowerSupply
			OrderOfDeviceType.Add(DeviceType.PowerSupply, 14);

			OrderOfSupportedDevices.Add(typeof(PowerSupplyUnitViewModel),      OrderOfDeviceType[DeviceType.PowerSupply]);
			//DeviceType.PowerSupply

			//DeviceType.FlextronicsPSU
			OrderOfDeviceType.Add(DeviceType.FlextronicsPSU, 15);

			OrderOfSupportedDevices.Add(typeof(FlextronicsDeviceViewModel),    OrderOfDeviceType[DeviceType.FlextronicsPSU]);
			//DeviceType.FlextronicsPSU

			//DeviceType.IxsavoPSU
			OrderOfDeviceType.Add(DeviceType.IxsavoPSU, 16);

			OrderOfSupportedDevices.Add(typeof(IxsavoPsuViewModel),           OrderOfDeviceType[DeviceType.IxsavoPSU]);
			//DeviceType.IxsavoPSU

			//DeviceType.CoolitWhiptail
			OrderOfSupportedDevices.Add(typeof(WhiptailViewModel),             33);
			//DeviceType.CoolitWhiptail

			//DeviceType.CoolitCoolingNode
			OrderOfSupportedDevices.Add(typeof(CoolingNodeViewModel),          34);
			//DeviceType.CoolitCoolingNode

			//DeviceType.CoolitLightingNode
			OrderOfSupportedDevices.Add(typeof(LightingNodeViewModel),         35);
			//DeviceType.CoolitLightingNode

			//DeviceType.Jotun
			//DeviceType.JotunLed
			//DeviceType.JotunBootloader
			OrderOfDeviceType.Add(DeviceType.Jotun, 17);
			OrderOfDeviceType.Add(DeviceType.JotunLed, 17);
			// Each family gives its device and LED types one rank and its bootloader that rank
			// plus one: Jotun 17/18, Revenant 19/20, Surtur 21/22, Crystal 23/24, Barbuda 25/26,
			// SpecOmega 27/28, Snark 29/30 and Antigua 31/32.
			OrderOfDeviceType.Add(DeviceType.JotunBootloader, 18);

			OrderOfSupportedDevices.Add(typeof(JotunDeviceViewModel),                 OrderOfDeviceType[DeviceType.Jotun]);
			OrderOfSupportedDevices.Add(typeof(JotunLedDeviceViewModel),              OrderOfDeviceType[DeviceType.JotunLed]);
			OrderOfSupportedDevices.Add(typeof(JotunBootloaderDeviceViewModel),       OrderOfDeviceType[DeviceType.JotunBootloader]);
			//DeviceType.Jotun

			//DeviceType.Revenant
			//DeviceType.RevenantLed
			//DeviceType.RevenantBootloader
			OrderOfDeviceType.Add(DeviceType.Revenant, 19);
			OrderOfDeviceType.Add(DeviceType.RevenantLed, 19);
			OrderOfDeviceType.Add(DeviceType.RevenantBootloader, 20);

			OrderOfSupportedDevices.Add(typeof(RevenantDeviceViewModel),              OrderOfDeviceType[DeviceType.Revenant]);
			OrderOfSupportedDevices.Add(typeof(RevenantLedDeviceViewModel),           OrderOfDeviceType[DeviceType.RevenantLed]);
			OrderOfSupportedDevices.Add(typeof(RevenantBootloaderDeviceViewModel),    OrderOfDeviceType[DeviceType.RevenantBootloader]);
			//DeviceType.Revenant

			//DeviceType.SpecOmega
			//DeviceType.SpecOmegaBootloader
			OrderOfDeviceType.Add(DeviceType.SpecOmega, 27);
			// This family has no separate LED device type, so its LED view model takes the
			// SpecOmega rank 27, just as the Snark and Antigua LED view models take 29 and 31.
			OrderOfDeviceType.Add(DeviceType.SpecOmegaBootloader, 28);

			OrderOfSupportedDevices.Add(typeof(SpecOmegaLedDeviceViewModel),          OrderOfDeviceType[DeviceType.SpecOmega]);
			OrderOfSupportedDevices.Add(typeof(SpecOmegaBootloaderDeviceViewModel),   OrderOfDeviceType[DeviceType.SpecOmegaBootloader]);
			//DeviceType.SpecOmega

			//DeviceType.Surtur
			//DeviceType.SurturLed
			//DeviceType.SurturBootloader
			OrderOfDeviceType.Add(DeviceType.Surtur, 21);
			OrderOfDeviceType.Add(DeviceType.SurturLed, 21);
			// This block comes after SpecOmega here, yet ranks 21 and 22 sort Surtur before
			// SpecOmega's 27 and 28, because the numbers decide, not statement order.
			OrderOfDeviceType.Add(DeviceType.SurturBootloader, 22);

			OrderOfSupportedDevices.Add(typeof(SurturDeviceViewModel),                OrderOfDeviceType[DeviceType.Surtur]);
			OrderOfSupportedDevices.Add(typeof(SurturLedDeviceViewModel),             OrderOfDeviceType[DeviceType.SurturLed]);
			OrderOfSupportedDevices.Add(typeof(SurturBootloaderDeviceViewModel),      OrderOfDeviceType[DeviceType.SurturBootloader]);
			//DeviceType.Surtur

			//DeviceType.Snark
			//DeviceType.SnarkBootloader
			OrderOfDeviceType.Add(DeviceType.Snark, 29);
			OrderOfDeviceType.Add(DeviceType.SnarkBootloader, 30);

			OrderOfSupportedDevices.Add(typeof(SnarkLedDeviceViewModel),              OrderOfDeviceType[DeviceType.Snark]);
			OrderOfSupportedDevices.Add(typeof(SnarkBootloaderDeviceViewModel),       OrderOfDeviceType[DeviceType.SnarkBootloader]);
			//DeviceType.BarbudaSnark

			//DeviceType.Crystal
			//DeviceType.CrystalLed
			//DeviceType.CrystalBootloader
			OrderOfDeviceType.Add(DeviceType.Crystal, 23);
			OrderOfDeviceType.Add(DeviceType.CrystalLed, 23);
			OrderOfDeviceType.Add(DeviceType.CrystalBootloader, 24);

			OrderOfSupportedDevices.Add(typeof(CrystalDeviceViewModel),               OrderOfDeviceType[DeviceType.Crystal]);
			OrderOfSupportedDevices.Add(typeof(CrystalLedDeviceViewModel),            OrderOfDeviceType[DeviceType.CrystalLed]);
			OrderOfSupportedDevices.Add(typeof(CrystalBootloaderDeviceViewModel),     OrderOfDeviceType[DeviceType.CrystalBootloader]);
			//DeviceType.Crystal

			//DeviceType.Barbuda
			//DeviceType.BarbudaLed
			//DeviceType.BarbudaBootloader
			OrderOfDeviceType.Add(DeviceType.Barbuda, 25);
			OrderOfDeviceType.Add(DeviceType.BarbudaLed, 25);
			OrderOfDeviceType.Add(DeviceType.BarbudaBootloader, 26);

			OrderOfSupportedDevices.Add(typeof(BarbudaDeviceViewModel),               OrderOfDeviceType[DeviceType.Barbuda]);
			OrderOfSupportedDevices.Add(typeof(BarbudaLedDeviceViewModel),            OrderOfDeviceType[DeviceType.BarbudaLed]);
			OrderOfSupportedDevices.Add(typeof(BarbudaBootloaderDeviceViewModel),     OrderOfDeviceType[DeviceType.BarbudaBootloader]);
			//DeviceType.Barbuda


			//DeviceType.Antigua
			//DeviceType.AntiguaBootloader

			OrderOfDeviceType.Add(DeviceType.Antigua, 31);
			OrderOfDeviceType.Add(DeviceType.AntiguaBootloader, 32);

			OrderOfSupportedDevices.Add(typeof(AntiguaLedDeviceViewModel),            OrderOfDeviceType[DeviceType.Antigua]);
			OrderOfSupportedDevices.Add(typeof(AntiguaBootloaderDeviceViewModel),     OrderOfDeviceType[DeviceType.AntiguaBootloader]);
			//DeviceType.Antigua

			#endregion
		}

		/// <summary>
		/// Gives the index that Compare expects. A device implementing ICustomDeviceOrderIndex
		/// supplies its own value from MaxValue, even if its type is listed; any other device gets
		/// its type's list position. An unlisted type throws, so this method never returns -1.
		/// </summary>
		public static int GetDeviceOrderIndex(DeviceViewModelBase device)
		{
			var customOrderIndexProvider = device as ICustomDeviceOrderIndex;
			if (customOrderIndexProvider != null)
			{
				return customOrderIndexProvider.GetOrderIndex(MaxValue);
			}
			// GetType gives the runtime type and IndexOf needs an exact match, so a subclass of a
			// listed type is not found. A null device throws NullReferenceException here.
			var deviceType = device.GetType();
			int orderIndex = ListOfSupportedDevices.IndexOf(deviceType);
			if (orderIndex == -1)
			{
				throw new System.ArgumentException("Device is not in list");
			}
			return orderIndex;
		}

		/// <summary>
		/// Returns a negative, zero or positive value for two order indices, such as
		/// UniqueIdentifier.Order values.
		/// </summary>
		public static int Compare(int orderA, int orderB)
		{
			// -1 sorts before everything. A is checked first, so Compare(-1, -1) returns -1, not
			// 0.
			if (orderA == -1)
			{
				return -1;
			}
			else if (orderB == -1)
			{
				return 1;
			}
			// Indices outside the list have no rank, so they are compared as numbers. For example,
			// Compare(3, MaxValue + 2) returns -1, which places listed types before custom-indexed
			// devices.
			if (orderA >= MaxValue || orderB >= MaxValue)
			{
				return orderA.CompareTo(orderB);
			}
			else
			{
				// Both values are list positions here. A value outside 0 to 44 throws
				// ArgumentOutOfRangeException, and a type with no rank entry throws
				// KeyNotFoundException.
				var deviceTypeA = ListOfSupportedDevices[orderA];
				var deviceTypeB = ListOfSupportedDevices[orderB];
				return OrderOfSupportedDevices[deviceTypeA].CompareTo(OrderOfSupportedDevices[deviceTypeB]);
			}
		}

		/// <summary>
		/// DeviceTypeDetector maps the identification data to a DeviceType, and its rank is
		/// returned. A type with no entry yields 0, the same rank as CpuId.
		/// </summary>
		public static int GetOrderByType(DeviceDistinguishInfo deviceInfo)
		{
			var type = DeviceTypeDetector.GetDeviceType(deviceInfo);

			return OrderOfDeviceType.ContainsKey(type) ? OrderOfDeviceType[type] : 0;
		}

	}
}
