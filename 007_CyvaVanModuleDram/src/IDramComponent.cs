using System;
using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.Module.Dram
{
    /// <summary>
    /// The memory-module component: reports timings (and, in full, module sensors and LEDs), takes
    /// DRAM control data, sets all module LEDs at once and reads group temperatures.
    /// </summary>
    public interface IDramComponent : IDeviceComponent, IDeviceControl, IControlLedComponent, IGroupsControlled, IDisposable
    {
    }
}
