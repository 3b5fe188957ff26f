namespace CyvaVan.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Interface for classes that support animation durring scroll via scroll wheel
    /// </summary>
    public interface IAnimatable
    {
        /// <summary>
        /// Is animation enabled
        /// </summary>
        bool IsAnimationEnabled { get; set; }
    }
}
