/*
 * Writes configuration settings to a device over one communication handle: page selection, fan
 * power and mode, 12V output over-current limit and protection, output over-voltage limit, and OCP
 * mode. Settings that belong to a page or a 12V output first select that page or output index
 * through the helper, and only then write the value. Callers therefore don't pick the target
 * separately. Most byte writes go through the verifying write call.
 */
using System;
using System.Threading.Tasks;
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Devices.Zalvivo.Core;
using CyvaVan.Devices.Zalvivo.Interface;

namespace CyvaVan.Devices.Zalvivo.Zalvivo
{
    public class ZalvivoControllerWriter : IControllerWriter
    {
        public const int MaxOverCurrentFaultLimit = 40;
        public const int MinOverCurrentFaultLimit = 20;

        /// <summary>
        /// Built on the same handle, so page and index selection share the connection used by the
        /// writes below.
        /// </summary>
        private readonly ZalvivoCommon helper;
        private readonly ICommunicationHandle handle;

        public ZalvivoControllerWriter(ICommunicationHandle handle)
        {
            this.handle = handle;
            this.helper = new ZalvivoCommon(handle);
        }


        public async Task SetPage( FlextronicsPageType page )
        {
            await helper.DoSetPage( page );
        }


        public async Task SetFanPower( byte value )
        {
            await ZalvivoCommandHandler.WriteVerifyByteValue( handle, ZalvivoCommandCode.FAN_COMMAND_1, value );
        }

        public async Task SetFanMode( FlextronicsNativeFanModeType mode )
        {
            await ZalvivoCommandHandler.WriteVerifyByteValue( handle, ZalvivoCommandCode.FAN_INDEX, mode.ToByte() );
        }

        /// <summary>
        /// Order is select index, write limit, then enable protection, so setting a limit also
        /// switches protection on for that output.
        /// </summary>
        public async Task Set12VOutputOverCurrentLimit( byte index, int value )
        {
            await helper.DoSetOutput12VIndex( index );
            await ZalvivoCommandHandler.WriteOutput12VOverCurrentFaultValue( handle, ZalvivoCommandCode.MFR_12V_IOUT_OC_FAULT_LIMIT, value );
            await DoSet12VOutputOverCurrentPotectionEnabled( index, true );
        }

        public async Task Set12VOutputOverCurrentPotectionEnabled( byte index, bool enabled )
        {
            await DoSet12VOutputOverCurrentPotectionEnabled( index, enabled );
        }

        /// <summary>
        /// The integer limit is sent through the float write path after the page is selected.
        /// </summary>
        public async Task SetOutputOverVoltageLimit( FlextronicsPageType page, int value )
        {
            await helper.DoSetPage( page );
            await ZalvivoCommandHandler.WriteFloatValue( handle, ZalvivoCommandCode.VOUT_OV_FAULT_LIMIT, value );
        }

        /// <summary>
        /// Reselects the index itself so it also works when called on its own. Enabled writes 0x01
        /// and disabled writes 0xFE.
        /// </summary>
        private async Task DoSet12VOutputOverCurrentPotectionEnabled( byte index, bool enabled )
        {
            await helper.DoSetOutput12VIndex( index );
            await ZalvivoCommandHandler.WriteVerifyByteValue( handle, ZalvivoCommandCode.MFR_12V_IOUT_OC_FAULT_ENABLED,
                ( byte )( ( enabled == true ) ? 0x01 : 0xFE ) );

        }

        /// <summary>
        /// The mode is sent as its underlying byte value, with no conversion.
        /// </summary>
        public async Task SetOCPMode( FlextronicsOCPMode mode )
        {
            await ZalvivoCommandHandler.WriteVerifyByteValue( handle, ZalvivoCommandCode.MFR_12V_OCP_MODE, ( byte )mode );
        }
    }
}
