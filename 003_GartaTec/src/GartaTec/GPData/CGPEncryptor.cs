/*
 * Encrypts and decrypts data with Rijndael in CBC mode without padding. The caller supplies the
 * key and IV, and their lengths set the key size and block size. The string overloads convert text
 * through UTF-16 and then call the byte overloads. Encrypt first pads or truncates the text to a
 * fixed byte size, and the byte overload then zero-fills it to a multiple of 32 bytes. Decrypt
 * reverses this and cuts the text at the first NUL character. Each method catches exceptions and
 * reports them through the returned GPResult instead of throwing them.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;
using MIREVO; /* GPResult */

namespace GartaTec.GPData
{
    /// <summary>
    /// A stateless helper whose members are all static, so the same key and IV must be passed to
    /// both Encrypt and Decrypt for the text to round-trip.
    /// </summary>
    class CGPEncryptor
    {
        // On return, strData will be the decrypted string
        public static GPResult Decrypt ( byte[] byteEncryptedData /* in */, 
                                         byte[] byteKey           /* in */,
                                         byte[] byteIV            /* in */,
                                        out string     strData )
        {
            GPResult result = new GPResult ();
            strData = string.Empty;

            try
            {
                byte[] byteData;
               
                // The byte overload decides the error code. On failure only the message is
                // replaced here, so ErrorCode keeps the inner code while the inner exception text
                // is overwritten.
                if ( GPResult.FAILED ( result = Decrypt ( byteEncryptedData, byteKey, byteIV, out byteData ) ) )
                {
                    result.ErrorMessage = "CGPEncryptor.Decrypt(...) failed.";
                }
                else
                {
                    UnicodeEncoding uniEncoding = new UnicodeEncoding ();
                    // The bytes are read as UTF-16 little-endian, the same encoding Encrypt uses,
                    // so each character occupies two bytes.
                    strData = uniEncoding.GetString ( byteData );

                    // Zero padding decodes to '\0' characters, and cutting at the first one
                    // recovers the text. For example, "AB" padded to 8 bytes decodes to "AB\0\0"
                    // and becomes "AB". Text that itself contains '\0' is also cut at that point.
                    int nIdx = strData.IndexOf ( '\0' );

                    if ( nIdx != -1 )
                    {
                        /* Stopped at NULL - Terminating Character */
                        strData = strData.Substring ( 0, nIdx );
                    }

                    result.ErrorCode = GPResult.S_OK;
                }
            }
            catch ( System.Exception e )
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = e.ToString ();
            }

            return ( result );
        }


        public static GPResult Encrypt ( string strData      /* in */, 
                                         uint unMaxSize      /* in */, 
                                         byte[] byteKey      /* in */, 
                                         byte[] byteIV       /* in */, 
                                         out byte[] byteEncryptedData /* out */ )
        {
            GPResult result = new GPResult ();
            byteEncryptedData = null;

            try
            {
                UnicodeEncoding uniEncoding = new UnicodeEncoding ();
                byte[] byteData = uniEncoding.GetBytes ( strData );

                // unMaxSize counts characters including one slot kept for a terminator, so the
                // buffer holds unMaxSize - 1 UTF-16 characters of 2 bytes each. For example, 11
                // gives 20 bytes. The value must be at least 1.
                uint uiAllocationSize = ( unMaxSize - 1 ) * 2;

                byte[] byteInput = null;

                // Text shorter than the buffer is zero-filled and longer text is truncated to the
                // buffer length. Only an exact fit is passed on unchanged.
                if ( byteData.Length != uiAllocationSize )
                {
                    byteInput = new byte [ uiAllocationSize ];
                    
                    for ( int i = 0; i < uiAllocationSize; i++ )
                    {
                        if ( i < byteData.Length )
                        {
                            byteInput [ i ] = byteData [ i ];
                        }
                        else
                        {
                            byteInput [ i ] = 0;
                        }
                    }
                }
                else
                {
                    byteInput = byteData;
                }
                

                // Same error handling as the string Decrypt: the inner code is kept and only the
                // message is replaced.
                if ( GPResult.FAILED ( result = Encrypt ( byteInput, byteKey, byteIV, out byteEncryptedData ) ) )
                {
                    result.ErrorMessage = "CGPEncryptor.Encrypt(...) failed.";
                }
            }
            catch ( System.Exception e )
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = e.ToString ();
            }

            return ( result );
        }


       public static GPResult Encrypt ( byte[] bytePlainData         /* in  */, 
                                        byte[] byteKEY               /* in  */, 
                                        byte[] byteIV                /* in  */, 
                                        out byte[] byteCipheredData  /* out */ )
        {
            GPResult result = new GPResult ();
            byteCipheredData = null;
            
            try
            {
                RijndaelManaged objRjdlMngd = new RijndaelManaged ();
                
                // Key size and block size come from the array lengths in bits, so a 32-byte key
                // gives 256 bits. A length that Rijndael rejects makes the setter throw, and the
                // catch below handles it.
                objRjdlMngd.KeySize = ( byteKEY.Length * 8 );
                objRjdlMngd.BlockSize = ( byteIV.Length * 8 );
                
                objRjdlMngd.Mode = CipherMode.CBC;
                // Without padding, the input must be a whole number of blocks. The 32-byte
                // rounding below provides this for 16-byte and 32-byte blocks.
                objRjdlMngd.Padding = PaddingMode.None;

                ICryptoTransform objICryptoTransform = objRjdlMngd.CreateEncryptor ( byteKEY, byteIV );


                /* Using 32 bytes block size */

                int nDataLen = 32 + ( ( bytePlainData.Length - 1 ) & ~31 );
                // nDataLen rounds the length up to a multiple of 32. For example, 20 bytes gives
                // 32 + (19 & ~31) = 32, 33 bytes gives 32 + 32 = 64, and an empty array gives 32 +
                // (-32) = 0, so nothing is encrypted.
                byte[] byteData = new byte[ nDataLen ];
                
                for ( int i = 0; i < nDataLen ; i++ )
                {
                    if ( i < bytePlainData.Length )
                    {
                        byteData [ i ] = bytePlainData [ i ];
                    }
                    else
                    {
                        byteData [ i ] = 0;
                    }
                }
                

                using ( MemoryStream objMemoryStream = new MemoryStream () )
                {
                    using ( CryptoStream objCryptoStream = new CryptoStream ( objMemoryStream, objICryptoTransform, CryptoStreamMode.Write ) )
                    {
                        objCryptoStream.Write ( byteData, 0, byteData.Length );
                        // FlushFinalBlock pushes the last block into the memory stream, so the
                        // array is read only after this call.
                        objCryptoStream.FlushFinalBlock ();

                        byteCipheredData = objMemoryStream.ToArray ();
                    }
                }

                result.ErrorCode = GPResult.S_OK;
            }
            catch ( System.Exception e )
            {
                // Reset so that callers receive null whenever an exception is reported.
                byteCipheredData = null;
                
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "Encrypt(...) :-" + e.ToString ();
            }

            return ( result );
        }


       public static GPResult Decrypt ( byte[] byteCipheredData /* in  */, 
                                        byte[] byteKEY          /* in  */, 
                                        byte[] byteIV           /* in  */, 
                                        out byte[] bytePlainData /* out */ )
        {
            GPResult result = new GPResult ();
            bytePlainData = null;

            try
            {
                RijndaelManaged objRjdlMngd = new RijndaelManaged ();
                
                objRjdlMngd.KeySize = ( byteKEY.Length * 8 );
                objRjdlMngd.BlockSize = ( byteIV.Length * 8 );

                objRjdlMngd.Mode = CipherMode.CBC;
                objRjdlMngd.Padding = PaddingMode.None;

                ICryptoTransform objICryptoTransform = objRjdlMngd.CreateDecryptor ( byteKEY, byteIV );

                using ( MemoryStream objMemoryStream = new MemoryStream ( byteCipheredData ) )
                {
                    using ( CryptoStream objCryptoStream = new CryptoStream ( objMemoryStream, objICryptoTransform, CryptoStreamMode.Read ) )
                    {
                        // With no padding the plaintext is exactly as long as the ciphertext, so
                        // the buffer is sized from the input.
                        bytePlainData = new byte[ byteCipheredData.Length ];

                        objCryptoStream.Read ( bytePlainData, 0, bytePlainData.Length );
                    }
                }

                result.ErrorCode = GPResult.S_OK;
            }
            catch ( System.Exception e )
            {
                bytePlainData = null;
                
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "Decrypt(...) :-" + e.ToString ();
            }

            return ( result );
        }
    }
}
