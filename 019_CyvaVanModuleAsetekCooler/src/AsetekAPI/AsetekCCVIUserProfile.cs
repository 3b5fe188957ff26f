/*
 * Holds a fixed 14-byte message: a leading command byte, a startup profile byte, then six
 * temperature bytes and six fan bytes. The byte-array constructor parses such a message and
 * ToByteArray rebuilds it in the same order, so a parsed instance serializes back to the bytes it
 * was read from.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekAPI
{
    using System;

    class AsetekCCVIUserProfile
    {
        /// <summary>
        /// Leading byte that marks this message; the parsing constructor rejects any other first
        /// byte.
        /// </summary>
        private static readonly byte command = 0x11;

        internal byte Command
        {
            get
            {
                return command;
            }
        }

        public Byte StartupProfile { get; set; }
        public Byte[] SPTemp { get; set; }
        public Byte[] SPFan { get; set; }

        internal AsetekCCVIUserProfile()
        {
            this.SPTemp = new Byte[6];
            this.SPFan = new Byte[6];
        }

        internal AsetekCCVIUserProfile(Byte[] data)
        {
            // Needs at least 14 bytes; a shorter array passes this check but throws
            // IndexOutOfRangeException on the indexing below.
            if (data[0] != AsetekCCVIUserProfile.command)
            {
                throw new InvalidOperationException();
            }

            this.StartupProfile = data[1];
            this.SPTemp = new Byte[] { data[2], data[3], data[4], data[5], data[6], data[7] };
            this.SPFan = new Byte[] { data[8], data[9], data[10], data[11], data[12], data[13] };
        }

        virtual internal byte[] ToByteArray()
        {
            Byte[] data = new Byte[]
            {
                this.Command,
                this.StartupProfile,
                this.GetValue(this.SPTemp, 0),
                this.GetValue(this.SPTemp, 1),
                this.GetValue(this.SPTemp, 2),
                this.GetValue(this.SPTemp, 3),
                this.GetValue(this.SPTemp, 4),
                this.GetValue(this.SPTemp, 5),
                this.GetValue(this.SPFan, 0),
                this.GetValue(this.SPFan, 1),
                this.GetValue(this.SPFan, 2),
                this.GetValue(this.SPFan, 3),
                this.GetValue(this.SPFan, 4),
                this.GetValue(this.SPFan, 5),
            };

            return data;
        }

        /// <summary>
        /// Returns 0 when the array is null or too short, so ToByteArray always yields 14 bytes;
        /// for example SPTemp of {30, 40} is written as 30, 40, 0, 0, 0, 0.
        /// </summary>
        private Byte GetValue(Byte[] data, int position)
        {
            if (data == null || data.Length <= position)
            {
                return 0;
            }

            return data[position];
        }
    }
}
