using System.Windows;
using CyvaVan.Core.ViewModels;

namespace CyvaVan.Core.Services
{
    /// <summary>
    /// Controls the graphing window, which can be docked to the main window or float on its own.
    /// </summary>
    public interface IGraphingService
    {
        GraphingViewModel ViewModel { get; }

        /// <summary>
        /// Gets or sets if the graphing window should be hidden
        /// </summary>
        bool IsHided { get; set; }

        /// <summary>
        /// True while the graphing window is docked.
        /// </summary>
        bool IsAttached { get; }

        bool DistanceOfDocking { get; }

        /// <summary>
        /// Called by the main window's graphing command.
        /// </summary>
        void Toggle();

        void Attach();

        bool TryAttach();

        void Detach();

        bool TryDetach();

        void GraphingWindowOnMouseLeftButtonUp();

        void TryDock();

        /// <summary>
        /// Keeps the graphing window in step with the given window state.
        /// </summary>
        void CorrectWindowState(WindowState state);
    }
}
