namespace CyvaVan.Common.Shared.DevicesData
{
    using System;

    /// <summary>
    /// Base component exception.
    /// </summary>
    public class ComponentException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentException" /> class.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public ComponentException(Exception ex)
            : base("Component crashes. Error: " + ex.Message, ex)
        {
        }
    }
}
