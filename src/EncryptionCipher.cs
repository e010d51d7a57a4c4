using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The storage encoding of saved values: AES-CBC with a key and IV derived from fixed phrases,
/// written as Base64 text. Decrypt throws on a missing value or on text that is not a cipher text,
/// so each caller's catch leaves that one value at its default.
/// </summary>
public static class EncryptionCipher
{
    private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("QUARENEX.CannonGolf.Preferences.Key"));
    private static readonly byte[] iv = MD5.HashData(Encoding.UTF8.GetBytes("QUARENEX.CannonGolf.Preferences.IV"));

    // Strict decoding: bytes that are not valid UTF-8 throw instead of becoming replacement marks.
    private static readonly UTF8Encoding utf8 = new UTF8Encoding(false, true);

    public static string Encrypt(string plainText)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = key;
            return Convert.ToBase64String(aes.EncryptCbc(utf8.GetBytes(plainText), iv));
        }
    }

    public static string Decrypt(string cipherText)
    {
        if (string.IsNullOrEmpty(cipherText))
        {
            throw new ArgumentException("No stored value to decrypt.", "cipherText");
        }
        using (var aes = Aes.Create())
        {
            aes.Key = key;
            // FromBase64String throws on text that is not Base64, DecryptCbc on a wrong length or
            // padding, and the strict decoder on bytes that are not text.
            return utf8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), iv));
        }
    }
}
