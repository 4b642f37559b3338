/*
 * Creates a serial connection for the given name.
 */
namespace EVTADOR.IO.Serial
{
	public interface ISerialConnectionFactory
	{
		ISerialConnection Create(string name);
	}
}
