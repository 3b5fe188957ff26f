/*
 * Serializable settings holding a built-in flag and a string key.
 */
using System;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class CaseImageSettings
    {
        public bool IsBuiltIn { get; set; }
        public string Key { get; set; }
    }
}
