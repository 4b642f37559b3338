/*
 * Lets an entity report through IsTransient whether it is transient.
 */
namespace EVTADOR.Data.Entities.Base
{
	public interface ITransientEntity
	{
		bool IsTransient { get; }
	}
}
