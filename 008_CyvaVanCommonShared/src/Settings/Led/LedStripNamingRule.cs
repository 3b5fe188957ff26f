/*
 * Builds a LED part name by joining the sensor name and part index with a hyphen: "Fan" and 2 give
 * "Fan-2".
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public static class LedStripNamingRule
    {
        public static string GetName(string sensorName, int ledPartIndex)
        {
            return string.Format("{0}-{1}", sensorName, ledPartIndex);
        }
    }
}
