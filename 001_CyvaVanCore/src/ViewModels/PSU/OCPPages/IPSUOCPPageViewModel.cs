/*
 * Pairs a settable OCP flag with a read-only PSUOCPPageInstance key that identifies the page.
 */
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Core.ViewModels.PSU.OCPPages
{
    public interface IPSUOCPPageViewModel
    {
        bool OCPEnabled { get; set; }

        PSUOCPPageInstance InstanceKey { get; }
    }
}
