// Stands in for CryptoForms: bytes of a text (UTF-8) and AES-CBC with System.Security.Cryptography.
// The key text is turned into a 256-bit key with SHA-256, and the IV is fitted to 16 bytes
// (cut or padded with zeros), since the texts Core/Seguridad passes have other lengths.
using System;
using System.Security.Cryptography;
using System.Text;

namespace CryptoForms
{
    public static class Crypto
    {
        public static byte[] GetBytes(string text) => Encoding.UTF8.GetBytes(text);

        public static byte[] EncryptAes(string text, string key, byte[] iv)
        {
            byte[] vector = new byte[16];
            Array.Copy(iv, vector, Math.Min(iv.Length, 16));
            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                aes.IV = vector;
                byte[] datos = Encoding.UTF8.GetBytes(text);
                using (var cifrador = aes.CreateEncryptor())
                    return cifrador.TransformFinalBlock(datos, 0, datos.Length);
            }
        }
    }
}
