/*
 * Serializes a run of LED colors as a three-byte header (start index, length, color type) followed
 * by the raw color bytes.
 */
namespace CyvaVan.Module.ProDevices.Common
{
    internal class ProDeviceLedCommand
    {
        public ProDeviceLedCommand(ProDeviceLedColorType colorType )
        {
            IndexStart = 0;
            ColorType = colorType;
        }

        public byte IndexStart { get; set; }
        public byte Length { get; set; }

        public ProDeviceLedColorType ColorType { get; set; }

        public byte[] ColorMatrix { get; set; }

        public byte[] ToByteArray()
        {
            // A null matrix is replaced by an empty array and stored back, so the property is not
            // null afterwards.
            ColorMatrix = ColorMatrix ?? new byte[0];

            byte[] buf = new byte[ColorMatrix.Length + 3];

            int current = 0;

            buf[current++] = IndexStart;
            buf[current++] = Length;
            buf[current++] = (byte)ColorType;

            // Copies only Length bytes, so Length must not exceed ColorMatrix.Length. When the
            // matrix is longer, the output bytes past Length stay zero.
            for( int i = 0; i < Length; i++ )
            {
                buf[current++] = ColorMatrix[i];
            }

            return buf;
        }
    }
}
