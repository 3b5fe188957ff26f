/*
 * Supplies the pipe name that this service's pipe server uses.
 */
using CyvaVan.Common.Connection;

namespace CyvaVan.Service.DisplayAdapter
{
    public class PipeServer : PipeServerBase
    {
        public PipeServer() : base(null)
        {
        }

        protected override string PipeName => "CLinkPipeService.DisplayAdapter";
    }
}
