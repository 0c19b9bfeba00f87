/*
 * Encrypts and decrypts strings with Triple DES in ECB mode, deriving the cipher key from the MD5
 * hash of the UTF-8 key text and carrying the ciphertext as Base64.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace RateBL
{
    public class Simple3Des
    {

        public static string Encrypt(string source, string key)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
            // MD5 yields 16 bytes, a key length Triple DES accepts.
            byte[] keyArr = hashMD5.ComputeHash(Encoding.UTF8.GetBytes(key));

            des.Key = keyArr;
            des.Mode = CipherMode.ECB;

            // The default padding fills whole 8-byte blocks, so a 5-byte input becomes 8 bytes and
            // then 12 Base64 characters.
            byte[] buff = Encoding.UTF8.GetBytes(source);
            return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(buff, 0, buff.Length));
        }

        public static string Decrypt(string encodedText, string key)
        {

            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
            byte[] keyArr = hashMD5.ComputeHash(Encoding.UTF8.GetBytes(key));

            des.Key = keyArr;
            des.Mode = CipherMode.ECB;

            // Needs the same key text used to encrypt; a wrong key or altered text may throw while
            // the padding is removed.
            byte[] buff = Convert.FromBase64String(encodedText);
            return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(buff, 0, buff.Length));

        }
    }
}
