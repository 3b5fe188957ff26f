/*
 * Component whose Accept only waits the configured number of milliseconds and never calls the
 * visitor.
 */
using System;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.Service.Common.Components
{
    public class PauseComponent : IDeviceComponent
    {
        public PauseComponent(int pause)
        {
            // A value of -1 gives an infinite wait in Task.Delay, and other negatives make it
            // throw.
            DelayLength = TimeSpan.FromMilliseconds(pause);
        }

        public TimeSpan DelayLength { get; private set; }

        public async Task Accept(ISensorVisitor visitor)
        {
            await Task.Delay(DelayLength);
        }  
    }
}
