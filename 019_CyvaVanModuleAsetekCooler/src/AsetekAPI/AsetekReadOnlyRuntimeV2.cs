/*
 * Represents a one-byte message that carries only its command byte; the parsing constructor just
 * verifies that byte and keeps nothing else.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekAPI
{
    using System;

    class AsetekReadOnlyRuntimeV2
    {
        private static readonly byte command = 0x20;

        internal byte Command
        {
            get
            {
                return command;
            }
        }

        internal AsetekReadOnlyRuntimeV2()
        {
        }

        internal AsetekReadOnlyRuntimeV2(Byte[] data)
        {
            // Bytes after the first are never read, so any payload length is accepted.
            if (data[0] != AsetekReadOnlyRuntimeV2.command)
            {
                throw new InvalidOperationException();
            }
        }

        internal Byte[] ToByteArray()
        {
            Byte[] data = new Byte[]
            {
                this.Command,
            };

            return data;
        }
    }
}
