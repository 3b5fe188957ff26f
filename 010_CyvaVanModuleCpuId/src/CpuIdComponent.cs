/*
 * Gathers sensor readings from the shared SDK in CpuIdRemoteProvider.Sdk and hands them to a
 * sensor visitor. On each accept it refreshes the SDK, turns every device index into a CpuIdDevice
 * and asks each to append its entries to a reused buffer. Only devices that produced more than one
 * entry are kept. When the SDK is null, the visitor is never called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CyvaVan.Module.Common;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.CpuId;

namespace CyvaVan.Module.CpuId
{
	public class CpuIdComponent : BaseComponent, ICpuIdComponent, IDisposable
	{
		public CpuIdComponent()
		{
			if (CpuIdRemoteProvider.Sdk != null)
			{
				CpuIdRemoteProvider.Sdk.RefreshInformation();
			}
		}

		public void Dispose()
		{
			// Nothing to dispose.
		}

		protected override async Task InternalAccept(ISensorVisitor visitor)
		{
			VisitSystemInfo(visitor);

			await CompletedTask.Empty;
		}

		private void VisitSystemInfo(ISensorVisitor visitor)
		{
			if (CpuIdRemoteProvider.Sdk != null)
			{
				// Refreshing here, and not only in the constructor, keeps the readings current on
				// every accept.
				CpuIdRemoteProvider.Sdk.RefreshInformation();
				visitor.Visit(this.CollectDeviceData().ToArray());
			}
		}

		private IEnumerable<CpuIdDevice> EnumerateDevices()
		{
			if (CpuIdRemoteProvider.Sdk != null)
			{
				int nDev = CpuIdRemoteProvider.Sdk.GetNumberOfDevices();

				if (!CpuIdRemoteProvider.Sdk.IsDefined(nDev))
				{
					// An undefined count becomes zero, so Enumerable.Range yields no devices
					// instead of using that value.
					nDev = 0;
				}

				return Enumerable.Range(0, nDev).Select(i => new CpuIdDevice(CpuIdRemoteProvider.Sdk, i));
			}

			return new CpuIdDevice[0];
		}

		private List<DeviceCommunicationData> CollectDeviceData()
		{
			List<DeviceCommunicationData> dataCollection = new List<DeviceCommunicationData>();
			List<DeviceCommunicationData> devData = new List<DeviceCommunicationData>();

			foreach (var dev in EnumerateDevices())
			{
				// The buffer is shared across devices, so it must be emptied before each device
				// writes to it.
				devData.Clear();
				dev.CollectData(devData);

				// A device always writes its name entry first, so a count of one means it has no
				// sensor readings and is dropped.
				if (devData.Count > 1)
				{
					dataCollection.AddRange(devData);
				}
			}

			return dataCollection;
		}
	}
}
