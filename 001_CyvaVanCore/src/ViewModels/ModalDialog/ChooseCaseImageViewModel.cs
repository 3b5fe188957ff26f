/*
 * Lists built-in and custom case images and handles the user's choice between them. SelectedImage
 * is not stored in the view model: each get rebuilds it from AppSettings.CaseImage and each set
 * writes it back. DialogSelectedImage holds the choice made in the open dialog. ResetDialog copies
 * the stored choice into it and Save writes it back. Browse adds a file through the utils service
 * and selects it in the dialog.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public class ChooseCaseImageViewModel : ViewModelBase
    {
        #region Fields

        private readonly IAppCommonServices services;

        private readonly ObservableCollection<CaseImageViewModel> images;

        private CaseImageViewModel dialogSelectedImage;
        #endregion

        #region Constructor

        public ChooseCaseImageViewModel(IAppCommonServices appCommonServices)
        {
            services = appCommonServices;
            images = new ObservableCollection<CaseImageViewModel>();

            Title = services.StringProvider.GetString("ChooseCaseImage.ChooseCase"); 

            // Built-in images are added first and never removed, so they stay at the front of the
            // list.
            foreach (CaseImageViewModel image in services.Utils.GetBuiltInCaseImages())
            {
                images.Add(image);
            }

            // Custom images are added after the built-ins.
            RefreshCustomImages();

            Browse = new RelayCommand(OnBrowse);
        }
        #endregion

        #region Properties

        public ICommand Browse
        {
            get;
            private set;
        }

        public ObservableCollection<CaseImageViewModel> Images
        {
            get
            {
                return images;
            }
        }

        public CaseImageViewModel SelectedImage
        {
            get
            {
                CaseImageSettings imageSettings = services.AppSettings.CaseImage;
                if (imageSettings == null)
                {
                    // With nothing saved, the first image is used, or null when the list is empty.
                    return images.FirstOrDefault();
                }

                // Matches on both IsBuiltIn and Title, so a custom image with a built-in's title
                // is not confused with it. When nothing matches, the first image is used instead.
                return images.FirstOrDefault((c) => c.IsBuiltIn == imageSettings.IsBuiltIn && c.Title == imageSettings.Key) ?? images.FirstOrDefault();
            }
            set
            {
                // value must not be null because its fields are read directly; a new settings
                // object replaces the old one.
                services.AppSettings.CaseImage = new CaseImageSettings()
                    {
                        IsBuiltIn = value.IsBuiltIn,
                        Key = value.Title
                    };
                RaisePropertyChanged(() => SelectedImage);
            }
        }

        public CaseImageViewModel DialogSelectedImage
        {
            get
            {
                return dialogSelectedImage;
            }
            set
            {
                Set(ref dialogSelectedImage, value);
                RaisePropertyChanged(() => DialogSelectedImage.Image);
            }
        }

        public string Title
        {
            get;
            set;
        }
        #endregion

        #region Public

        public void ResetDialog()
        {
            RefreshCustomImages();
            // Custom images are refreshed before the saved choice is resolved, so a stored custom
            // image added since the last open can be found.
            DialogSelectedImage = SelectedImage;
        }
        public void Save()
        {
            SelectedImage = DialogSelectedImage;
        }
        #endregion

        #region Private

        private void RefreshCustomImages()
        {
            // The list is copied before removal because changing the ObservableCollection while
            // enumerating it would throw.
            var items = images.Where((i) => i.IsBuiltIn == false).ToList();
            foreach (CaseImageViewModel item in items)
            {
                images.Remove(item);
            }

            foreach (CaseImageViewModel image in services.Utils.GetCustomCaseImages())
            {
                images.Add(image);
            }
        }
       
        private void OnBrowse()
        {
            string newImageName = services.Utils.BrowseCaseImageDialog();

            // A null or empty name means no image was added, and the dialog selection stays
            // unchanged.
            if (string.IsNullOrEmpty(newImageName) == false)
            {
                RefreshCustomImages();

                // The refreshed list is searched by title among custom images only. The match
                // becomes the dialog selection but is not saved until Save runs.
                CaseImageViewModel newImage = images.FirstOrDefault((i) => i.IsBuiltIn == false && i.Title == newImageName);
                if (newImage != null)
                {
                    DialogSelectedImage = newImage;
                }
            }
        }

        #endregion


    }
}
