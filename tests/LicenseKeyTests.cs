/*
 * Parsing a key made with the test's own RSA key pair and AES key, the keys that give
 * "", and the licence's parsed lists.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MelsaZo.License;
using MelsaZo.Models;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace MelsaZo.Tests
{
    public class LicenseKeyTests
    {
        /// <summary>
        /// Both Encrypt and Safety.DecryptAES turn this string into the 256-bit AES key by hashing
        /// its UTF-8 bytes with SHA-256.
        /// </summary>
        const string AesKey = "test-only aes key";
        /// <summary>
        /// MultiLanguages is itself a string holding a JSON array, the form that SystemLicense
        /// parses into LicensedLanguages.
        /// </summary>
        const string LicenseJson = "{'CpuId':'C1','HardDiskId':'D1','ExpireTime':'2030-01-02T00:00:00+00:00','BufferDays':7,'SystemName':'S','MultiLanguages':\"['zh']\"}";

        readonly AsymmetricCipherKeyPair keyPair;
        readonly string publicKey;
        readonly FileLicenseManage manage = new FileLicenseManage();

        public LicenseKeyTests()
        {
            var generator = new RsaKeyPairGenerator();
            // Each test instance gets a fresh 1024-bit RSA pair, so no signature from one test can
            // verify in another.
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            keyPair = generator.GenerateKeyPair();
            // The public key is base64 of the X.509 SubjectPublicKeyInfo, the form
            // RSASignatureValidate reads.
            publicKey = Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(keyPair.Public).GetEncoded());
        }

        string Encrypt(string plain)
        {
            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(AesKey));
                byte[] bytes = Encoding.UTF8.GetBytes(plain);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);
                // This mirrors DecryptAES: the random 16-byte IV from Aes.Create goes in front of
                // the CBC/PKCS7 cipher text, and the whole is base64-encoded.
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        string Sign(string data)
        {
            var signer = SignerUtilities.GetSigner("SHA-256withRSA");
            signer.Init(true, keyPair.Private);
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            signer.BlockUpdate(bytes, 0, bytes.Length);
            // Gives a base64 SHA-256withRSA signature over the UTF-8 bytes, the one
            // RSASignatureValidate checks.
            return Convert.ToBase64String(signer.GenerateSignature());
        }

        [Fact]
        public void ParseLicense_SignedKey_GivesTheEncryptedLicence()
        {
            string cipher = Encrypt(LicenseJson);
            // A key is the base64 cipher text, then "|signed=", then a signature over that cipher
            // text, not over the plain JSON.
            var license = manage.ParseLicense(publicKey, AesKey, cipher + "|signed=" + Sign(cipher));

            Assert.Equal("C1", license.CpuId);
            Assert.Equal("D1", license.HardDiskId);
            // ExpireTime keeps the +00:00 offset written in the JSON.
            Assert.Equal(new DateTimeOffset(2030, 1, 2, 0, 0, 0, TimeSpan.Zero), license.ExpireTime);
            Assert.Equal(7, license.BufferDays);
            Assert.Equal(new[] { "zh" }, license.LicensedLanguages);
        }

        [Fact]
        public void ParseLicenseAsString_MalformedOrBadlySignedKey_GivesEmpty()
        {
            string cipher = Encrypt(LicenseJson);
            string signature = Sign(cipher);
            string otherCipher = Encrypt("{}");

            // Each of these cases must give "": an empty key, no separator, the separator twice,
            // an empty signature, and a valid signature paired with a different cipher text.
            Assert.Equal("", manage.ParseLicenseAsString(publicKey, AesKey, ""));
            Assert.Equal("", manage.ParseLicenseAsString(publicKey, AesKey, cipher + signature));
            Assert.Equal("", manage.ParseLicenseAsString(publicKey, AesKey, cipher + "|signed=" + signature + "|signed=" + signature));
            Assert.Equal("", manage.ParseLicenseAsString(publicKey, AesKey, cipher + "|signed="));
            Assert.Equal("", manage.ParseLicenseAsString(publicKey, AesKey, otherCipher + "|signed=" + signature));
            // Where the string is "", ParseLicense answers null.
            Assert.Null(manage.ParseLicense(publicKey, AesKey, otherCipher + "|signed=" + signature));
        }

    }

    public class SystemLicenseTests
    {
        [Fact]
        public void LicensedLists_ParseGoodNullAndMalformedText()
        {
            var good = new SystemLicense
            {
                Company = "[{'Code':'SZ','Name':'A','ShortName':'B'}]",
                FlowTypes = "['F1','F2']",
                MultiLanguages = "['zh','en']"
            };
            // The licensed lists are parsed from the JSON text held in Company, FlowTypes and
            // MultiLanguages.
            Assert.Equal("SZ", good.LicensedCompanies.Single().Code);
            Assert.Equal(new[] { "F1", "F2" }, good.LicensedFlowTypes);
            Assert.Equal(new[] { "zh", "en" }, good.LicensedLanguages);

            var none = new SystemLicense();
            // Where the text is unset, each list is null rather than empty.
            Assert.Null(none.LicensedCompanies);
            Assert.Null(none.LicensedFlowTypes);
            Assert.Null(none.LicensedLanguages);

            var bad = new SystemLicense { Company = "[{", FlowTypes = "not json", MultiLanguages = "{}" };
            // Malformed company text gives one entry with Code "ER"; bad flow-type text, and "{}",
            // which is an object rather than an array, give empty lists.
            Assert.Equal("ER", bad.LicensedCompanies.Single().Code);
            Assert.Empty(bad.LicensedFlowTypes);
            Assert.Empty(bad.LicensedLanguages);
        }
    }
}
