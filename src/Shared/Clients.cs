/*
 * Two string constants, each holding its own member name.
 */
namespace Shared
{
    public static class Clients
    {
        public const string CEB = "CEB";
        public const string CWA = "CWA";
    }
}
