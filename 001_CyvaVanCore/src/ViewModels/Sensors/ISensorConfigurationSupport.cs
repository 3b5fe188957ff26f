using System;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public interface ISensorConfigurationSupport
    {
        /// <summary>
        /// Emits a value when the sensor changes. Reset discards dialog edits and Save commits
        /// them.
        /// </summary>
        IObservable<object> SensorChangedObservable { get; }

        void ResetDialogData();

        void SaveDialogData();

        /// <summary>
        /// Saves dialog data and notify notifications respective sensors.
        /// </summary>
        void SaveWithNotification();

        /// <summary>
        /// True when profile settings have been edited but not yet saved.
        /// </summary>
        bool HasUnsavedProfileSettings();

        /// <summary>
        /// Notificates that sensor has changed.
        /// </summary>
        void NotificateSensorChanged();
    }
}
