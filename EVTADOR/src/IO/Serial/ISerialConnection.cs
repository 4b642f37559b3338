/*
 * A serial connection that opens, reporting success as a bool, sends string data and closes.
 */
using System;

namespace EVTADOR.IO.Serial
{
	public interface ISerialConnection
	{
		void Close();
		bool Open();
		void SendData(String data);
	}
}
