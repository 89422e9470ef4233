using System;
using System.IO;

namespace CtxUtility
{
    public static class CtxUtils
    {
        public static void CopyStream(Stream input, Stream output)
        {
            input.CopyTo(output);
        }

        /// <summary>
        /// EndsWith that is false, not an exception, for a null string.
        /// </summary>
        public static bool CustomEndsWith(this string value, string suffix, StringComparison comparison)
        {
            return value != null && suffix != null && value.EndsWith(suffix, comparison);
        }
    }
}
