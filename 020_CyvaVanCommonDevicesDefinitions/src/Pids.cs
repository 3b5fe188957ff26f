/*
 * Numeric product ids kept as int values, which VidPidConverter turns into lowercase hex or word
 * text and back. Every value is explicit, so reordering members changes nothing. Two members given
 * the same value, though, could not be told apart after a cast and would break the converter's
 * switches, because C# rejects duplicate case labels. Most hardware ids sit in the 0x0cXX, 0x1cXX
 * and 0x1dXX ranges; one group uses six-digit 0x0c04XX values, and the CPUID-class ids are small
 * numbers from 1 to 8.
 */
namespace CyvaVan.Common.DevicesDefinitions
{
    public enum Pids
    {
        /// <summary>
        /// None is zero. ConvertPidFromStringToInt returns it for text it does not match, and it is
        /// the value of an unset Pids field.
        /// </summary>
        None = 0x00000000,
        
        /// <summary>
        /// Low-level id
        /// </summary>
        CpuIdMainboard = 0x00000001,

        /// <summary>
        /// Low-level id
        /// </summary>
        CpuIdProcessor = 0x00000002,

        /// <summary>
        /// Low-level id
        /// </summary>
        CpuIdDrive = 0x00000003,

        /// <summary>
        /// Low-level id
        /// </summary>
        CpuIdDram = 0x00000004,

        /// <summary>
        /// Low-level id
        /// </summary>
        CpuIdDramTimings = 0x00000006,

        /// <summary>
        /// Low-level id
        /// </summary>
        CpuIdDisplayAdapter = 0x00000007,

        /// <summary>
        /// Low-level id
        /// </summary>
        CpuIdBattery = 0x00000008,

        /// <summary>
        /// The text form of these ids is the four lowercase hex digits of the value, so 0x00000c02
        /// pairs with "0c02".
        /// </summary>
        AsetekH80iGT = 0x00000c02,
        AsetekH80iGTv2 = 0x00000c08,
        AsetekH100iGTX = 0x00000c03,
        AsetekH100iGTv2 = 0x00000c09,
        AsetekH110iGTX = 0x00000c07,
        AsetekH110iGTv2 = 0x00000c0a,

        /// <summary>
        /// PsuAxiAll (0x1c00) has its own text, "1c00", in both directions of the converter.
        /// </summary>
        PsuAxiAll = 0x00001c00,
        PsuAx1500i = 0x00001c02,
        PsuAx850i = 0x00001c0e,
        PsuAx1000i = 0x00001c0f,
        PsuAx1300i = 0x00001c10,
        PsuAx1600i = 0x00001c11,

        /// <summary>
        /// PsuRm is at 0x0c06, in the 0cXX range, unlike the other power supply ids here, which use
        /// 0x1cXX.
        /// </summary>
        PsuRm = 0x00000c06,
        PsuHx550i = 0x00001c03,
        PsuHx650i = 0x00001c04,
        PsuHx750i = 0x00001c05,
        PsuHx850i = 0x00001c06,
        PsuHx1000i = 0x00001c07,
        PsuHx1200i = 0x00001c08,
        PsuRm550i = 0x00001c09,
        PsuRm650i = 0x00001c0a,
        PsuRm750i = 0x00001c0b,
        PsuRm850i = 0x00001c0c,
        PsuRm1000i = 0x00001c0d,

        /// <summary>
        /// These two continue the 0x1cXX sequence at 0x1c1e and 0x1c1f; the values between them and
        /// 0x1c11 are unused.
        /// </summary>
        PsuHx1000i_2021 = 0x00001c1e,
        PsuHx1500i_2021 = 0x00001c1f,

        /// <summary>
        /// Each bootloader id is its main id plus one, for example Barbuda 0x0c10 and
        /// BarbudaBootloader 0x0c11. This holds for every main and bootloader pair in this enum.
        /// </summary>
        Barbuda = 0x00000c10,
        BarbudaBootloader = 0x00000c11,
		
		Jotun = 0x00001d00,
		JotunBootloader = 0x00001d01,
        /// <summary>
        /// BarbudaLed has no text form: ConvertPidFromIntToString returns an empty string for it,
        /// and no string converts to it.
        /// </summary>
        BarbudaLed = 0x0000c101,

	    Antigua = 0x00000c0b,
	    AntiguaBootloader = 0x00000c0c,

        SpecOmega = 0x00001d04,
        SpecOmegaBootloader = 0x00001d05,

        Kauai = 0x00000c1a,
        KauaiBootloader = 0x00000c1b,

        Borealis = 0x00000c1e,
        BorealisBootloader = 0x00000c1f,

        Revenant = 0x00001d02,
        RevenantBootloader = 0x00001d03,
        Snark = 0x00001d06,
        SnarkBootloader = 0x00001d07,
        Surtur = 0x00001d08,
        SurturBootloader = 0x00001d09,
        Crystal = 0x00001d0a,
        CrystalBootloader = 0x00001d0b,

        /// <summary>
        /// This group uses 0x000c04XX values, and its text keeps six hex digits, so 0x000c0437
        /// pairs with "0c0437".
        /// </summary>
        CoolitH80 = 0x000c0437,
        CoolitCoolingNode = 0x000c0438,
        CoolitLightingNode = 0x000c0439,
        CoolitH100 = 0x000c043a,
        CoolitH80i = 0x000c043b,
        CoolitH100i = 0x000c043c,
        CoolitWhiptail = 0x000c043d,
        CoolitH100iGT = 0x000c0440,
        CoolitH110iGT = 0x000c0441,
        CoolitH110i = 0x000c0442,
        CoolitH80i_V2 = 0x000c0443,
        CoolitH100i_V2 = 0x000c0444,
        CoolitCoolingNode16 = 0x000c0445,
        CoolitCoolingNode32 = 0x000c0446,
        CoolitEliteAcPump = 0x000c0447,
        CoolitEliteAcPumpH80i = 0x000c0448,
        CoolitEliteAcPumpH100 = 0x000c0449,
        CoolitEliteAcPumpH100i = 0x000c044a,
        CoolitEliteAcPumpH115 = 0x000c044b,
        CoolitEliteAcPumpH115i = 0x000c044c,
        CoolitEliteAcPumpH150i = 0x000c044d,

        AsetekProH150iPro = 0x00000c12,
        AsetekProH115iPro = 0x00000c13,
        AsetekProH100iPro = 0x00000c15,
        AsetekProH80iPro = 0x00000c16,
        H100iPlatinum = 0x00000c18,
        H115iPlatinum = 0x00000c17,
        Cujo = 0x00000c14,
        H100iPlatinumSE = 0x00000c19,

        H100iProXT = 0x00000c20,
        H115iProXT = 0x00000c21,
        H150iProXT = 0x00000c22,

        H60iProXT  = 0x00000c29,

        Lightsabers = 0x00000c23,
        LightsabersBootloader = 0x00000c24,

        /// <summary>
        /// The _5V variants have their own ids, from 0x0c2d to 0x0c30, with no shared offset from
        /// the matching ProXT ids.
        /// </summary>
        H100iProXT_5V = 0x00000c2d,
        H115iProXT_5V = 0x00000c2e,
        H150iProXT_5V = 0x00000c2f,

        H60iProXT_5V =  0x00000c30,

        H60iElite    =  0x00000c34,
        H100iElite   =  0x00000c35,
        H115iElite   =  0x00000c36,
        H150iElite   =  0x00000c37,

        H100iEliteWhite = 0x00000c40,
        H150iEliteWhite = 0x00000c41,

        /// <summary>
        /// This is negative (-256), so it lies outside every hex range. The text
        /// "cue-notification-trigger" converts to it, but converting it back yields an empty
        /// string.
        /// </summary>
        CueNotificationTrigger = -256,
        
        /// <summary>
        /// "cue-virtual-device" converts to 0x00FFFFFE, but ConvertPidFromIntToString has no case
        /// for this value and returns an empty string.
        /// </summary>
        CueVirtualDevice = 0x00FFFFFE,
    }
}
