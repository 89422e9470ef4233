/*
 * Holds one JSON file name as a shared constant.
 */
namespace Shared
{
    public static class SharedFileNames
    {
        public const string GacsMetadataFileName = "cwa_gacs_metadata.json";
    }
}
