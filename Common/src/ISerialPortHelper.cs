/*
 * Wraps creation of System.IO.Ports.SerialPort. Each Create overload adds one more setting, in
 * order: port name, baud rate, parity, data bits and stop bits. GetPortNames lists the ports, and
 * InfiniteTimeout exposes a timeout value.
 */
using System.IO.Ports;

namespace Common
{
   public interface ISerialPortHelper
   {
      int InfiniteTimeout { get; }

      SerialPort Create();

      SerialPort Create(string portName);

      SerialPort Create(string portName, int baudRate);

      SerialPort Create(string portName, int baudRate, Parity parity);

      SerialPort Create(string portName, int baudRate, Parity parity, int dataBits);

      SerialPort Create(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits);

      string[] GetPortNames();
   }
}
