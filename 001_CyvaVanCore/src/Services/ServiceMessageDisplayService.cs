/*
 * Turns string messages from the data service into localized notifications shown through the
 * dialog service, mapping each known message to a resource key.
 */
using System;
using CyvaVan.Common.Shared.Logger;

namespace CyvaVan.Core.Services
{
	public class ServiceMessageDisplayService
	{
		private readonly IAppCommonServices services;

		public ServiceMessageDisplayService(IAppCommonServices appCommonServices)
		{
			this.services = appCommonServices;
			services.DataService.MessageToShow.Subscribe(this.OnShowMessage);
		}

		private void OnShowMessage(string message)
		{
			// A null message shows nothing.
			if (message == null)
			{
				return;
			}

			switch (message)
			{
				case "NeedReboot":
					services.DialogService.ShowNotification("InfoMessage.NeedToReboot");
					break;

				case "SuccessAsetekStore":
					services.DialogService.ShowNotification("Devices.SuccessStoreSettings");
					break;

				case "FailAsetekStore":
					services.DialogService.ShowNotification("Devices.FailStoreSettings");
					break;

				// Any unrecognized message shows the same reboot notice as "NeedReboot".
				default:
					services.DialogService.ShowNotification("InfoMessage.NeedToReboot");
					break;
			}
		}
	}
}
