using System;

namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// A component that can send text messages to the clients; the devices monitor hands it the
    /// callback that does the sending.
    /// </summary>
    public interface IComponentWithNotifications
    {
        void RegisterNotificationsCallback(Action<string> notificateClientAction);
    }
}
