/*
 * Fan device contract that adds one all-fans command to the shared device and disposal members.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using System;

namespace CyvaVan.Module.ProDevices.Common.FanDevice
{
    internal interface IProFanDevice : IProDevice, IDisposable
    {
        void SetAllFans100Percents();
    }
}
