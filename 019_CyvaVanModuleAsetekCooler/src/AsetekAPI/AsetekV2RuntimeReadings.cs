/*
 * Extends the V1 readings layout with an external temperature at indices 12 and 13, which the base
 * class writes as StubValue.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekAPI
{
    using System;

    class AsetekV2RuntimeReadings : AsetekV1RuntimeReadings
    {
        internal AsetekV2RuntimeReadings()
        {
        }

        internal AsetekV2RuntimeReadings(Byte[] data) :
            base(data)
        {
            this.ExternalTemperatureReal = data[12];
            this.ExternalTemperatureDecimal = data[13];
        }

        public Byte ExternalTemperatureReal { get; set; }
        public Byte ExternalTemperatureDecimal { get; set; }

        internal override byte[] ToByteArray()
        {
            // The base output is built first and only these two positions are overwritten, so the
            // rest of the 29-byte layout stays shared.
            var data = base.ToByteArray();
            data[12] = this.ExternalTemperatureReal;
            data[13] = this.ExternalTemperatureDecimal;

            return data;
        }
    }
}
