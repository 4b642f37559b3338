/*
 * Lets an entity be read as void, or marked void, through a settable flag.
 */
namespace EVTADOR.Data.Entities.Base
{
	public interface IVoidable
	{
		bool Void { get; set; }
	}
}
