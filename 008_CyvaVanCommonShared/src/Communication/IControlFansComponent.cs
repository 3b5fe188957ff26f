using System.Threading.Tasks;

namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// A component whose fans the devices monitor can set to full speed at once (on an alert).
    /// </summary>
    public interface IControlFansComponent
    {
        Task SetAllFans100Percents();
    }

    /// <summary>
    /// A component whose fans the devices monitor hands back to their settings after an alert.
    /// </summary>
    public interface IRestoreControlFansComponent
    {
        Task RestoreControlFansFromAlert();
    }
}
