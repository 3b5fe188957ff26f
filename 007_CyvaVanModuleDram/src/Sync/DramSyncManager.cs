/*
 * Holds sync groups of DramLedDeviceBase modules, each a DramSyncState that starts its own timer
 * when SetupSync creates it. SetupSync does not remove the modules from other groups. ClearModules
 * does that, then drops and disposes any state left empty. StopSync disposes and empties the list.
 */
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings.Led;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace CyvaVan.Module.Dram.Sync
{
    internal class DramSyncManager : IDisposable
    {
        private List<DramSyncState> states = new List<DramSyncState>();

        public void SetupSync(int timing, DramLedSyncDelay delay, IEnumerable<DramLedDeviceBase> modules)
        {
            states.Add(new DramSyncState(timing, delay, modules));
        }

        public void StopSync()
        {
            foreach(var state in states.ToList())
            {
                state.Dispose();
            }
            states.Clear();
        }

        public void ClearModules(IEnumerable<DramLedDeviceBase> modules)
        {
            try
            {
                // The loop runs over a copy because states.Remove inside it would otherwise
                // invalidate the enumerator.
                foreach (var state in states.ToList())
                {
                    if (!state.ClearModules(modules))
                    {
                        states.Remove(state);
                        state.Dispose();
                    }
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// This leaves the disposed states in the list.
        /// </summary>
        public void Dispose()
        {
            foreach(var state in states)
            {
                state.Dispose();
            }
        }
    }


}
