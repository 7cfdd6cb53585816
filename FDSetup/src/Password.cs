/*
 * Encrypts a password held in a SecureString with AES-256 and writes the result to a small binary
 * file. EncryptAndSavePswdStr drives the path: it gets a key blob from Assembler.Assemble, checks
 * its header and pulls out the 32-byte raw key with CopyRawKeyFromBlob, encrypts the password's
 * UTF-16 bytes through EncryptPswd, and passes the ciphertext to CreatePswdFile. Each copy of key,
 * password text and ciphertext is overwritten by the Erase helpers once used, through finally
 * blocks on exception paths too. The file holds an 8-byte signature, a 2-byte length and at most
 * 48 bytes of ciphertext.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using FDSetup.Dasl;
using System.Security.AccessControl;

namespace FDSetup
{
    internal sealed class Password
    {
        // AES with 256 bit key produces a byte stream of up to 48 bytes in length
        // The file stores a signature, then 2 bytes with the length of the byte stream
        private const int   MAX_ENCRYPTED_PSWD_LENGTH = 48;

        // Blob & crypto AES definitions
        // Used to provide context to the crypto encryption/decryption
        private const uint  AES_256_KEY_LENGTH_BYTES      = 32;
        /// <summary>
        /// Sets the IV length, since CreateEncryptor needs an IV of one AES block.
        /// </summary>
        private const uint  AES_BLOCK_SIZE_BYTES          = 16;
        /// <summary>
        /// These three values, together with a zero reserved field, are the only header that
        /// CopyRawKeyFromBlob accepts.
        /// </summary>
        private const byte  PLAINTEXTKEYBLOB              = 0x8;
        private const byte  CUR_BLOB_VERSION              = 2;
        private const uint  CALG_AES_256                  = 0x660e;

        /// <summary>
        /// Private so the class cannot be instantiated; every member is static.
        /// </summary>
        private Password() { }
        
        /// <summary>
        /// Written byte for byte at the start of each file by CreatePswdFile.
        /// </summary>
        private static readonly byte[]  PSWD_FILE_SIGNATURE  = { 0x5f, 0x48, 0x50, 0x50, 0x57, 0x31, 0x32, 0x5f }; // _HPPW12_

        // Layout of the plaintext key blob

        [StructLayout( LayoutKind.Sequential, Pack = 1 ) ]
        private struct BLOBHEADER
        {
            /// <summary>
            /// With Pack = 1 the header is exactly 8 bytes (1 + 1 + 2 + 4), so PtrToStructure maps
            /// it directly onto the first 8 bytes of the blob.
            /// </summary>
            public byte   bType;
            public byte   bVersion;
            public ushort reserved;
            public uint   aiKeyAlg;
        };

        // copy key from AES plaintext key blob, return the raw key
        private static bool CopyRawKeyFromBlob( byte[] keyBlob, out byte[] rawKey )
        {
            rawKey = null;
            if( null == keyBlob ) return false;
            bool sts = false;
            // Pinning fixes the array's address so PtrToStructure can read the header from it; the
            // handle is freed on both the reject path and the normal path.
            GCHandle hPKblob = GCHandle.Alloc( keyBlob, GCHandleType.Pinned );
            if( hPKblob.IsAllocated )
            {
                BLOBHEADER  blobHead = (BLOBHEADER)(Marshal.PtrToStructure( hPKblob.AddrOfPinnedObject(), typeof(BLOBHEADER)));
                // verify the key blob we are operating on
                if( PLAINTEXTKEYBLOB != blobHead.bType || CUR_BLOB_VERSION != blobHead.bVersion ||
                    0 != blobHead.reserved || CALG_AES_256 != blobHead.aiKeyAlg ) 
                {
                    hPKblob.Free();
                    return false;
                }
                // continue to extract key
                int    nPos = Marshal.SizeOf(blobHead);
                // Sizes follow from the header: nPos is 8, so the key length is read from bytes 8
                // to 11 and the key is copied from bytes 12 to 43, which means the blob must be at
                // least 44 bytes long.
                uint   rawkeyLen = BitConverter.ToUInt32( keyBlob, nPos );
                nPos += 4;
                // Any length other than 32 makes the method return false, so a true result always
                // comes with a 32-byte rawKey.
                sts = ( 0 < nPos && rawkeyLen == AES_256_KEY_LENGTH_BYTES );
                if( sts )
                {
                    rawKey = new byte[rawkeyLen];
                    Array.Copy( keyBlob, nPos, rawKey, 0, rawkeyLen );
                }
                hPKblob.Free();
            }
            return sts;
        }

        // AES crypto transform
        private static byte [] EncryptPswd( ICryptoTransform encryptor, SecureString ssPswd )
        {
            MemoryStream    memStream       = null;
            CryptoStream    cryptoStream    = null;
            char []         encodePswd      = null;
            byte []         encodePswdBytes = null;
            byte []         encryptedPswd   = null;
            StringBuilder   sbPswd          = null;
            try
            {
                // allocate buffer to store encrypted data
                memStream    = new MemoryStream( MAX_ENCRYPTED_PSWD_LENGTH + PSWD_FILE_SIGNATURE.Length + 0x02 );
                // Bytes written to cryptoStream reach memStream encrypted; memStream's starting
                // capacity of 58 bytes equals the largest possible file (48 + 8 + 2).
                cryptoStream = new CryptoStream( memStream, encryptor, CryptoStreamMode.Write );

                // Get clear text as byte[] for encryption
                sbPswd          = DASLWrapper.SecureStringToStringBuilder( ssPswd );
                // The text goes into a char array so the copy can be wiped afterwards;
                // Encoding.Unicode then yields two bytes per character.
                encodePswd      = new char[sbPswd.Length];
                for( int nCount = 0; nCount < sbPswd.Length; ++nCount ) encodePswd[nCount] = sbPswd[nCount];
                encodePswdBytes = Encoding.Unicode.GetBytes( encodePswd, 0, encodePswd.Length );
                // encrypt
                cryptoStream.Write( encodePswdBytes, 0, encodePswdBytes.Length );
            }
            finally
            {
                if( null != sbPswd )          EraseStringBuilder( sbPswd );
                if( null != encodePswd )      EraseCharArray( encodePswd );
                if( null != encodePswdBytes ) EraseByteArray( encodePswdBytes );
                if( null != cryptoStream )
                {
                    // Disposing the CryptoStream flushes the final padded block, so it has to
                    // happen before ToArray or that block would be missing; ToArray still works
                    // after the CryptoStream has closed memStream.
                    cryptoStream.Dispose();
                    cryptoStream = null;
                    encryptedPswd = memStream.ToArray();
                    memStream = null;
                }
                else if( null != memStream ) 
                {
                    memStream.Dispose();
                    memStream = null;
                }
            }
            return ( encryptedPswd );
        }

        // destructor for StringBuilder
        private static void EraseStringBuilder( StringBuilder sb )
        {
            // erase with alternating 0XAA 0X55 0xFF pattern
            for( int n = 0; n < sb.Length; sb[n] = (char)0xAAAA, ++n );
            // Four passes, with the buffer finishing as all zeros; the char and byte erasers use
            // the same scheme.
            for( int n = 0; n < sb.Length; sb[n] = (char)0x5555, ++n );
            for( int n = 0; n < sb.Length; sb[n] = (char)0xFFFF, ++n);
            for( int n = 0; n < sb.Length; sb[n] = '\0', ++n );
        }

        // erasing 'char' array
        private static void EraseCharArray( char [] buf )
        {
            for( int n = 0; n < buf.Length; buf[n] = (char)0xAAAA, ++n );
            for( int n = 0; n < buf.Length; buf[n] = (char)0x5555, ++n );
            for( int n = 0; n < buf.Length; buf[n] = (char)0xFFFF, ++n );
            for( int n = 0; n < buf.Length; buf[n] = '\0', ++n );
        }

        // erasing 'byte' array
        private static void EraseByteArray( byte [] buf )
        {
            for( int n = 0; n < buf.Length; buf[n] = (byte)0xAA, ++n );
            for( int n = 0; n < buf.Length; buf[n] = (byte)0x55, ++n );
            for( int n = 0; n < buf.Length; buf[n] = (byte)0xFF, ++n );
            for( int n = 0; n < buf.Length; buf[n] = (byte)0x00, ++n );
        }

        // Create pswd file and write encrypted content to the file.
        private static void CreatePswdFile( string sPath, byte [] encryptedPswd )
        {
            FileStream    tmpFileStream  = null;
            try
            {
                // FileMode.Create replaces any existing file, and FileShare.None keeps other opens
                // out while it is being written.
                tmpFileStream  = new FileStream( sPath, FileMode.Create, FileAccess.Write, FileShare.None );
                // The length is written with BitConverter in the machine's byte order, so on a
                // little-endian machine a 32-byte ciphertext gives the bytes 0x20 0x00.
                using( BinaryWriter tmpFileWriter = new BinaryWriter( tmpFileStream ) )
                {
                    // The writer now owns the stream and disposes it; clearing the local stops the
                    // finally block from disposing it again, while a failed writer construction
                    // leaves it set so it is still disposed.
                    tmpFileStream  = null;
                    // Write signature
                    tmpFileWriter.Write( PSWD_FILE_SIGNATURE, 0, PSWD_FILE_SIGNATURE.Length );
                    // Write content length - 2 bytes
                    tmpFileWriter.Write( BitConverter.GetBytes((ushort)encryptedPswd.Length), 0, 2 );
                    // Write encrypted content
                    tmpFileWriter.Write( encryptedPswd, 0, encryptedPswd.Length );
                }
            }
            finally
            {
                if( null != tmpFileStream )  tmpFileStream.Dispose();
            }
        }


        //////////////////////////////////////////////
        /// PUBLIC METHODS
        //////////////////////////////////////////////

        // Encrypt and save secure password
        public static void EncryptAndSavePswdStr( SecureString ssPswd, string sPath )
        {
            byte []  AES256_Key      = null;
            byte []  psKey           = null;
            byte []  AES_IV          = null;
            byte []  encryptedPswd   = null;

            try
            {
                // Generate AES encryption key
                Assembler.Assemble( out AES256_Key );
                // If the blob fails the header or length checks, the else branch throws "Unable to
                // parse key".
                if( CopyRawKeyFromBlob( AES256_Key, out psKey ) )
                {
                    // Erase Plain Text Blob...key material is in psKey
                    EraseByteArray( AES256_Key );
                    // The plaintext blob is wiped as soon as the raw key has been copied out,
                    // leaving psKey as the only copy.
                    AES256_Key = null;

                    AES_IV = new byte[AES_BLOCK_SIZE_BYTES];

                    using( System.Security.Cryptography.AesCryptoServiceProvider AES256CSP = new System.Security.Cryptography.AesCryptoServiceProvider() )
                    {
                        using( ICryptoTransform enc = AES256CSP.CreateEncryptor( psKey, AES_IV ) )
                        {
                            // Encrypt password
                            encryptedPswd = EncryptPswd( enc, ssPswd );
                            // With the provider's default PKCS7 padding, the ciphertext is 2n
                            // bytes rounded up to the next multiple of 16, always adding at least
                            // one byte. For example, 10 characters give 20 bytes and 32 of
                            // ciphertext, 23 give 46 and 48, and 24 give 48 and 64, which is
                            // rejected as too long. So the limit is 23 characters.
                            if( null != encryptedPswd && 0 <= encryptedPswd.Length && encryptedPswd.Length <= MAX_ENCRYPTED_PSWD_LENGTH ) 
                            {
                                CreatePswdFile( sPath, encryptedPswd );
                                // The ciphertext is wiped once it is in the file; nulling it keeps
                                // the finally block from erasing it a second time.
                                EraseByteArray( encryptedPswd );
                                encryptedPswd = null;
                            }
                            else 
                            {
                                throw new CryptographicException( encryptedPswd.Length > MAX_ENCRYPTED_PSWD_LENGTH ? "Data is too long" : "Unable to encrypt data" );
                            }
                        }
                        // Clear releases the provider's own copy of the key material before it is
                        // disposed.
                        AES256CSP.Clear();
                    }
                }
                else throw new CryptographicException( "Unable to parse key" );
            }
            finally
            {
                // Covers the exception paths, where any buffer still set holds key, IV or
                // ciphertext bytes.
                if( null != AES256_Key )    EraseByteArray( AES256_Key );
                if( null != psKey )         EraseByteArray( psKey );
                if( null != AES_IV )        EraseByteArray( AES_IV );
                if( null != encryptedPswd ) EraseByteArray( encryptedPswd );
            }
        }
    }
}
