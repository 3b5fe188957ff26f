/*
 * Serializable settings holding an ignore flag and a list of warning identifiers; the constructor
 * starts the list empty, not null.
 */
using System;
using System.Collections.Generic;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class BarbudaAntiguaWarningSettings
    {
        public BarbudaAntiguaWarningSettings()
        {
            WarningIdentifiers = new List<string>();
        }

        public bool IgnoreWarning { get; set; }

        public List<string> WarningIdentifiers { get; set; }
    }
}
