using System;
using System.Security.Cryptography;
using System.Text;

namespace Encrypter
{
    /// <summary>
    /// Encrypts a string with Rijndael (CBC) into Base64 text and back. The key is derived from
    /// the pass phrase and salt with the named hash and iteration count (keySize bits); the
    /// initial vector is the ASCII text of initVector, cut or padded with zeros to the 16-byte
    /// block. Decrypting with other parameters than encrypting throws.
    /// </summary>
    public static class RijndaelSimple
    {
        public static string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm,
            int passwordIterations, string initVector, int keySize)
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            using (ICryptoTransform t = Transform(true, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize))
            {
                return Convert.ToBase64String(t.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm,
            int passwordIterations, string initVector, int keySize)
        {
            byte[] cipher = Convert.FromBase64String(cipherText);
            using (ICryptoTransform t = Transform(false, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize))
            {
                return Encoding.UTF8.GetString(t.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static ICryptoTransform Transform(bool encrypt, string passPhrase, string saltValue, string hashAlgorithm,
            int passwordIterations, string initVector, int keySize)
        {
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, Encoding.ASCII.GetBytes(saltValue), hashAlgorithm, passwordIterations);
            byte[] key = password.GetBytes(keySize / 8);
            byte[] iv = Encoding.ASCII.GetBytes(initVector);
            Array.Resize(ref iv, 16);
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.Mode = CipherMode.CBC;
            return encrypt ? rijndael.CreateEncryptor(key, iv) : rijndael.CreateDecryptor(key, iv);
        }
    }
}
