using Microsoft.Win32;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Enums;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler
{
    /// <summary>
    /// The cooler is built into complete systems; which model it is follows from the system's SKU
    /// in the BIOS description. A SKU naming a "PRO" system gives the Pro model, anything else
    /// (or no SKU) the normal one.
    /// </summary>
    internal static class CujoModelHelper
    {
        private const string SKURegistryPath = @"HARDWARE\DESCRIPTION\System\BIOS";
        private const string ProSKUMark = "PRO";

        public static CujoModel GetModel()
        {
            return GetSKURegistry().Contains(ProSKUMark) ? CujoModel.Pro : CujoModel.Normal;
        }

        private static string GetSKURegistry()
        {
            var skuReg = string.Empty;

            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(SKURegistryPath, false))
                {
                    if (key != null)
                    {
                        skuReg = key.GetValue("SystemSKU").ToString().ToUpperInvariant();
                    }
                }
            }
            catch
            {
                skuReg = string.Empty;
            }

            return skuReg;
        }
    }
}
