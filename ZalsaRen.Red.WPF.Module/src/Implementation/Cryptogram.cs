using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ZalsaRen.Red.Common.Interface;

namespace ZalsaRen.Red.WPF.Module.Implementation
{
    /// <summary>
    /// <see cref="ICryptogram"/>
    /// </summary>
    public class Cryptogram : ICryptogram
    {
        /// <summary>
        /// <see cref="ICryptogram"/>
        /// </summary>
        public string DecryptStringFromBytesAes(byte[] cipherText, byte[] key, byte[] iv)
        {
            // Empty arrays are rejected like null, always with ArgumentNullException.
            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException("cipherText");
            if (key == null || key.Length <= 0)
                throw new ArgumentNullException("Key");
            if (iv == null || iv.Length <= 0)
                throw new ArgumentNullException("IV");

            //Declare the AES object used to decrypt the data.
            AesCryptoServiceProvider aesAlg = null;

            //Declare the string used to hold
            //the decrypted text.
            string plaintext = null;

            try
            {
                //Create an AES object
                //with the specified key and IV.
                aesAlg = new AesCryptoServiceProvider();
                // PKCS7 must match the encryptor; a wrong key or corrupt data usually surfaces as
                // a padding CryptographicException here.
                aesAlg.Padding = PaddingMode.PKCS7;
                aesAlg.Key = key;
                aesAlg.IV = iv;

                //Create a decrytor to perform the stream transform.
                using (ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV))
                {

                    // Create the streams used for decryption. 
                    using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {

                            // ISO-8859-1 maps each byte to one char, so the plaintext bytes
                            // survive one-to-one in the string.
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt, System.Text.Encoding.GetEncoding("iso-8859-1")))
                            {

                                //Read the decrypted bytes from the decrypting stream
                                //and place them in a string.
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
            }
            finally
            {
                //Clear the AES object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }

            return plaintext;
        }

        /// <summary>
        /// <see cref="ICryptogram"/>
        /// </summary>
        public byte[] DecryptBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            // Same argument rules as the string decryptor: null or empty inputs throw.
            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException("cipherText");
            if (key == null || key.Length <= 0)
                throw new ArgumentNullException("Key");
            if (iv == null || iv.Length <= 0)
                throw new ArgumentNullException("IV");

            //Declare the AES object used to decrypt the data.
            AesCryptoServiceProvider aesAlg = null;

            byte[] tmpBuffBytes;
            try
            {
                //Create an AES object
                //with the specified key and IV.
                aesAlg = new AesCryptoServiceProvider();
                aesAlg.Padding = PaddingMode.PKCS7;
                aesAlg.Key = key;
                aesAlg.IV = iv;

                //Create a decrytor to perform the stream transform.
                using (ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV))
                {
                    // Create the streams used for decryption. 
                    using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            // Plaintext is never longer than ciphertext under PKCS7, so this
                            // buffer is large enough.
                            byte[] tmbBuf = new byte[cipherText.Length];

                            // A single Read call; the result is trimmed to the count actually
                            // returned, dropping padding space.
                            int count = csDecrypt.Read(tmbBuf, 0, tmbBuf.Length);
                            csDecrypt.Flush();
                            tmpBuffBytes = tmbBuf.Take(count).ToArray();
                        }
                    }
                }
            }
            finally
            {
                //Clear the AES object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }

            return tmpBuffBytes;
        }

        /// <summary>
        /// HMAC-SHA1 of the encrypted content key under the symmetric key; the result is always 20
        /// bytes.
        /// </summary>
        public byte[] GenerateHMAC(byte[] symmetricKey, byte[] contentEncryptedKey)
        {
            byte[] hmcHeadVerify = null;
            using (var hmac = new HMACSHA1(symmetricKey))
            {
                hmcHeadVerify = hmac.ComputeHash(contentEncryptedKey);
            }

            return hmcHeadVerify;
        }

        /// <summary>
        /// Get the string base the system default encoding via bytes.
        /// </summary>
        /// <param name="bytes">byte[]</param>
        /// <returns>string</returns>
        public string GetDefaultEncodingString(byte[] bytes)
        {
            // Encoding.Default is the machine's ANSI code page, so the result can differ between
            // machines.
            string content = Encoding.Default.GetString(bytes);

            return content;
        }

        /// <summary>
        /// <see cref="ICryptogram"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public string GetMD5(string message)
        {
            using (MD5 mdsHash = new MD5CryptoServiceProvider())
            {
                // UTF-8 bytes are hashed, so non-ASCII input hashes the same on every machine.
                byte[] inputBytes = Encoding.UTF8.GetBytes(message);

                byte[] hashBytes = mdsHash.ComputeHash(inputBytes);

                string result = "";
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // Two lowercase hex digits per byte give a 32-character string for MD5's 16
                    // bytes.
                    result = result + hashBytes[i].ToString("x2");
                }

                return result;
            }
        }
    }
}
