/*
 * Picks the Kauai model from the machine's BIOS SKU, which is read from the local-machine registry
 * and uppercased. A SKU containing the first code gives Pennywise; otherwise one containing the
 * second gives Bradbury. Anything else, including an unreadable value, gives LightingNodeCORE.
 */
namespace CyvaVan.Module.ProDevices.Kauai
{
    using Microsoft.Win32;

    internal class KauaiModelHelper
    {
        #region Fields
        private const string SKURegistryPath = @"HARDWARE\DESCRIPTION\System\BIOS";
        private const string PennywiseSKU = "CS-903001";
        private const string BradburySKU = "CS-905";
        #endregion Fields
        internal static KauaiModel GetModel()
        {
            var sku = GetSKURegistry();

            // Matching is by substring and Pennywise is tested first, so a SKU that contains both
            // codes counts as Pennywise.
            if (sku.Contains(PennywiseSKU))
            {
                return KauaiModel.VengeancePCPennywise;
            }
            else if (sku.Contains(BradburySKU))
            {
                return KauaiModel.VengeancePCBradbury;
            }
            else
            {
                return KauaiModel.LightingNodeCORE;
            }
        }

        private static string GetSKURegistry()
        {
            var skuReg = string.Empty;

            // A missing key leaves the empty string. A missing value or any exception while
            // reading is caught and also ends in the empty string, which matches neither code.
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
