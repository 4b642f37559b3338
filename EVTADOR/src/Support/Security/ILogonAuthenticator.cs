/*
 * Asynchronously checks a user name and a SecureString password, producing an identity.
 */
using System.Security;
using System.Security.Principal;
using System.Threading.Tasks;

namespace EVTADOR.Support.Security
{
	public interface ILogonAuthenticator
	{
		Task<IIdentity> Authenticate(string userName, SecureString password);
	}
}
