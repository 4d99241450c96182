/*
 * Stand-in for the outside library's Safety class, which can't be had here: only the two members
 * that AbstractLicenseManage.ParseLicenseAsString calls, handing the cryptography on to
 * BouncyCastle and .NET.
 * - RSASignatureValidate: publicKey is base64 of an X.509 SubjectPublicKeyInfo; signature is base64
 *   of an RSASSA-PKCS1-v1_5 SHA-256 signature over the UTF-8 bytes of data.
 * - DecryptAES: cipherText is base64 of a 16-byte IV followed by AES-CBC/PKCS7 cipher text; the
 *   AES key is the SHA-256 of the UTF-8 key string; the result is the UTF-8 plain text.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Security;

namespace Vito.Core.Common.Security
{
    /// <summary>
    /// Signature check and decryption of licence keys (stand-in).
    /// </summary>
    public static class Safety
    {
        /// <summary>
        /// True only when signature verifies over data with publicKey; false for anything else,
        /// malformed input included.
        /// </summary>
        public static bool RSASignatureValidate(string publicKey, string data, string signature)
        {
            try
            {
                var signer = SignerUtilities.GetSigner("SHA-256withRSA");
                signer.Init(false, PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey)));
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                signer.BlockUpdate(bytes, 0, bytes.Length);
                return signer.VerifySignature(Convert.FromBase64String(signature));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Decrypts cipherText with the AES key derived from key.
        /// </summary>
        public static string DecryptAES(string cipherText, string key)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                aes.IV = data.Take(16).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
        }
    }
}
