/*
 * Data container tied to a DriveViewModel parent; its FillDataRowList override is empty, so this
 * class adds no rows.
 */
using CyvaVan.Common.DevicesDefinitions.DataContainer;
using CyvaVan.Core.Modules.CpuId;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;

namespace CyvaVan.Core.ViewModels.CpuId
{
	public class DriveDataContainer : DataContainerBase
	{
		public DriveDataContainer(DriveViewModel parent) :
			base(parent)
		{

		}

		protected override void FillDataRowList()
		{
			
		}
	}

}
