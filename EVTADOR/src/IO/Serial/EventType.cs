/*
 * Insertion and removal event kinds, with the explicit values 0 and 1.
 */
namespace EVTADOR.IO.Serial
{
	public enum EventType
	{
		Insertion = 0,
		Removal = 1
	}
}
