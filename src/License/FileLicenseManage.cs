/*
 * Keeps the licence key in License.json, in the process's current working directory, as a
 * serialised LicenseConfig whose License property holds the key. Load reads and parses that file.
 * It falls back to the default expired licence when the file is missing, unreadable, or holds a
 * key that fails verification. Load then assigns the result to CurrentLicense itself. Save
 * overwrites the file with the new key after clearing the cached licence.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System.IO;
using MelsaZo.Menu.EF;
using MelsaZo.Models;

namespace MelsaZo.License
{
    /// <summary>
    /// 许可证管理 - 文件存储
    /// </summary>
    public sealed class FileLicenseManage : AbstractLicenseManage
    {
        const string publicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAm55l8y8P1akSwH6HSG0CLW3QUTz9aoSopoAlGgZtqF/fzk7zzRYghy7uBfHeE1C5dH81geOJ28u5nGuP+s9VeJL/AZwVxT+3Skpq8adGA/zxwmr3iCaajSeBeiviMS/yDFEheKkTtwJy2zvqoTm28g19mR1va65vhk78ObOqByG6vDKQY/eGgZ/UMRFLqkJ7AJxRxExJEKt6DK/N+hrrUQ7Z810nw9b8FlMcqfKPnFPz2krsiDAddPUmzjaJMO5EqQxNuP7mObhlKADeJJpXwJfX7a3rkflF3sS5Dpn8xTeJwaV8mR1Qz89RtLjGrkKP7JfLiYQiVqScz8SrTI0OowIDAQAB";
        const string decryptKey = "<DECRYPT_KEY>";

        /// <summary>
        /// 读取并校验许可证
        /// </summary>
        public override SystemLicense Load()
        {
            SystemLicense systemLicense = null;

            // The path depends on the working directory at the time of the call, so Load and Save
            // must run with the same directory to find the same file.
            string rootDir = Directory.GetCurrentDirectory();

            string licenseFileName = rootDir + "\\License.json";
            if (File.Exists(licenseFileName))
            {
                using (StreamReader file = new StreamReader(licenseFileName))
                {
                    try
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        serializer.NullValueHandling = NullValueHandling.Ignore;
                        JsonReader reader = new JsonTextReader(file);

                        // Any read, parse or verification error is swallowed by the catch below,
                        // and systemLicense stays null, so the default licence is used.
                        var license = serializer.Deserialize<LicenseConfig>(reader);
                        if (license != null)
                        {
                            systemLicense = ParseLicense(publicKey, decryptKey, license.License);
                        }
                        reader.Close();
                    }
                    catch
                    {
                    }
                }
            }
            if (systemLicense == null)
            {
                systemLicense = GenerateDefaultLicense();
            }
            // Assigning CurrentLicense clears the cached licence and validity result, then caches
            // this licence for an hour.
            CurrentLicense = systemLicense;
            return systemLicense;
        }

        /// <summary>
        /// 保存授权
        /// </summary>
        /// <param name="licenseKey"></param>
        /// <returns></returns>
        public override int Save(string licenseKey, string userId)
        {
            // File.Create truncates any existing file. The key is written unverified, as UTF-8
            // JSON of a LicenseConfig with only License set. Write errors reach the caller,
            // because nothing here catches them; otherwise the method always returns 1.
            base.Save(licenseKey,userId);

            var license = new LicenseConfig {License = licenseKey};
            string jsonLicense = JsonConvert.SerializeObject(license);


            string rootDir = Directory.GetCurrentDirectory();
            string licenseFileName = rootDir + "\\License.json";
            FileStream stream = File.Create(licenseFileName);
            byte[] buffer = new System.Text.UTF8Encoding().GetBytes(jsonLicense);
            stream.Write(buffer, 0, buffer.Length);
            stream.Flush();
            stream.Close();
            return 1;
        }
    }
}
