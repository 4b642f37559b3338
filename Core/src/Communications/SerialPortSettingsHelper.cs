/*
 * Supplies the fixed sets of choices offered for serial and network connection settings, plus the
 * port names found by the injected IAvailableSerialPorts. Each option property calls a static
 * builder that returns a new list on every read, so a caller can change what it gets without
 * affecting later reads.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Communications
{
	public class SerialPortSettingsHelper : ISerialPortSettingsHelper
	{
		#region Fields

		private readonly IAvailableSerialPorts m_availableSerialPorts;

		#endregion Fields

		#region Constructors

		public SerialPortSettingsHelper(IAvailableSerialPorts availableSerialPorts)
		{
			m_availableSerialPorts = availableSerialPorts;
		}

		#endregion Constructors

		#region Properties

		public IEnumerable<int> BaudRates => GetAllowableBaudRates();

		public IEnumerable<Parity> Parity => GetAllowableParity();

		public IEnumerable<StopBits> StopBits => GetAllowableStopBits();

		public IEnumerable<int> DataBits => GetAllowableDataBits();

		/// <summary>
		/// Port discovery is asynchronous and fully delegated; this class neither caches nor
		/// filters the names.
		/// </summary>
		public Task<IEnumerable<string>> GetPortNamesAsync()
		{
			return m_availableSerialPorts.GetAsync();
		}

		#endregion Properties
		private static CancellationToken CreateCancellationToken()
		{
			var cancellationTokenSource = new CancellationTokenSource();
			cancellationTokenSource.CancelAfter(TimeSpan.FromMilliseconds(1000));
			return cancellationTokenSource.Token;
		}

		public IEnumerable<CommunicationMethods> ComMethods => GetAllowableComMethods();
		/// <summary>
		/// Eight baud rates in ascending order. Data bits are 7 or 8, parity is None, Odd or Even,
		/// and stop bits are One or Two.
		/// </summary>
		private static IEnumerable<int> GetAllowableBaudRates()
		{
			return new List<int>{9600,
				19200,
				38400,
				57600,
				115200,
				230400,
				450000,
				460800 };
		}


		private static IEnumerable<CommunicationMethods> GetAllowableComMethods()
		{
			return new List<CommunicationMethods> { CommunicationMethods.TCPIP, CommunicationMethods.Serial };
		}

		private static IEnumerable<int> GetAllowableDataBits()
		{
			return new List<int> { 7, 8 };
		}

		private static IEnumerable<Parity> GetAllowableParity()
		{
			return new List<Parity>{System.IO.Ports.Parity.None,
				System.IO.Ports.Parity.Odd,
				System.IO.Ports.Parity.Even };
		}

		private static IEnumerable<StopBits> GetAllowableStopBits()
		{
			return new List<StopBits>{System.IO.Ports.StopBits.One,
				System.IO.Ports.StopBits.Two};
		}
	}
}
