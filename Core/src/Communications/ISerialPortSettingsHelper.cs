/*
 * Supplies the choices for communications setup. Port names are fetched asynchronously. Baud rate,
 * data bits, parity and stop bits are enumerables using System.IO.Ports types.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading.Tasks;

namespace Core.Communications
{
    public interface ISerialPortSettingsHelper
    {
        Task<IEnumerable<string>> GetPortNamesAsync();

        IEnumerable<int> BaudRates { get; }

        IEnumerable<CommunicationMethods> ComMethods { get; }

        IEnumerable<int> DataBits { get; }

        IEnumerable<Parity> Parity { get; }

        IEnumerable<StopBits> StopBits { get; }
    }
}
