namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Enums
{
    /// <summary>
    /// Represents CUJO model type
    /// </summary>
    public enum CujoModel
    {
        /// <summary>
        /// Normal model
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Pro model
        /// </summary>
        Pro = 1
    }
}
