/*
 * Refreshes the sensor-dependent views after fan configuration changes: the configure page tiles,
 * the graphing panel's sensor list and the logging service. It also builds fan sensor names.
 */
using System;

using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels;

using Ninject;

using System.Windows;

namespace CyvaVan.Core.Utils
{
    internal static class ConfigureFansHelper
    {
        internal static void Update()
        {
            UpdateConfigurePage();
            UpdateGraphingPanel();
            UpdateLoggingService();
        }

        /// <summary>
        /// For example, index 2 gives "Fan #2".
        /// </summary>
        internal static string GetFanSensorName(int index)
        {
            return String.Format("{0} #{1}", "Fan", index);
        }

        private static void UpdateConfigurePage()
        {
            // The as-cast yields null when the "Locator" resource is not a ViewModelLocator, and
            // the method then returns without refreshing.
            var viewModelLocator = Application.Current.FindResource("Locator") as ViewModelLocator;
            if (viewModelLocator == null)
                return;

            var configurePage = viewModelLocator.ConfigureViewModel;
            if (configurePage == null)
                return;

            // Both tile collections are refreshed so the grid and the canvas layouts show the same
            // set.
            configurePage.Tiles.Refresh();
            configurePage.CanvasTiles.Refresh();
        }

        private static void UpdateGraphingPanel()
        {
            var graphingService = ViewModelLocator.Container.Get<IGraphingService>();
            // Skips the refresh when the service or its view model is missing.
            if (graphingService != null && graphingService.ViewModel != null)
                graphingService.ViewModel.Sensors.Refresh();
        }

        private static void UpdateLoggingService()
        {
            var loggingService = ViewModelLocator.Container.Get<ILoggingService>();
            if (loggingService != null)
                loggingService.Refresh();
        }
    }
}
