/*
 * Backs a dialog for managing user-defined profiles. It filters a shared sorted profile collection
 * down to custom profiles and offers create, rename and delete commands that act on the selected
 * one. Each command edits the collection and also calls the settings service, so the two stay in
 * step. Create and rename ask for a name through a text edit dialog. Both check the name with
 * ValidateNewName, which compares it against every profile in the collection, including the hidden
 * built-in ones.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Settings;
using CyvaVan.Core.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    using Common.Shared.Extensions;

    public class ManageProfilesViewModel : ViewModelBase
    {
        private const string NewProfileName = "NewProfile";

        /// <summary>
        /// Shared collection passed in by the caller. Items added or removed here appear in any
        /// other view built over the same data.
        /// </summary>
        private readonly CyvaVanSortedCollection<ProfileViewModel> profiles;
        /// <summary>
        /// Wraps the collection's data so the dialog can filter it without changing the underlying
        /// collection.
        /// </summary>
        private readonly CollectionViewSource collectionSource;
        private readonly IAppCommonServices services;
        private readonly ICommand selectProfileCommand;
        private ProfileViewModel selectedProfile;
        private ILog logger;

        #region Constructors

        public ManageProfilesViewModel(
            CyvaVanSortedCollection<ProfileViewModel> profilesCollection,
            IAppCommonServices appServices,
            ICommand selectCommand)
        {
            logger = this.CreateLogger();
            logger.Trace("ManageProfilesViewModel.ctor+");

            this.profiles = profilesCollection;
            this.services = appServices;
            this.Title = appServices.StringProvider.GetString("ManageProfiles.Title");
            this.selectProfileCommand = selectCommand;

            this.collectionSource = new CollectionViewSource
            {
                Source = this.profiles.Data
            };

            // Only custom profiles are listed. Built-in profiles stay in Data, so they still count
            // for order and name uniqueness.
            this.Profiles.Filter = p => ((ProfileViewModel)p).Type == ProfileType.Custom;

            // Commands
            this.NewProfile = new RelayCommand(this.NewProfileAction);
            // Rename and Delete are enabled only while a profile is selected. The SelectedProfile
            // setter re-raises CanExecuteChanged to keep this current.
            this.Rename = new RelayCommand(this.RenameAction, () => this.SelectedProfile != null);
            this.Delete = new RelayCommand(this.DeleteAction, () => this.SelectedProfile != null);

            logger.Trace("ManageProfilesViewModel.ctor-");
        }

        #endregion

        #region Properties

        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the selected profile
        /// </summary>
        public ProfileViewModel SelectedProfile
        {
            get
            {
                return this.selectedProfile;
            }
            set
            {
                // Set returns true only when the value actually changed, so the commands are
                // re-evaluated only on a real change.
                if (this.Set(ref this.selectedProfile, value))
                {
                    logger.Trace("SelectedProfile.set()");
                    this.Rename.RaiseCanExecuteChanged();
                    this.Delete.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets the profiles.
        /// </summary>
        /// <value>The profiles.</value>
        public ICollectionView Profiles
        {
            get
            {
                return this.collectionSource.View;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets command to create new profile.
        /// </summary>
        public ICommand NewProfile { get; private set; }

        /// <summary>
        /// Gets command to rename profile.
        /// </summary>
        public RelayCommand Rename { get; private set; }

        /// <summary>
        /// Gets command to delete profile.
        /// </summary>
        public RelayCommand Delete { get; private set; }

        #endregion

        #region Actions

        private void NewProfileAction()
        {
            logger.Trace("NewProfileAction+");

            // New order is one past the highest order, ignoring int.MaxValue. For orders 0, 1, 2
            // and int.MaxValue it gives 3. At least one profile with a different order must exist,
            // or Max has no elements.
            var max = this.profiles.Data.Where(p => p.Order != int.MaxValue).Max(p => p.Order) + 1;

            var i = 1;
            // Picks the first free numbered default name. If NewProfile1 and NewProfile2 exist, i
            // ends at 3.
            while (this.profiles.Data.Any(p => p.Title == $"{ManageProfilesViewModel.NewProfileName}{i}"))
            {
                i++;
            }

            var profileSettings = this.services.AppSettings.GetProfileSetting(this.services.AppSettings.CurrentProfile);
            // A custom current profile passes on its BaseType rather than Custom. Any other
            // current profile passes its own type.
            var type = profileSettings.Type == ProfileType.Custom ? profileSettings.BaseType : profileSettings.Type;

            var viewModel = new ProfileViewModel(
                this.services,
                type,
                this.selectProfileCommand,
                ProfileType.Custom)
            {
                Order = max,
                Title = $"{ManageProfilesViewModel.NewProfileName}{i}"
            };

            // The dialog reports the edited text through this callback, which writes it into the
            // new profile's title.
            Action<string> action = s => { viewModel.Title = s; };

            // On accept, the profile is saved, added, selected, and given a copy of the current
            // profile's settings under its new Id. On cancel, its Id is removed from the settings.
            if (this.services.DialogService.OpenTextEditDialog(
                action,
                viewModel.Title,
                this.ValidateNewName,
                this.services.StringProvider.GetString("Profile.RenameTitle")))
            {
                viewModel.Save();
                this.profiles.Add(viewModel);

                this.SelectedProfile = viewModel;

                this.services.AppSettings.CopyCurrentProfileSettings(viewModel.Id);
            }
            else
            {
                this.services.AppSettings.RemoveProfile(viewModel.Id);
            }

            logger.Trace("NewProfileAction-");
        }

        private void RenameAction()
        {
            logger.Trace("RenameAction+");

            // Renames the selected profile in place. The dialog decides when the callback runs.
            Action<string> action = s =>
            {
                this.selectedProfile.Title = s;
            };

            this.services.DialogService.OpenTextEditDialog(
                action,
                this.selectedProfile.Title,
                this.ValidateNewName,
                this.services.StringProvider.GetString("Profile.RenameTitle"));

            logger.Trace("RenameAction-");

        }

        private void DeleteAction()
        {
            logger.Trace("DeleteAction+");

            // First inform the profiles manager that we have removed the settings
            var isCurrent = this.SelectedProfile.IsCurrent;
            this.services.AppSettings.RemoveProfile(this.SelectedProfile.Id);
            this.profiles.Data.Remove(this.SelectedProfile);

            // If it was the current one, switch to the first normal profile
            if (isCurrent)
            {
                // Falls back to the first Balanced profile. First throws if no Balanced profile
                // exists.
                var profileSettings = this.services.AppSettings.GetProfiles().First(p => p.Type == ProfileType.Balanced);
                this.services.AppSettings.CurrentProfile = profileSettings.Id;
            }

            logger.Trace("DeleteAction-");
        }

        #endregion

        #region Validation

        private bool ValidateNewName(string name)
        {
            // Rejects null, empty or whitespace names and any title already present. Keeping a
            // profile's current name during rename fails too, because that profile already holds
            // it.
            return !string.IsNullOrWhiteSpace(name) && this.profiles.Data.All(p => p.Title != name);
        }


        #endregion
    }
}
