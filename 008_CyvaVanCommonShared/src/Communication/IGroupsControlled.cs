using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// A component that reads group temperatures; the devices monitor hands it the groups service
    /// when it registers the component.
    /// </summary>
    public interface IGroupsControlled
    {
        void RegisterGroups(IGroupsService groups);
    }
}
