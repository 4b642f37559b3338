/*
 * Exposes the four numeric parts of a version and its text form.
 */
namespace EVTADOR.Common
{
	public interface IVersion
	{
		int Build { get; }
		int Major { get; }
		int Minor { get; }
		int Revision { get; }

		string ToString();
	}
}
