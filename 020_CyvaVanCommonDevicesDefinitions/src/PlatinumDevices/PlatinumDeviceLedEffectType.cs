/*
 * Effect kinds with Disabled at zero. CujoDefault, TronBlue and TemperatureProportional follow
 * Rain as values 17 to 19.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
    public enum PlatinumDeviceLedEffectType
	{
		Disabled,
		StaticColor,
		Arc,
		Blink,
		Clock,
		ColorPulse,
		ColorShift,
		ColorWarp,
		ColorWave,
		Heartbeat,
		Marquee,
		Rainbow,
		RainbowWave,
		Reactive,
		SpiralRainbow,
		Visor,
		Rain,

        CujoDefault,
        TronBlue,
        TemperatureProportional,
    }
}
