/*
 * Drives one sync group. An interval timer fires every `timing` ms, and each tick walks the
 * modules in order, calling SyncLed on each and awaiting its Delay with index 1 so that modules
 * fire one step apart. This class owns the module list. Modules hands out copies so that a walk
 * survives ClearModules or Dispose running during its awaits. Dispose sets a flag, empties the
 * list and stops the timer.
 */
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings.Led;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace CyvaVan.Module.Dram.Sync
{
    internal class DramSyncState : IDisposable
    {
        private readonly IDisposable syncObject;
        private readonly DramLedSyncDelay delay;
        private readonly int timing;
        private bool isDisposed;
        private readonly List<DramLedDeviceBase> modules = new List<DramLedDeviceBase>();
        public List<DramLedDeviceBase> Modules => modules.ToList();

        internal DramSyncState(int timing, DramLedSyncDelay delay, IEnumerable<DramLedDeviceBase> modules)
        {
            this.syncObject = Observable.Interval(TimeSpan.FromMilliseconds(timing)).Subscribe(SyncAction);
            this.modules.AddRange(modules);
            this.delay = delay;
            this.timing = timing;
        }

        public bool ClearModules(IEnumerable<DramLedDeviceBase> anotherModules)
        {
            foreach(var module in anotherModules)
            {
                this.modules.Remove(module);
            }

            // This returns false once the group is empty, which tells the manager to drop and
            // dispose this state.
            return this.modules.Any();
        }

        public void Dispose()
        {
            this.isDisposed = true;
            this.modules.Clear();
            this.syncObject.Dispose();
        }

        /// <summary>
        /// Observable.Interval does not wait for this async void handler, so a walk longer than the
        /// interval can overlap the next tick's walk.
        /// </summary>
        private async void SyncAction(long t)
        {
            foreach(var module in Modules)
            {
                // The flag is checked before each module, so Dispose stops a walk in progress
                // between modules.
                if(this.isDisposed)
                    break;

                module.SyncLed();
                // Index 1 makes each wait a single step. For example, Short with timing 2000 and 5
                // modules waits min(150, 2000/5/8 = 50) = 50 ms between modules.
                await module.Delay(new DramSyncDelayParameters(delay, Modules.Count, 1, timing));             
            }
        }
    }
}
