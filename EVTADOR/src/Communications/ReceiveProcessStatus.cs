/*
 * Reports the outcome of a receive pass; the receive processors set Unknown on entry and
 * Cancelled, Success or TimeoutElapsed on exit.
 */
namespace EVTADOR.Communications
{
	public enum ReceiveProcessStatus
	{
		Unknown,
		Cancelled,
		Success,
		Failure,
		TimeoutElapsed
	}
}
