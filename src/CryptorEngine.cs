using System;
using System.Text;
using System.Security.Cryptography;

namespace BrickPainter
{
    /// <summary>
    /// TripleDES helper. Decrypt only reverses Encrypt when both use the same key string and the
    /// same useHasing flag.
    /// </summary>
    public class CryptorEngine
    {
        /// <summary>
        /// Encrypt the given string using TripleDES algorithm.
        /// </summary>
        /// <param name="ToEncrypt">The string to be encrypted.</param>
        /// <param name="useHasing">To use Hassing algorithms or not</param>
        /// <returns>A string</returns>
        public static string Encrypt(string ToEncrypt, bool useHasing)
        {
            byte[] Results;
            byte[] KeyArray;
            byte[] ToEncryptArray = UTF8Encoding.UTF8.GetBytes(ToEncrypt);
            string key = "ENCRYPTION_KEY_PLACEHOLDER";
            TripleDESCryptoServiceProvider TDESalgorithm = new TripleDESCryptoServiceProvider();
            // With hashing, the key is the 16-byte MD5 digest, a valid TripleDES key length.
            // Without it, the raw UTF-8 bytes must be 16 or 24 long or setting Key throws.
            if (useHasing)
            {
                MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
                KeyArray = HashProvider.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                HashProvider.Clear();
            }
            else
            {
                KeyArray = UTF8Encoding.UTF8.GetBytes(key);
            }
            TDESalgorithm.Key = KeyArray;
            TDESalgorithm.Mode = CipherMode.ECB;
            // PKCS7 pads to the 8-byte block, so a 5-byte input becomes 8 bytes and an 8-byte
            // input 16 bytes (24 Base64 characters).
            TDESalgorithm.Padding = PaddingMode.PKCS7;
            ICryptoTransform Encryptor = TDESalgorithm.CreateEncryptor();
            Results = Encryptor.TransformFinalBlock(ToEncryptArray, 0, ToEncryptArray.Length);
            TDESalgorithm.Clear();
            return System.Convert.ToBase64String(Results, 0, Results.Length);
        }

        /// <summary>
        /// DeCrypt the given string using TripleDES algorithm.
        /// </summary>
        /// <param name="cypherString">The string to be decrypted.</param>
        /// <param name="useHasing">To use Hassing algorithms or not. 
        ///  This need to be true, since the data has been ecrypted by above function.
        /// </param>
        /// <returns>A string</returns>
        public static string Decrypt(string cypherString, bool useHasing)
        {
            byte[] DecryptArray;
            byte[] KeyArray;
            // Input that is not valid Base64 throws FormatException here, before any key work.
            byte[] ToDecryptArray = System.Convert.FromBase64String(cypherString);
            string key = "ENCRYPTION_KEY_PLACEHOLDER";
            TripleDESCryptoServiceProvider TDESalgorithm = new TripleDESCryptoServiceProvider();
            if (useHasing)
            {
                MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
                KeyArray = HashProvider.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                HashProvider.Clear();
            }
            else
            {
                KeyArray = UTF8Encoding.UTF8.GetBytes(key);
            }
            TDESalgorithm.Key = KeyArray;
            TDESalgorithm.Mode = CipherMode.ECB;
            TDESalgorithm.Padding = PaddingMode.PKCS7;
            ICryptoTransform ICTransform = TDESalgorithm.CreateDecryptor();
            try
            {
                // A mismatched key or flag usually fails the PKCS7 padding check and throws
                // CryptographicException.
                DecryptArray = ICTransform.TransformFinalBlock(ToDecryptArray, 0, ToDecryptArray.Length);
                TDESalgorithm.Clear();
                return UTF8Encoding.UTF8.GetString(DecryptArray, 0, DecryptArray.Length);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
    }
}
