using System;
using System.IO;

namespace CtxUtility
{
    public static class CtxUtils
    {
        public static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[81920];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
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
