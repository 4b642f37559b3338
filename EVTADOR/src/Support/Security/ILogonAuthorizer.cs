/*
 * Asynchronously builds a principal for a given identity.
 */
using System.Threading.Tasks;
using System.Security.Principal;

namespace EVTADOR.Support.Security
{
	public interface ILogonAuthorizer
	{
		Task<IPrincipal> GetPrincipal(IIdentity identity);
	}
}
