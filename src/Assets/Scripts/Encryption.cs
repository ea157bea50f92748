/*
 * Encrypts and decrypts strings with AES under one 256-bit key that is derived once when the type
 * loads. The stored form is base64 of a fresh random IV followed by the ciphertext, so the same
 * text encrypts to a different string each time. Decryption reads the IV back from the front of
 * that data.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class Encryption
{
    // AES-256 key for the PlayerPrefs cipher, derived once from the game's own passphrase and salt.
    private static readonly byte[] mKey = new Rfc2898DeriveBytes("NukeYourNeighbor.PlayerPrefs", Encoding.UTF8.GetBytes("Telleren.NYN2"), 1000).GetBytes(32);

    // Returns base64 of a fresh IV followed by the AES-CBC ciphertext of the UTF-8 text.
    public static string EncryptStringToString(string value)
    {
        // Null and empty both give an empty string, and DecryptStringToString turns empty back
        // into empty, so an empty value round-trips without any IV.
        if (string.IsNullOrEmpty(value))
            return string.Empty;

        using (Aes aes = Aes.Create())
        {
            aes.Key = mKey;
            aes.GenerateIV();

            using (MemoryStream stream = new MemoryStream())
            {
                // The IV is written first and left unencrypted so that DecryptStringToString can
                // take it from the first block.
                stream.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(value);
                    crypto.Write(data, 0, data.Length);
                }
                // This is read only after the CryptoStream's using block has disposed it, which
                // writes the final padded block; reading inside that block would drop it.
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }

    public static string DecryptStringToString(string value)
    {
        if (string.IsNullOrEmpty(value))
            return string.Empty;

        byte[] data = Convert.FromBase64String(value);

        using (Aes aes = Aes.Create())
        {
            // The AES block size is 128 bits, so bytes 0 to 15 are the IV and the ciphertext
            // starts at offset 16. Data shorter than 16 bytes, or with the wrong key or padding,
            // throws.
            byte[] iv = new byte[aes.BlockSize / 8];
            Array.Copy(data, iv, iv.Length);
            aes.Key = mKey;
            aes.IV = iv;

            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
