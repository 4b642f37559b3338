/*
 * Answers role checks for the current Windows user, building a new WindowsPrincipal from
 * WindowsIdentity.GetCurrent on each call, so each check sees the identity the calling thread has
 * at that moment.
 */
namespace Core.Support.Security {

    using System.Security.Principal;

    /// <summary>
    /// IWindowsPrincipal over the principal of the current Windows user.
    /// </summary>
    public class WindowsPrincipalAdapter : IWindowsPrincipal {

        public bool IsInRole(WindowsBuiltInRole role) {
            return Current().IsInRole(role);
        }

        public bool IsInRole(string role) {
            return Current().IsInRole(role);
        }

        public bool IsInRole(SecurityIdentifier sid) {
            return Current().IsInRole(sid);
        }

        private static WindowsPrincipal Current() {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent());
        }
    }
}
