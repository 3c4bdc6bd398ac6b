namespace ZalsaRen.Red.Common.Interface
{
    /// <summary>
    /// Decryption and hashing.
    /// </summary>
    public interface ICryptogram
    {
        /// <summary>Decrypts AES cipher text to a string.</summary>
        string DecryptStringFromBytesAes(byte[] cipherText, byte[] key, byte[] iv);

        /// <summary>Decrypts AES cipher text to bytes.</summary>
        byte[] DecryptBytes(byte[] cipherText, byte[] key, byte[] iv);

        /// <summary>The HMAC of a content key.</summary>
        byte[] GenerateHMAC(byte[] symmetricKey, byte[] contentEncryptedKey);

        /// <summary>Bytes read as text in the default encoding.</summary>
        string GetDefaultEncodingString(byte[] bytes);

        /// <summary>The MD5 of a message as lowercase hex.</summary>
        string GetMD5(string message);
    }
}
