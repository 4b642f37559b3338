/*
 * Marks an entity that can report whether it is valid.
 */
namespace EVTADOR.Data.Entities.Base
{
	public interface IIsValid
	{
		bool IsValid { get; }
	}
}
