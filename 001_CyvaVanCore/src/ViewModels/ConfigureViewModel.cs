/*
 * Backs a configuration screen with two collection views, one for the tile list and one for the
 * canvas tiles, each built by its own provider. When either underlying collection changes, the
 * matching property name is raised again so bindings refresh. A command opens the case-image
 * dialog through the dialog service. SnapToGrid is read from application settings on every get.
 */
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.SensorCollectionViews;

namespace CyvaVan.Core.ViewModels
{
    public class ConfigureViewModel : ViewModelBase
    {
        public ConfigureViewModel(IAppCommonServices appCommonServices)
        {
            services = appCommonServices;
            ChooseCaseDialog = new RelayCommand(ChooseCaseDialogAction);
            // Both providers are created by field initializers, which run before this body, so
            // their views exist when these handlers are attached.
            viewProvider.CollectionView.CollectionChanged += OnTilesCollectionChanged;
            canvasViewProvider.CollectionView.CollectionChanged += OnCanvasTilesCollectionChanged;
        }

        /// <summary>
        /// No change notification is raised for this property, so a binding sees a new setting only
        /// when it reads the property again.
        /// </summary>
        public bool SnapToGrid { get { return services.AppSettings.ClinkSettings.SnapToGrid; } }

        public ICollectionView Tiles
        {
            get { return viewProvider.CollectionView; }
        }

        public ICollectionView CanvasTiles
        {
            get { return canvasViewProvider.CollectionView; }
        }

        public ICommand ChooseCaseDialog { get; private set; }

        private void ChooseCaseDialogAction()
        {
            // The dialog is opened by its registered name, with no parameter.
            services.DialogService.ShowDialog("ChooseCaseImage", null);
        }

        private void OnTilesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Tiles");
        }

        private void OnCanvasTilesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("CanvasTiles");
        }

        #region Data members

        private readonly IAppCommonServices services;
        private readonly ConfigureCollectionViewProvider viewProvider = new ConfigureCollectionViewProvider();
        private readonly ConfigureCanvasCollectionViewProvider canvasViewProvider = new ConfigureCanvasCollectionViewProvider();
        #endregion
    }
}
