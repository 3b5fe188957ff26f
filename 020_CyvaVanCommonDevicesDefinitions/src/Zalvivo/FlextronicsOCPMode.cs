using System;

namespace CyvaVan.Common.DevicesDefinitions.Zalvivo
{
    /// <summary>
    /// Explicit values start at 1, so default(FlextronicsOCPMode), which is 0, is neither SingleRail
    /// nor MultiRail.
    /// </summary>
    [Serializable()]
    public enum FlextronicsOCPMode
    {
        SingleRail = 0x01,
        MultiRail = 0x02
    }
}
