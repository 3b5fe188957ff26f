using System;

namespace CyvaVan.Common.DevicesDefinitions.Zalvivo
{
    /// <summary>
    /// Explicit values start at 1, so default(ZalvivoOCPMode), which is 0, is neither SingleRail
    /// nor MultiRail.
    /// </summary>
    [Serializable()]
    public enum ZalvivoOCPMode
    {
        SingleRail = 0x01,
        MultiRail = 0x02
    }
}
