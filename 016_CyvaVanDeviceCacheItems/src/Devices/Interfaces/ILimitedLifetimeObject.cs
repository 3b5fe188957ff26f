/*
 * Contract exposing a DateTime limit and a MarkAlive call for objects with a bounded lifetime.
 */
namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    using System;

    public interface ILimitedLifetimeObject
    {
        DateTime LifeLimit { get; }
        void MarkAlive();
    }
}
