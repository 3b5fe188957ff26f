using System;
using System.Collections.Generic;

namespace CyvaVan.Common
{
    /// <summary>
    /// Collects the exceptions of several device passes (see DeviceAcceptHelper) and throws them
    /// together once all passes have ended. Append may be called from several tasks at once.
    /// </summary>
    public class AggregateExceptionBuilder
    {
        private readonly List<Exception> exceptions = new List<Exception>();

        public AggregateExceptionBuilder()
        {
        }

        public AggregateExceptionBuilder(List<Exception> exceptions)
        {
            Append(exceptions);
        }

        public void Append(List<Exception> list)
        {
            if (list == null)
            {
                return;
            }
            lock (exceptions)
            {
                exceptions.AddRange(list);
            }
        }

        public void ThrowIfExists()
        {
            lock (exceptions)
            {
                if (exceptions.Count > 0)
                {
                    throw new AggregateException(exceptions);
                }
            }
        }
    }
}
