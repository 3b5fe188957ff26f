/*
 * Represents one node of the profile menu: a built-in profile (Performance, Balanced, Quiet), a
 * custom profile, the Manage Profiles item, or a root that holds the others in its sorted Profiles
 * collection. CompareTo orders nodes by Order, which is how that collection sorts them. Each
 * instance subscribes to AppSettings.ProfileChange and marks itself current when the broadcast id
 * matches its own. Title edits persist through Save, which writes only the four storable types.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Common.Shared.Settings;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CyvaVan.Common.Shared.Utils;

namespace CyvaVan.Core.ViewModels
{
    public class ProfileViewModel : ViewModelBase, System.IComparable<ProfileViewModel>, System.IComparable
    {
        #region private data
        private readonly IAppCommonServices services;

        private string title;
        private string id;
        private ProfileType type;
        public ProfileType Type {
            get { return type; }
        }
        private ProfileType baseType;

        private bool isCurrent;
        #endregion

        #region Constructors

        /// <summary>
        /// Gives every new node a fresh Guid id. The settings constructor overwrites it through
        /// ApplySettings. A missing command becomes a no-op RelayCommand, so ClickCommand is never
        /// null.
        /// </summary>
        public ProfileViewModel(IAppCommonServices appsServices, ProfileType baseType, ICommand command = null, ProfileType profileType = ProfileType.Custom)
        {
            this.services = appsServices;
            this.Profiles = new CyvaVanSortedCollection<ProfileViewModel>();
            this.ClickCommand = command ?? new RelayCommand(() => { });
            this.id = System.Guid.NewGuid().ToString();
            this.type = profileType;
            this.baseType = baseType;

            appsServices.AppSettings.ProfileChange.Subscribe(this.OnProfileChange);
        }

        /// <summary>
        /// The Custom type passed here is only provisional. ApplySettings then replaces the type,
        /// id, title, order and base type with the stored ones, so a saved built-in keeps its type.
        /// </summary>
        public ProfileViewModel(IAppCommonServices appCommonServices, ProfileSettings settings, ICommand command = null ) : 
            this( appCommonServices, settings.BaseType, command, ProfileType.Custom )
        {
            // Writes the fields directly, bypassing the Title setter, so loading a profile doesn't
            // save it back.
            this.ApplySettings(settings);
        }
        #endregion

        #region Public properties

        public string Title
        {
            get
            {
                // Built-in, ManageProfiles and Root nodes always show a localized name and ignore
                // the stored title. Only Custom nodes return the title field.
                switch (type)
                {
                    case ProfileType.Performance:
                        return this.services.StringProvider.GetString("Profile.Performance");
                    case ProfileType.Balanced:
                        return this.services.StringProvider.GetString("Profile.Balanced");
                    case ProfileType.Quiet:
                        return this.services.StringProvider.GetString("Profile.Quiet");
                    case ProfileType.ManageProfiles:
                        return this.services.StringProvider.GetString("Profile.ManageProfiles");
                    case ProfileType.Root:
                        return this.services.StringProvider.GetString("MainMenu.Profile");
                }

                return this.title;
            }
            set
            {
                // Saves only when the title actually changed. For built-in types the field
                // changes, but the getter above keeps returning the localized name.
                if (Set(() => Title, ref this.title, value))
                {
                    Save();
                }
            }
        }

        public int Order { get; set; }

        public bool IsCurrent
        {
            get
            {
                return isCurrent;
            }
            set
            {
                Set(() => IsCurrent, ref this.isCurrent, value);
            }
        }

        public string Id { get { return this.id; } }

        public ProfileType BaseType { get { return this.baseType; } }

        public CyvaVanSortedCollection<ProfileViewModel> Profiles { get; private set; }

        public ObservableCollection<ProfileViewModel> ProfileView { get { return this.Profiles.Data; } }

        public ICommand ClickCommand { get; private set; }

        #endregion

        #region CompareTo
        /// <summary>
        /// Sorts by Order. A null other returns 1, so any profile sorts after null, and a
        /// non-ProfileViewModel object is treated as null.
        /// </summary>
        public int CompareTo(ProfileViewModel other)
        {
            if (other != null)
            {
                return Order.CompareTo(other.Order);
            }

            return 1;
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as ProfileViewModel);
        }
        #endregion

        public ProfileSettings GetSettings()
        {
            // Title is read through the getter, so built-in profiles store their localized name.
            return new ProfileSettings
            {
                Title = this.Title,
                Id = this.Id,
                Order = this.Order,
                Type = this.type,
                BaseType = this.BaseType,
            };
        }

        public void Save()
        {
            // ManageProfiles and Root nodes are never written to the settings store.
            if (this.type == ProfileType.Custom || this.type == ProfileType.Performance || this.type == ProfileType.Balanced || this.type == ProfileType.Quiet)
            {
                this.services.AppSettings.SaveProfileSettings(this.GetSettings());
            }
        }

        /// <summary>
        /// Adds one node per stored profile, all sharing selectProfileCommand. It then appends the
        /// ManageProfiles item with Order int.MaxValue so that it sorts last. Setting its Title in
        /// the initializer calls Save, which skips that type.
        /// </summary>
        public void FillRootItem(ICommand manageProfiles, ICommand selectProfileCommand)
        {
            var profiles = this.services.AppSettings.GetProfiles();

            foreach (var profile in profiles)
            {
                this.Profiles.Add(new ProfileViewModel(this.services, profile, selectProfileCommand));
            }

            this.Profiles.Add(new ProfileViewModel(this.services, ProfileType.ManageProfiles, manageProfiles, ProfileType.ManageProfiles)
            {
                Order = int.MaxValue,
                Title = this.services.StringProvider.GetString("Profile.ManageProfiles"),
            });
        }

        private void ApplySettings(ProfileSettings settings)
        {
            this.title = settings.Title;
            this.Order = settings.Order;
            this.id = settings.Id;
            this.type = settings.Type;
            this.baseType = settings.BaseType;
            // Sets the field directly, so no change notification is raised during load. Later
            // changes arrive through OnProfileChange.
            this.isCurrent = this.services.AppSettings.CurrentProfile == this.id;
        }

        private void OnProfileChange(string s)
        {
            // Every node receives each broadcast: the matching one becomes current and all the
            // others clear their flag.
            this.IsCurrent = this.id == s;
        }
    }
}
