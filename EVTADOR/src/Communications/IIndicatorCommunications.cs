using System;
using System.Collections.Generic;
using System.Text;

namespace EVTADOR.Communications
{
	/// <summary>
	/// The connection must be opened before any send, and disposing of it releases the connection.
	/// </summary>
	public interface IIndicatorCommunications : IDisposable
	{
		#region Properties

		Encoding Encoding { get; set; }
		bool IsInSetupMode { get; }
		bool IsOpen { get; }
		bool IsStreaming { get; }

		#endregion

		#region Delegates and Events

		/// <summary>
		/// Receiving handlers may set Cancel to stop a receive early.
		/// </summary>
		event EventHandler<ReceivingEventArgs> Receiving;
		event EventHandler<SendingEventArgs> Sending;

		#endregion

		#region Methods

		void Close();
		/// <summary>
		/// Non-terminated reads end after a quiet period, not on a terminator.
		/// </summary>
		string GetNonTerminatedData(string command);
		/// <summary>
		/// waitDelay must be greater than zero, because the quiet-period processors reject zero and
		/// negative values.
		/// </summary>
		string GetNonTerminatedData(string command, int characterDelay, bool removeEcho, TimeSpan waitDelay);
		/// <summary>
		/// Terminated reads end when a terminator arrives or the response timeout runs out.
		/// </summary>
		string GetTerminatedData(string command);
		/// <summary>
		/// Terminators found inside the echoed command do not count.
		/// </summary>
		string GetTerminatedData(string command, int characterDelay, TimeSpan responseTimeout, List<string> terminators);
		void Open();

		/// <summary>
		/// Sends data to the indicator
		/// </summary>
		/// <param name="data">data to send</param>
		/// <param name="characterDelay">delay in ms between characters</param>
		/// <remarks>Make sure the sucker is open before doing it.</remarks>
		/// <returns>Returns the response from the indicator</returns>
		string SendData(string data, int characterDelay);

		bool SendImmediateCommand(string command);

		/// <summary>
		/// Sends an immediate command
		/// </summary>
		/// <param name="command">Command to be sent</param>
		/// <param name="characterDelay">Delay between characters in ms</param>
		/// <param name="responseTimeout">Time to wait for response</param>
		/// <param name="maxRetryCount">Maximum number of times to retry no response received</param>
		/// <returns>Return true if no errors was encountered in response.</returns>
		bool SendImmediateCommand(string command, int characterDelay, TimeSpan responseTimeout, int maxRetryCount);

		#endregion
	}
}
