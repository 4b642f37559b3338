/*
 * A data-free TinyMessenger message asking for the calibration view; Sender is always null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestCalibrationViewMessage : ITinyMessage
    {
        public RequestCalibrationViewMessage()
        {
            Sender = null;
        }

        public object Sender { get; }
    }
}
