/*
 * A connection that opens, reporting success as a bool, sends string data and closes.
 */
using System;

namespace EVTADOR.IO
{
	public interface IConnection
	{
		void Close();
		bool Open();
		void SendData(String data);
	}
}
