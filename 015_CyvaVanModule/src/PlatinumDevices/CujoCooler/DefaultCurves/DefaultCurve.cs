namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    /// <summary>
    /// Auxiliary class to define ranges on fan curves
    /// </summary>
    internal abstract class DefaultCurve
    {

        /// <summary>
        /// This is an instance field, not a const; it matches the seven points of
        /// CurveEntity.DefaultPointsCount.
        /// </summary>
        public readonly int DefaultPointsCount = 7;

        #region Properties

        /// <summary>
        /// Implementations should return seven points for both Temps and Powers, since the logging
        /// loops and ParseCurve rely on that count.
        /// </summary>
        public abstract byte[] Temps { get; }

        public abstract byte[] Powers { get; }

        #endregion
    }
}
