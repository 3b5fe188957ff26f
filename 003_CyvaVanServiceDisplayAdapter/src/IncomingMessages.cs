/*
 * Text commands that a pipe client may send to this service.
 */
namespace CyvaVan.Service.DisplayAdapter
{
    class IncomingMessages
    {
        #region Consts

        public const string GetData = "get-data";
        public const string Release = "release";

        #endregion
    }
}
