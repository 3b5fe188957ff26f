/*
 * Gives each power supply tile a position from a fixed list of page types, for ordering tiles.
 */
namespace CyvaVan.Core.ViewModels.PSU
{
    using System;
    using System.Collections.Generic;
    using CyvaVan.Core.ViewModels.PSU.OCPPages;

    public static class PSUPagesOrderDefinitions
    {
        private static readonly List<Type> Order = new List<Type>
        {
            typeof(PSUMainPageViewModel),
            typeof(PSUOutputPageViewModel),
            typeof(PSUTempAndFanPageViewModel),
            typeof(FlextronicsCommonOCPPageViewModel),
            typeof(FlextronicsOCPPageViewModel),
            typeof(PowerSupplyUnitOCPPageViewModel),
        };

        public static int GetDeviceOrderIndex(IPSUTileViewModel device)
        {
            Type pageType = device.GetType();
            // Matches the exact runtime type only. A subclass or an unlisted type gets -1.
            return Order.IndexOf(pageType);
        }
    }
}
