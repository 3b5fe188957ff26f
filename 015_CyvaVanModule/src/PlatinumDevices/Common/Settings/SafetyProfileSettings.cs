/*
 * Holds four byte values for a safety profile. Clone copies all four into a new instance, and
 * IsEmpty is true only when all four are zero.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Settings {
    using System;

    internal class SafetyProfileSettings {

        #region Public Properties

        public Byte Tmax { get; set; }

        public Byte Trampstart { get; set; }


        public Byte Tactivate { get; set; }


        public Byte Tdeactivate { get; set; }

        #endregion

        #region Public Methods

        public SafetyProfileSettings Clone() {
            return new SafetyProfileSettings {
                Tmax = Tmax,
                Trampstart = Trampstart,
                Tactivate = Tactivate,
                Tdeactivate = Tdeactivate,
            };
        }

        public Boolean IsEmpty { get { return Tmax == 0 && Trampstart == 0 && Tactivate == 0 && Tdeactivate == 0; } }

        #endregion
    }
}
