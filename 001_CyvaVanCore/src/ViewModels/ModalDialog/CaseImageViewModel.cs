/*
 * Holds one selectable case image: its image URI, the title that also serves as its settings key,
 * and whether it is built in.
 */
using System;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;
using Microsoft.Win32;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public class CaseImageViewModel : ViewModelBase
    {
        #region Fields

        private Uri image;

        private string title;
        #endregion
        #region Properties

        public Uri Image
        {
            get
            {
                return image;
            }
            set
            {
                Set(ref image, value);
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                Set(ref title, value);
            }
        }

        /// <summary>
        /// Plain auto-property with no change notice; ChooseCaseImageViewModel matches on it
        /// together with Title.
        /// </summary>
        public bool IsBuiltIn
        {
            get;
            set;
        }

        #endregion



    }
}
