/*
 * Service base that creates its logger the first time Logger is read and reuses that logger
 * afterwards.
 */
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;

namespace CyvaVan.LinkService.Service.Base
{
    public abstract class LoggerServiceBase : ServiceBaseEx
    {
        private ILog logger;

        public ILog Logger
        {
            get
            {
                if (logger == null)
                {
                    // LoggerServiceBase is the type argument here, so subclasses get a logger
                    // created for the base type rather than for themselves.
                    logger = this.CreateLogger<LoggerServiceBase>();
                }

                return logger;
            }
        }
    }
}
