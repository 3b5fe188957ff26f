/*
 * Lists the sensor kinds. Values count from zero in declaration order, so Fan is the default, and
 * appending a kind at the end keeps the existing numbers.
 */
namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    public enum SensorType
    {
        Fan,
        PsuFan,
        AsetekFan,
        CoolitFan,
        WhiptailFanPump,
        CoolitPump,
        CoolitTemperature,
        CoolitTempCurrent,
        AsetekPump,
        Temp,
        AsetekLed,
        CoolitLed,
        Voltage,
        Load,
        FanPwm
    }
}
