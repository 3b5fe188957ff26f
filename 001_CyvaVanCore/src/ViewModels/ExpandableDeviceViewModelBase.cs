/*
 * Base class for device view models that can open a detail page. Expand navigates to a page key
 * derived from the runtime class name and passes the view model itself as the navigation
 * parameter. GoBack returns through the same navigation service. The commands and TryExpand all
 * route through the overridable CanExpand/Expand pair, so subclasses change behaviour by
 * overriding those methods.
 */
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;
using System;
using GalaSoft.MvvmLight.Command;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Core.ViewModels
{
	public class ExpandableDeviceViewModelBase : DeviceViewModelBase
	{
		#region Private fields

		private INavigationService navigation;

		#endregion

		public ExpandableDeviceViewModelBase(DeviceInstance instance, IAppCommonServices appCommonServices) : base(instance, appCommonServices)
		{
			this.navigation = appCommonServices.Navigation;
			ExpandCommand = new RelayCommand(Expand, CanExpand);
			ExpandParametrizedCommand = new RelayCommand<object>(ExpandParametrized, CanExpandParametrized);
			GoBackCommand = new RelayCommand(GoBack);
		}

		#region Commands

		public RelayCommand ExpandCommand { get; private set; }
		public RelayCommand<object> ExpandParametrizedCommand { get; private set; }
		public RelayCommand GoBackCommand { get; private set; }

		#endregion Commands

		#region Logic

		public void TryExpand()
		{
			// Applies the same CanExpand guard the command uses, so calling this directly cannot
			// bypass a subclass's refusal.
			if (CanExpand())
			{
				Expand();
			}
		}

		protected virtual void GoBack()
		{
			navigation.GoBack();
		}

		protected virtual bool CanExpand()
		{
			return true;
		}

		protected virtual void Expand()
		{
			// Every occurrence of ViewModel is removed from the runtime type name. For example, a
			// subclass named FooDeviceViewModel navigates to the key FooDevice.
			string key = this.GetType().Name.Replace("ViewModel", String.Empty);
			navigation.NavigateTo(key, this);
		}

		protected virtual void ExpandParametrized(object value)
		{
			// The default ignores the parameter and behaves exactly like Expand.
			Expand();
		}

		protected virtual bool CanExpandParametrized(object value)
		{
			return true;
		}

		#endregion Logic
	}
}
