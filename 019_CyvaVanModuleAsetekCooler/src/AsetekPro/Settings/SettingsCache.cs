/*
 * Holds the live cooling and LED settings and detects whether they have changed. Callers edit the
 * objects returned by CoolingSettings and LedSettings in place. Switching to comparing mode takes
 * snapshot clones, and IsShouldBeStored then reports whether either live object differs from its
 * snapshot.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekPro.Settings
{
    internal class SettingsCache
    {
        public SettingsCacheState State { get; private set; }

        private AsetekCoolerProCoolingSettings coolingSettingsCache;

        private AsetekCoolerProCoolingSettings coolingSettings;

        public AsetekCoolerProCoolingSettings CoolingSettings
        {
            get { return coolingSettings; }
            private set { coolingSettings = value; }
        }

        private AsetekCoolerProLedSettings ledSettingsCache;

        private AsetekCoolerProLedSettings ledSettings;

        public AsetekCoolerProLedSettings LedSettings
        {
            get { return ledSettings; }
            private set { ledSettings = value; }
        }

        internal SettingsCache()
        {
            this.State = SettingsCacheState.PreCaching;
            this.coolingSettings = new AsetekCoolerProCoolingSettings();
            this.ledSettings = new AsetekCoolerProLedSettings();
        }

        public void SwitchToComparingMode()
        {
            // The snapshot is taken only on the change from PreCaching to Comparing. Calling this
            // again while comparing keeps the earlier snapshot.
            if (this.State == SettingsCacheState.PreCaching)
            {
                this.coolingSettingsCache = this.coolingSettings.Clone();
                this.ledSettingsCache = this.ledSettings.Clone();
                this.State = SettingsCacheState.Comparing;
            }
        }

        public void SwitchToPreCachingMode()
        {
            if (this.State == SettingsCacheState.Comparing)
            {
                // Only the state changes here. The old snapshot stays until the next switch to
                // comparing replaces it.
                this.State = SettingsCacheState.PreCaching;
            }
        }

        public bool IsShouldBeStored()
        {
            bool res = false;
            if (this.State == SettingsCacheState.Comparing)
            {
                // The non-short-circuit | evaluates both comparisons. In PreCaching the result is
                // always false.
                res = !this.coolingSettingsCache.Equals(this.coolingSettings) |
                      !this.ledSettingsCache.Equals(this.ledSettings);
            }
            return res;
        }
    }
}
