using System.Security.Principal;

namespace GalretiaUtility
{
    public static class GalretiaUtils
    {
        /// <summary>
        /// True when the current user is in the built-in Administrators role.
        /// </summary>
        public static bool IsAdministrator()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
