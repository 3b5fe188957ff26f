/*
 * Declares switching logging on or off, updating, restarting and refreshing it.
 */
namespace CyvaVan.Core.Services
{
    public interface ILoggingService
    {
        void TurnOn();

        void TurnOff();

        void UpdateSettings();

        void RestartIfWorking();

        void Refresh();
    }
}
