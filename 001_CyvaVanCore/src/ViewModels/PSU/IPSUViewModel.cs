namespace CyvaVan.Core.ViewModels.PSU
{
    /// <summary>
    /// Interface of PSU device model for UI
    /// </summary>
    public interface IPSUViewModel : IContainsFirmwareVersion
    {
        /// <summary>
        /// Page with 12V rail settings model
        /// </summary>
        PSUOutputPageViewModel Output12VPage { get; }

        /// <summary>
        /// Page with 5V rail settings model
        /// </summary>
        PSUOutputPageViewModel Output5VPage { get; }

        /// <summary>
        /// Page with 3.3V rail settings model
        /// </summary>
        PSUOutputPageViewModel Output3dot3VPage { get; }

        /// <summary>
        /// Page with temperatures and fan settings model
        /// </summary>
        PSUTempAndFanPageViewModel TempAndFanPage { get; }
    }
}
