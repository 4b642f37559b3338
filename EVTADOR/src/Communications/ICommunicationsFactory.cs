/*
 * Produces the indicator communications object, given a writer for the communication log.
 */
using System.IO;
using EVTADOR.Logging;

namespace EVTADOR.Communications
{
	public interface ICommunicationsFactory
	{
		IIndicatorCommunications GetCommunications(StreamWriter commLogStream);
	}
}
