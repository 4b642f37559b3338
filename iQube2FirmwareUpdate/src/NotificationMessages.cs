/*
 * Holds notification strings that the view model sends and the window matches on.
 */
namespace iQube2FirmwareUpdate
{
    public class NotificationMessages
    {
        #region Public Constants

        public const string REQUEST_FIRMWARE_FILENAME = "REQUEST_FIRMWARE_FILENAME";

        #endregion Public Constants
    }
}
