/*
 * Translates caller-facing page and 12V output selections into device enum values and sends them
 * through ZalvivoCommandHandler over one shared communication handle. Each public method converts
 * its argument first, then awaits the matching command.
 */
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Devices.Zalvivo.Core;
using CyvaVan.Devices.Zalvivo.Interface;

namespace CyvaVan.Devices.Zalvivo.Zalvivo
{
    class ZalvivoCommon
    {
        private readonly ICommunicationHandle handle;

        public ZalvivoCommon(ICommunicationHandle handle)
        {
            this.handle = handle;
        }
        
        public async Task DoSetPage(FlextronicsPageType page)
        {
            await ZalvivoCommandHandler.SetPage(handle, ConvertToDevicePageType(page));
        }

        public async Task DoSetOutput12VIndex(byte index)
        {
            await ZalvivoCommandHandler.SetOutput12VIndex(handle, ConvertToDeviceOutput12VIndex(index));
        }

        /// <summary>
        /// The caller's index is taken as zero-based relative to PCIE1: index 0 yields PCIE1, and
        /// index 2 yields the enum value two above it. No range check is made, so large indexes may
        /// produce values outside the named members.
        /// </summary>
        private ZalvivoOutput12VIndex ConvertToDeviceOutput12VIndex(byte index)
        {
            var startBinding = (int)ZalvivoOutput12VIndex.PCIE1.ToByte();
            return (ZalvivoOutput12VIndex)(index + startBinding);
        }

        private static ZalvivoOutPage ConvertToDevicePageType(FlextronicsPageType page)
        {
            switch(page)
            {
                case FlextronicsPageType.Plus12V:
                    return ZalvivoOutPage.PLUS12V;
                case FlextronicsPageType.Plus5V:
                    return ZalvivoOutPage.PLUS5V;
                case FlextronicsPageType.Plus3Dot3V:
                    return ZalvivoOutPage.PLUS3V;
                case FlextronicsPageType.Minus12V:
                    return ZalvivoOutPage.MINUS12V;
                case FlextronicsPageType.Plus5Vsb:
                    return ZalvivoOutPage.PLUS5VSB;
                // Any page value not listed above falls back to the +12V page instead of failing.
                default:
                    return ZalvivoOutPage.PLUS12V;
            }
        }
    }
}
