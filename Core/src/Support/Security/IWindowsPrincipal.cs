/*
 * Checks role membership by built-in role, by role name or by security identifier.
 */
namespace Core.Support.Security {

    using System.Security.Principal;

    public interface IWindowsPrincipal {

        bool IsInRole(WindowsBuiltInRole role);

        bool IsInRole(string role);

        bool IsInRole(SecurityIdentifier sid);
    }
}
