using System;
using System.IO;
using System.Security.Cryptography;

public static class RijnaelCryptoHelper
{
    public static string Encrypt(string plainText, byte[] key, byte[] IV)
    {
        // Instantiate a new Rijndael object to perform string symmetric encryption
        var encryptor = new RijndaelManaged();
        // Block size follows the IV length in bytes, so a 16-byte IV gives 128-bit blocks; the
        // caller must pass the same IV to Decrypt.
        encryptor.BlockSize = IV.Length * 8;

        // Set key and IV
        encryptor.Key = key;
        encryptor.IV = IV;

        // Create the encryptor transform
        ICryptoTransform encryptTransform = encryptor.CreateEncryptor(encryptor.Key, encryptor.IV);

        byte[] encryptedBytes;

        // Instantiate a new MemoryStream object to contain the encrypted bytes
        using (MemoryStream memoryStream = new MemoryStream())
        {
            // Instantiate a new CryptoStream object to process the data and write it to the 
            // memory stream
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptTransform, CryptoStreamMode.Write))
            {
                // Disposing the writer flushes it and closes the CryptoStream, which writes the
                // final padded block before the memory stream is read.
                using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                {
                    streamWriter.Write(plainText);                    
                }

                // Retrieve the resulting encrypted byte array
                encryptedBytes = memoryStream.ToArray();
            }
        }

        // Return the encrypted bytes as a string
        return GetString(encryptedBytes);
    }

    public static string Decrypt(string cipherText, byte[] key, byte[] IV)
    {
        // Throws FormatException if the text is not valid Base64.
        byte[] bytes = GetBytes(cipherText);

        string result = null;
        using (RijndaelManaged decAlg = new RijndaelManaged())
        {
            //Create the streams used for decryption.
            decAlg.BlockSize = IV.Length * 8;
            // Set key and IV
            decAlg.Key = key;
            decAlg.IV = IV;
            ICryptoTransform decryptTransform = decAlg.CreateDecryptor(decAlg.Key, decAlg.IV);
            using (MemoryStream msDecrypt = new MemoryStream(bytes))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptTransform, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // Read the decrypted bytes from the decrypting stream
                        // and place them in a string.
                        result = srDecrypt.ReadToEnd();                        
                    }
                }
            }
        }

        return result;
    }

    private static byte[] GetBytes(string str)
    {
        return System.Convert.FromBase64String(str);
    }

    private static string GetString(byte[] bytes)
    {
        return System.Convert.ToBase64String(bytes);
    }
}
