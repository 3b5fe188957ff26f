/*
 * Warns the user when a newly added LED device reports a protocol version older than its device
 * type's current protocol. Subscribe listens for devices added to the pool. The first matching
 * device also starts a subscription to the shared communication data stream. Each data message
 * re-checks the pending devices, and once every pending device has a nonzero protocol, outdated
 * ones are summarised in a single dialog. The pending list is then cleared and the data
 * subscription is disposed until another device arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.BarbudaAntigua;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Antigua;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Jotun;
using CyvaVan.Core.ViewModels.ModalDialog;
using CyvaVan.Core.ViewModels.ProDevices.Crystal;
using CyvaVan.Core.ViewModels.ProDevices.Revenant;
using CyvaVan.Core.ViewModels.ProDevices.Snark;
using CyvaVan.Core.ViewModels.ProDevices.SpecOmega;
using CyvaVan.Core.ViewModels.ProDevices.Surtur;

namespace CyvaVan.Core.ViewModels.ProDevices
{
    internal class ProDeviceProtocolCheck
    {
        private IAppCommonServices appCommonServices;
        private DeviceViewModelsPool devicesPool;
        /// <summary>
        /// Subscription to the pool's OnAdded stream; it is kept for the lifetime of this object
        /// and never disposed here.
        /// </summary>
        private IDisposable deviceDataSubscription;
        /// <summary>
        /// Non-null only while some added devices still wait for their protocol check; the null
        /// test in HandleDeviceAdded relies on it being reset to null afterwards.
        /// </summary>
        private IDisposable protocolDataSubscription;
        /// <summary>
        /// Devices added since the last completed check; HandleData evaluates all of them together
        /// so that one dialog covers them all.
        /// </summary>
        private readonly List<BarbudaAntiguaLedDeviceViewModelBase> devicesToCheck = new List<BarbudaAntiguaLedDeviceViewModelBase>();

        /// <summary>
        /// Must be called before any device is added, since HandleDeviceAdded reads
        /// appCommonServices to open the data subscription.
        /// </summary>
        internal void Subscribe(IAppCommonServices appCommonServices, DeviceViewModelsPool devicesPool)
        {
            this.devicesPool = devicesPool;
            this.appCommonServices = appCommonServices;
            deviceDataSubscription = devicesPool.OnAdded.Subscribe(HandleDeviceAdded);
        }

        /// <summary>
        /// Devices of other view-model types are ignored and never cause a data subscription.
        /// </summary>
        private void HandleDeviceAdded(DeviceViewModelBase device)
        {
            if (device is BarbudaAntiguaLedDeviceViewModelBase)
            {
                devicesToCheck.Add(device as BarbudaAntiguaLedDeviceViewModelBase);
                // Guarding on null means several devices added before the next check share one
                // subscription rather than stacking handlers.
                if (protocolDataSubscription == null)
                {
                    protocolDataSubscription = appCommonServices.DataService.Data.Subscribe(HandleData);
                }
            }
        }

        /// <summary>
        /// Runs on every data message, but the check only takes effect once the protocol of every
        /// pending device is known.
        /// </summary>
        private void HandleData(DeviceCommunicationData data)
        {
            // A Protocol of 0 is treated as not yet reported, so the whole batch waits until no
            // device still has 0.
            if (devicesToCheck.All(d => d.Protocol != 0))
            {
                var antiguas = devicesToCheck.Where(d => d.Protocol < d.InstanceKey.DeviceTypeInfo.GetActualProtocol()).ToList();
                if (antiguas.Count() > 0)
                {
                    // The singular or plural message text is chosen from the number of outdated
                    // devices; for example, two outdated devices select MessagePlural.
                    var clarification = antiguas.Count() == 1 ? appCommonServices.StringProvider.GetString("BarbudaAntiguaOldProtocol.Message")
                                                              : appCommonServices.StringProvider.GetString("BarbudaAntiguaOldProtocol.MessagePlural");
                    // Counts are taken per concrete view-model type so that each device family is
                    // named once however many of its devices are outdated.
                    var antiguasCount = antiguas.OfType<AntiguaLedDeviceViewModel>().Count();
                    var barbudasCount = antiguas.OfType<BarbudaLedDeviceViewModel>().Count();
                    var jotunsCount = antiguas.OfType<JotunLedDeviceViewModel>().Count();
                    var revenantsCount = antiguas.OfType<RevenantLedDeviceViewModel>().Count();
                    var specOmegasCount = antiguas.OfType<SpecOmegaLedDeviceViewModel>().Count();
                    var surturCount = antiguas.OfType<SurturLedDeviceViewModel>().Count();
                    var snarkCount = antiguas.OfType<SnarkLedDeviceViewModel>().Count();
                    var crystalCount = antiguas.OfType<CrystalLedDeviceViewModel>().Count();

                    // Given one outdated Antigua and two outdated Crystals, this yields the
                    // Antigua and Crystal titles, which are joined as "Antigua title/Crystal
                    // title" and formatted into the message.
                    var names = GetNames(antiguasCount, barbudasCount, jotunsCount, revenantsCount, specOmegasCount, surturCount, snarkCount, crystalCount);
                    var vm = new BarbudaAntiguaMessageBoxViewModel(string.Format(clarification, string.Join("/", names)), appCommonServices.StringProvider.GetString("CheckUpdates.Title"));
                    // The dialog is shown through the application dispatcher with a synchronous
                    // Invoke, so this handler waits for that call to return before clearing state.
                    Application.Current.Dispatcher.Invoke(()=> appCommonServices.DialogService.ShowDialog(InfoMessageBoxViewModel.DialogKey, vm));
                }

                // Remove data subscription
                devicesToCheck.Clear();
                // Disposing and nulling lets the next added device open a fresh subscription and
                // start a new batch.
                if (protocolDataSubscription != null)
                {
                    protocolDataSubscription.Dispose();
                    protocolDataSubscription = null;
                }
            }
        }

        /// <summary>
        /// Returns localized family titles only for counts above zero, in the fixed order of the
        /// checks below, which differs from the parameter order for snarks and surturs.
        /// </summary>
        private IEnumerable<string> GetNames(int antiguas, int barbudas, int jotuns, int revenants, int specOmegas, int surturs, int snarks, int crystals)
        {
            if (antiguas > 0)
                yield return appCommonServices.StringProvider.GetString("Antigua.Title");
            if (barbudas > 0)
                yield return appCommonServices.StringProvider.GetString("Barbuda.Title");
            if (jotuns > 0)
                yield return appCommonServices.StringProvider.GetString("Jotun.Title");
            if (revenants > 0)
                yield return appCommonServices.StringProvider.GetString("Revenant.Title");
            if (specOmegas > 0)
                yield return appCommonServices.StringProvider.GetString("SpecOmega.Title");
            if (snarks > 0)
                yield return appCommonServices.StringProvider.GetString("Snark.Title");
            if (surturs > 0)
                yield return appCommonServices.StringProvider.GetString("Surtur.Title");
            if (crystals > 0)
                yield return appCommonServices.StringProvider.GetString("Crystal.Title");
        }
    }
}
