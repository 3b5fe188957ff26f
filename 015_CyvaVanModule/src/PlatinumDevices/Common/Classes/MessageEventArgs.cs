using CyvaVan.Module.PlatinumDevices.Common.Enums;
using System;

namespace CyvaVan.Module.PlatinumDevices.Common.Classes
{
    /// <summary>
    /// Message event arguments
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>
        /// The level.
        /// </value>
        public MessageLevel Level { get; set; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageEventArgs"/> class.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="message">The message.</param>
        public MessageEventArgs(MessageLevel level, string message)
        {
            // The values are stored as given; neither argument is checked, so the message may be
            // null.
            Level = level;
            Message = message;
        }
    }
}
