/*
 * Keeps a list of sync states, one for each group of DramRgbProLedDevice modules that SetupSync is
 * given. Before a new group is made, the given modules are removed from every existing state, and
 * any state whose ClearModules returns false is dropped and disposed. The per-module calls find
 * the first state that reports it contains the module and forward to it, and they do nothing when
 * no state does. StopSync disposes and forgets all states, while Dispose only disposes them.
 */
using CyvaVan.Common.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace CyvaVan.Module.Dram.Sync
{
    internal class DramRgbProSyncManager : IDisposable
    {
        private List<DramRgbProSyncState> states = new List<DramRgbProSyncState>();

        public DramRgbProSyncState SetupSync(IEnumerable<DramRgbProLedDevice> modules)
        {
            // This must run before the new state is added, or the new state would itself be
            // stripped of the modules it was just given.
            ClearModules(modules);
            var state = new DramRgbProSyncState(modules);
            states.Add(state);
            return state;
        }

        public void StopSync()
        {
            try
            {
                foreach (var state in states.ToList())
                {
                    state.Dispose();
                }
                states.Clear();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        
        public void Pause(DramRgbProLedDevice module)
        {
            // Only the first matching state is used, so a module held by two states is paused in
            // one of them.
            var state = states.FirstOrDefault(s => s.ContainsModule(module));
            if(state != null)
            {
                state.PauseModule(module);
            }
        }

        public async Task Resume(DramRgbProLedDevice module)
        {
            var state = states.FirstOrDefault(s => s.ContainsModule(module));
            if (state != null)
            {
                await state.StartModule(module);
            }
        }

        /// <summary>
        /// The offset is applied to the whole state that holds the module, because the state call
        /// takes no module argument.
        /// </summary>
        public void SetSyncOffset(DramRgbProLedDevice module, long offset)
        {
            if(module != null)
            {
                var state = states.FirstOrDefault(s => s.ContainsModule(module));
                if(state != null)
                {
                    state.SetSyncOffset(offset);
                }
            }
        }

        /// <summary>
        /// As with SetSyncOffset, the data goes to the whole group that holds the module, not to
        /// the module alone.
        /// </summary>
        public void TriggerAction(DramRgbProLedDevice module, byte[] data)
        {
            if(module != null)
            {
                var state = states.FirstOrDefault(s => s.ContainsModule(module));
                if(state != null)
                {
                    state.TriggerAction(data);
                }
            }
        }

        public void UpdateExternalTemperature(DramRgbProLedDevice module, int value)
        {
            if(module != null)
            {
                var state = states.FirstOrDefault(s => s.ContainsModule(module));
                if(state != null)
                {
                    state.UpdateExternalTemperature(value);
                }
            }
        }

        /// <summary>
        /// Unlike StopSync, this leaves the disposed states in the list and lets exceptions
        /// propagate.
        /// </summary>
        public void Dispose()
        {
            foreach (var state in states.ToList())
            {
                state.Dispose();
            }
        }    

        private void ClearModules(IEnumerable<DramRgbProLedDevice> modules)
        {
            try
            {
                // The loop runs over a copy because states.Remove inside it would otherwise
                // invalidate the enumerator.
                foreach (var state in states.ToList())
                {
                    if(!state.ClearModules(modules))
                    {
                        states.Remove(state);
                        state.Dispose();
                    }
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
