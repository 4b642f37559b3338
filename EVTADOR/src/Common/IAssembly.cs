/*
 * Exposes the application's product name as a read-only string.
 */
namespace EVTADOR.Common
{
	public interface IAssembly
	{
		string ProductName { get; }
	}
}
