namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    /// <summary>
    /// This is the curve we send to PSU for index 1 when sending
    /// GPU Air + Water configuration
    /// </summary>
    internal class EmptyCurve : DefaultCurve
    {
        #region Properties

        public override byte[] Temps
        {
            get
            {
                byte[] temps = new byte[DefaultPointsCount];
                return temps;
            }
        }

        public override byte[] Powers
        {
            get
            {
                byte[] powers = new byte[DefaultPointsCount];
                return powers;
            }
        }

        #endregion

    }
}
