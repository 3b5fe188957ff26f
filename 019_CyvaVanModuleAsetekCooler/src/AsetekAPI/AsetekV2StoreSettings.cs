/*
 * Represents a one-byte message holding only its command byte; parsing only checks that the first
 * byte matches it.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekAPI
{
    using System;

    class AsetekV2StoreSettings
    {
        private static readonly byte command = 0x21;

        internal byte Command
        {
            get
            {
                return command;
            }
        }

        internal AsetekV2StoreSettings()
        {
        }

        internal AsetekV2StoreSettings(Byte[] data)
        {
            if (data[0] != AsetekV2StoreSettings.command)
            {
                throw new InvalidOperationException();
            }
        }

        internal Byte[] ToByteArray()
        {
            // There is no payload, so the serialized form is always exactly one byte.
            Byte[] data = new Byte[]
            {
                this.Command,
            };

            return data;
        }
    }
}
