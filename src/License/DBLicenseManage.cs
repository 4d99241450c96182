/*
 * Stores licence keys in the database, one LicenseConfig row per machine, keyed by the hardware
 * string from GetHardwareInfo. Load finds this machine's row and parses its key. When there is no
 * row, or the row's key is empty, Load falls back to the default expired licence. Save clears the
 * cached licence, then inserts or updates that row.
 */
using System;
using System.Linq;
using MelsaZo.Menu.EF;
using MelsaZo.Models;


namespace MelsaZo.License
{
    /// <summary>
    /// 许可证管理 - 数据库存储
    /// </summary>
    public sealed class DBLicenseManage : AbstractLicenseManage
    {
        /// <summary>
        /// Verifies key signatures; decryptKey below decrypts the licence body.
        /// </summary>
        const string publicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAm55l8y8P1akSwH6HSG0CLW3QUTz9aoSopoAlGgZtqF/fzk7zzRYghy7uBfHeE1C5dH81geOJ28u5nGuP+s9VeJL/AZwVxT+3Skpq8adGA/zxwmr3iCaajSeBeiviMS/yDFEheKkTtwJy2zvqoTm28g19mR1va65vhk78ObOqByG6vDKQY/eGgZ/UMRFLqkJ7AJxRxExJEKt6DK/N+hrrUQ7Z810nw9b8FlMcqfKPnFPz2krsiDAddPUmzjaJMO5EqQxNuP7mObhlKADeJJpXwJfX7a3rkflF3sS5Dpn8xTeJwaV8mR1Qz89RtLjGrkKP7JfLiYQiVqScz8SrTI0OowIDAQAB";
        const string decryptKey = "<DECRYPT_KEY>";

        /// <summary>
        /// 读取并校验许可证
        /// </summary>
        public override SystemLicense Load()
        {
            SystemLicense systemLicense = null;

           string hw = GetHardwareInfo();
            var license = Db.LicenseConfigs.FirstOrDefault(f => f.RequestSN == hw);
            if (license != null && !string.IsNullOrEmpty(license.License))
            {
                // If the stored key fails verification, ParseLicense returns null, and that null
                // is returned as is, without the default-licence fallback.
                systemLicense = ParseLicense(publicKey, decryptKey, license.License);
            }
            else
            {
                systemLicense = GenerateDefaultLicense();
            }


            return systemLicense;


        }


        /// <summary>
        /// 保存授权
        /// </summary>
        /// <param name="licenseKey"></param>
        /// <returns></returns>
        public override int Save(string licenseKey, string userId)
        {
            base.Save(licenseKey, userId);
            // The key is not verified before saving. The lookup uses the same hardware string as
            // Load, so saving again on the same machine overwrites the row. Returns the number of
            // rows Entity Framework wrote.
            string hw = GetHardwareInfo();
            var license = Db.LicenseConfigs.FirstOrDefault(f => f.RequestSN == hw);
            if (license == null)
            {
                Db.LicenseConfigs.Add(new LicenseConfig()
                {
                    RequestSN = GetHardwareInfo(),
                    License = licenseKey,
                    CreateUser = userId,
                    CreateTime = DateTime.Now
                });
            }
            else
            {
                license.License = licenseKey;
                license.UpdateTime = DateTime.Now;
                license.UpdateUser = userId;
            }
            return Db.SaveChanges();
        }
    }
}
