using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Reversible encryption of settings text, returned as Base64. Decrypt only reverses values made by
/// Encrypt with the same pass phrase.
/// </summary>
internal static class SettingsCipher
{
    private static string passPhrase = "S7sy3rm//23eaçw21252xdcxA358k@W2021P";

    /// <summary>
    /// Encrypt a string using TripleDES. Return the encrypted cipher text as base64
    /// </summary>
    public static string Encrypt(string toEncrypt)
    {
        // Empty input comes back unchanged in both directions. A null input throws on the Length
        // access.
        if (toEncrypt.Length == 0)
            return toEncrypt;

        System.Security.Cryptography.TripleDESCryptoServiceProvider DES;

        byte[] Results;
        System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();
        // Step 1. We hash the passphrase using MD5
        // We use the MD5 hash generator as the result is a 128 bit byte array
        // which is a valid length for the TripleDES encoder we use below
        System.Security.Cryptography.MD5CryptoServiceProvider HashProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();
        // Both methods derive the key this same way. Changing the pass phrase or the text encoding
        // makes earlier output undecryptable.
        byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(passPhrase));
        // Step 2. Create a new TripleDESCryptoServiceProvider object
        DES = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
        // Step 3. Setup the encoder
        DES.Key = TDESKey;
        DES.Mode = System.Security.Cryptography.CipherMode.ECB;
        // TripleDES uses 8-byte blocks and PKCS7 always adds padding. For example, 5 bytes encrypt
        // to 8 and 8 bytes to 16, and 16 bytes become 24 Base64 characters.
        DES.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
        // Step 4. Convert the input string to a byte[]
        byte[] DataToEncrypt = UTF8.GetBytes(toEncrypt);
        // Step 5. Encrypt the data
        try
        {
            Results = DES.CreateEncryptor().TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
        }
        finally
        {
            // Cleared in finally so the providers are released even when the transform throws.
            DES.Clear();
            HashProvider.Clear();
        }

        // Step 6. Return the encrypted string as a base64 encoded string
        return Convert.ToBase64String(Results);
    }

    public static string Decrypt(string toDecrypt)
    {
        if (toDecrypt.Length == 0)
            return toDecrypt;

        System.Security.Cryptography.TripleDESCryptoServiceProvider DES;

        byte[] Result;
        System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();
        // Step 1. We hash the passphrase using MD5
        // We use the MD5 hash generator as the result is a 128 bit byte array
        // which is a valid length for the TripleDES encoder we use below
        System.Security.Cryptography.MD5CryptoServiceProvider HashProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(passPhrase));
        // Step 2. Create a new TripleDESCryptoServiceProvider object
        DES = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
        // Step 3. Setup the decoder
        DES.Key = TDESKey;
        DES.Mode = System.Security.Cryptography.CipherMode.ECB;
        DES.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
        // Step 4. Convert the input string to a byte[]
        byte[] DataToDecrypt = Convert.FromBase64String(toDecrypt);
        // Step 5. Attempt to decrypt the string
        try
        {
            Result = DES.CreateDecryptor().TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
        }
        finally
        {
            DES.Clear();
            HashProvider.Clear();
        }
        // Step 6. Return the decrypted string in UTF8 format
        return UTF8.GetString(Result);
    }
}
