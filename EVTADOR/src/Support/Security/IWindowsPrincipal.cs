/*
 * Checks role membership by built-in role, by role name or by security identifier.
 */
using System.Security.Principal;

namespace EVTADOR.Support.Security
{
	public interface IWindowsPrincipal
	{
		bool IsInRole(WindowsBuiltInRole role);
		bool IsInRole(string role);
		bool IsInRole(SecurityIdentifier sid);
	}
}
