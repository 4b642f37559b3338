using System;
using System.Collections.Generic;
using System.Text;
using static System.TimeSpan;

namespace Core.Communications
{
    /// <summary>
    /// Underlying protocol for communications between the client and the scale controller.
    /// </summary>
    public interface IIndicatorCommunications : IDisposable
    {
        /// <summary>
        /// Open the communications protocol to the controller.
        /// </summary>
        void Open();

        /// <summary>
        /// Close the communication.
        /// </summary>
        void Close();

        /// <summary>
        /// Sending event.
        /// </summary>
        event EventHandler<SendingEventArgs> Sending;

        /// <summary>
        /// Receiving event.
        /// </summary>
        event EventHandler<ReceivingEventArgs> Receiving;

        /// <summary>
        /// Sends the <paramref name="data"/> to the controller (supports actively updating
        /// the characterDelay during a single send operation). 
        /// </summary>
        /// <param name="data">Full metadata as expected by the controller.</param>
        /// <param name="characterDelay">Delay between character transmissions (ms).</param>
        /// <returns>Full response from controller (not parsed/trimmed).</returns>
        string SendData(string data, int characterDelay);

        /// <summary>
        /// Overload that uses default delay, timeout and retry count.
        /// </summary>
        bool SendImmediateCommand(string command);

        /// <summary>
        /// Sends a command which is typically low priority immediately. These commands
        /// typically don't participate in normal streaming.
        /// </summary>
        /// <param name="command">Command with carriage returns.</param>
        /// <param name="characterDelay">Delay between character transmissions (ms).</param>
        /// <param name="responseTimeout">Amount of time to wait for response to command.</param>
        /// <param name="maxRetryCount">Maximum number of retries.</param>
        /// <returns>True if successful communications with valid return, otherwise false.</returns>
        bool SendImmediateCommand(string command, int characterDelay, TimeSpan responseTimeout, int maxRetryCount);

        /// <summary>
        /// Overload that uses default delay, echo and wait settings.
        /// </summary>
        string GetNonTerminatedData(string command);

        /// <summary>
        /// Gets non-terminated data, used for commands which come
        /// back in pieces with a waitDelay inbetween the data packets.
        /// </summary>
        /// <param name="command">Command to be sent (not terminated).</param>
        string GetNonTerminatedData(string command, int characterDelay, bool removeEcho, TimeSpan waitDelay);

        /// <summary>
        /// Overload that uses default delay, timeout and terminators.
        /// </summary>
        string GetTerminatedData(string command);

        string GetTerminatedData(string command, int characterDelay, TimeSpan responseTimeout, List<string> terminators);

        /// <summary>
        /// True if the underlying communications channel is open.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// True if the indicator has been configured to stream data.
        /// </summary>
        bool IsStreaming { get; }

        /// <summary>
        /// Communications encoding type.
        /// </summary>
        Encoding Encoding { get; set; }

        /// <summary>
        /// True while the controller is in setup mode.
        /// </summary>
        bool IsInSetupMode { get; }
    }
}
