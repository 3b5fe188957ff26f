namespace CyvaVan.Module.ProDevices.Antigua
{
    using System;
    using System.Linq;

    using Microsoft.Win32;

    /// <summary>
    /// Helper class to get the Antigua model
    /// </summary>
    internal class AntiquaModelHelper
    {
        /// <summary>
        /// The registry path to the SystemSKU
        /// </summary>
        private const string SKURegistryPath = @"HARDWARE\DESCRIPTION\System\BIOS";

        /// <summary>
        /// The Chronos SKU
        /// </summary>
        private const string ChronosSKU = "CHRONOS";

        /// <summary>
        /// The Prime SKU
        /// </summary>
        private const string PrimeSKU = "PRIME";

        /// <summary>
        /// Returns the specific Anitgua model type based on SKU
        /// </summary>
        /// <returns>the <see cref="AntiquaModel"/></returns>
        internal static AntiquaModel GetModel()
        {
            string sku = GetSKURegistry();
            // Chronos is checked before Prime, so a SKU that contains both strings resolves to
            // Chronos. The match is a substring test on the upper-cased SKU.
            if (sku.Contains(ChronosSKU))
            {
                return AntiquaModel.Chronos;
            }
            else if (sku.Contains(PrimeSKU))
            {
                return AntiquaModel.Prime;
            }

            // An empty SKU, meaning the key or value is missing or unreadable, also lands here.
            return AntiquaModel.LightingNodePro;
        }

        /// <summary>
        /// Get the registry subkey for the SystemSKU
        /// </summary>
        /// <returns>The SKU as <see cref="string"/>.</returns>
        private static string GetSKURegistry()
        {
            string sku = string.Empty;

            try
            {
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(SKURegistryPath))
                {
                    // If the registry key exists
                    if (rk != null)
                    {
                        // A missing SystemSKU value makes GetValue return null, and ToString then
                        // throws. The catch below turns that into an empty string.
                        sku = rk.GetValue("SystemSKU").ToString().ToUpperInvariant();
                    }
                }
            }
            catch
            {
                // Ignored
                sku = string.Empty;
            }

            return sku;
        }
    }
}
