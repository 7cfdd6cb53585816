/*
 * Passes password queries straight to the firmware settings provider and converts a SecureString
 * into a StringBuilder. Provider codes come back untouched, so callers such as BiosData map them
 * to meanings themselves.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using DASLProvider;

namespace FDSetup.Dasl
{
    // Calls into the firmware settings provider; every call returns the provider's error code (0 = success).
    public static class DASLWrapper
    {
        public static int IsPasswordSet(string setting, out bool isSet)
        {
            return Provider.IsPasswordSet(setting, out isSet);
        }

        public static int CheckPassword(string setting, string password)
        {
            return Provider.CheckPassword(setting, password);
        }

        // The caller erases the returned buffer.
        public static StringBuilder SecureStringToStringBuilder(SecureString secure)
        {
            StringBuilder sb = new StringBuilder(secure.Length);
            IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                for (int i = 0; i < secure.Length; i++)
                {
                    // The unmanaged copy is UTF-16, so each character takes two bytes; for
                    // example, character 3 is read from byte offset 6.
                    sb.Append((char)Marshal.ReadInt16(ptr, i * 2));
                }
            }
            finally
            {
                // ZeroFreeGlobalAllocUnicode wipes the unmanaged copy before freeing it, and
                // because it sits in finally it runs even if reading throws.
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
            return sb;
        }
    }
}
