/*
 * Holds shared settings as compile-time constants: rates in hertz, timeouts in milliseconds,
 * controller route names, default sizes for the mini indicator window and NTEP certification
 * labels. Because these are const, assemblies that read them copy the values in when they are
 * built. A change only reaches them after they are rebuilt.
 */
namespace Core.Common
{
    public static class Constants
    {
        /// <summary>
        /// At 60 Hz the period between dispatches is about 16.7 ms.
        /// </summary>
        public const double COMMAND_DISPATCHER_RATE_HZ = 60d;

        public const string COMMAND_REQUEST_CONTROLLER_ROUTE = "commandRequest";

        public const string CURRENT_USER_MODE_ID_DEFAULT = "";

        /// <summary>
        /// Command timeouts come in three tiers: 500 ms fast, 2000 ms default and 6000 ms slow.
        /// </summary>
        public const int DEFAULT_COMMAND_RESPONSE_TIMEOUT_MS = 2 * 1000;

        public const string DISCONNECT_SERIAL_COMM_PORT = "COM-None";

        public const int FAST_COMMAND_RESPONSE_TIMEOUT_MS = 500;

        public const string GET_CURRENT_USER_MODE_ROUTE = "currentUserMode";

        public const string GET_USER_MODE_IDS_ROUTE = "userModeIds";

        /// <summary>
        /// 30 * 1000 gives 30000 ms, which is far longer than any command timeout.
        /// </summary>
        public const int HTTP_REQUEST_TIMEOUT_MS = 30 * 1000;

        public const string INDICATOR_DATA_CONTROLLER_ROUTE = "indicatorData";

        /// <summary>
        /// Observable&lt;T&gt;.Subscribe throws once this many live observers are registered.
        /// </summary>
        public const int MAX_OBSERVER_CAPACITY = 100;

        public const double MINI_INDICATOR_WINDOW_TITLEBAR_HEIGHT = 20.0d;

        public const double MINI_INDICATOR_WINDOW_CONTENT_HEIGHT_MIN = 47.0d;

        /// <summary>
        /// This evaluates to 20 + 47 = 67, so it follows any change to either part.
        /// </summary>
        public const double MINI_INDICATOR_WINDOW_HEIGHT_MIN = MINI_INDICATOR_WINDOW_TITLEBAR_HEIGHT+ MINI_INDICATOR_WINDOW_CONTENT_HEIGHT_MIN;
        public const double MINI_INDICATOR_WINDOW_HEIGHT_DEFAULT = 167.0d;

        public const double MINI_INDICATOR_BUTTON_WIDTH_DEFAULT = 150.0d;
        public const double MINI_INDICATOR_WINDOW_WIDTH_DEFAULT = 500.0d;
        public const double MINI_INDICATOR_BUTTON_WIDTH_MIN = 70.0d;
        public const double MINI_INDICATOR_BUTTON_WIDTH_MAX = 400.0d;
        public const double MINI_INDICATOR_WEIGHT_DISPLAY_WIDTH_MIN = 150.0d;
        public const int INDICATOR_BUTTON_COUNT = 3;
        public const double INDICATOR_BUTTON_HEIGHT_TO_WIDTH_MULTIPLIER = 1.507;
        public const int BUTTON_PRESS_DISABLE_TIMEOUT_MS = 150;
        public const double MINI_INDICATOR_WINDOW_WIDTH_MIN = 400.0d; 
        public const string NTEP_CERT_INVALIDATED = "Not Legal For Trade";

        public const string NTEP_CERT_VALIDATED = "04-058";

        public const string PRINT_TICKET_CONTROLLER_ROUTE = "printTicket";

        /// <summary>
        /// A capacity of 1 lets only one print job be queued at a time.
        /// </summary>
        public const int PRINTER_QUEUE_CAPACITY = 1;

        public const double PRINTER_QUEUE_PROCESS_RATE_HZ = 60d;

        /// <summary>
        /// PolledTimer uses this for its one-shot interval. It is a double because
        /// System.Timers.Timer takes its interval in milliseconds as a double.
        /// </summary>
        public const double PRINTER_TIMEOUT_MS = 3000.0;

        public const string REFRESH_INDICATOR_DATA_CONTROLLER_ROUTE = "refreshIndicatorData";

        public const string RESET_INDICATOR_CONTROLLER_ROUTE = "resetIndicator";

        public const string SAVE_USER_MODE_ID_ROUTE = "userModeId";

        public const string SAVE_USER_MODE_ROUTE = "userMode";

        public const string SCALE_COMMUNICATIONS_SETTINGS_CONTROLLER_ROUTE = "scaleCommunicationsSettings";

        public const string SERIAL_PORTS_CONTROLLER_ROUTE = "serialPorts";

        public const string SERVER_ERROR_MESSAGE = "The following error occurred while communicating with VIRTUi3 server.";

        public const string SERVICE_SETTINGS_CONTROLLER_ROUTE = "serviceSettings";

        public const int SLOW_COMMAND_RESPONSE_TIMEOUT_MS = 6 * 1000;

        public const string SNAPSHOT_CONTROLLER_ROUTE = "snapshot";

        /// <summary>
        /// Observables are rated at 30 Hz and observers at 60 Hz, so observers poll twice as often
        /// as frames are produced.
        /// </summary>
        public const double STREAM_FRAME_OBSERVABLE_RATE_HZ = 30d;

        public const double STREAM_FRAME_OBSERVER_RATE_HZ = 60d;
    }
}
