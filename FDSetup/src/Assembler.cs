using System;
using System.IO;

namespace FDSetup
{
    // Builds the AES-256 plaintext key blob for Password from the key file that ships beside the flash tool.
    internal static class Assembler
    {
        public const string KeyFileName = "Password.key";

        private static readonly byte[] BLOB_HEADER = { 0x08, 0x02, 0x00, 0x00, 0x0e, 0x66, 0x00, 0x00 };   // PLAINTEXTKEYBLOB, CUR_BLOB_VERSION, CALG_AES_256

        // keyBlob is null when the key file is missing.
        public static void Assemble(out byte[] keyBlob)
        {
            keyBlob = null;

            RequiredComponents components = new RequiredComponents();
            string keyFile = Path.Combine(Path.GetDirectoryName(components.AppPath + components.HpqFlashExePath), KeyFileName);
            if (!File.Exists(keyFile))
            {
                Global.log.Error("Missing key file " + keyFile);
                return;
            }

            byte[] key = File.ReadAllBytes(keyFile);
            keyBlob = new byte[BLOB_HEADER.Length + 4 + key.Length];
            Array.Copy(BLOB_HEADER, keyBlob, BLOB_HEADER.Length);
            Array.Copy(BitConverter.GetBytes((uint)key.Length), 0, keyBlob, BLOB_HEADER.Length, 4);
            Array.Copy(key, 0, keyBlob, BLOB_HEADER.Length + 4, key.Length);
            Array.Clear(key, 0, key.Length);
        }
    }
}
