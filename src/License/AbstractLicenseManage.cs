/*
 * Verifies and decrypts licence keys, binds the licence to this machine's first processor and
 * first disk drive, and works out expiry with a grace period. The current licence is kept in the
 * process-wide MemoryCache. Subclasses supply Load, which reads the stored key; the CurrentLicense
 * getter calls it lazily whenever the cache has no entry. Save clears the cached licence and the
 * cached validity result, so the next read reloads. LicenseValid first runs CheckLicense, which
 * rewrites language parameter statuses in the database, and then compares hardware and dates.
 * Hardware identifiers are cached with no expiry; the licence and the validity result are cached
 * for one hour.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Caching;
using System.Collections.Generic;
using System.Linq;
using Vito.Core.Common.Security;
using MelsaZo.Menu.EF;
using MelsaZo.Models;
using System.Management;

namespace MelsaZo.License
{
    /// <summary>
    /// 许可证管理基类
    /// </summary>
    public abstract class AbstractLicenseManage : ILicenseManage<SystemLicense>
    {
        /// <summary>
        /// 缓存
        /// </summary>
        protected readonly ObjectCache Cache;
        /// <summary>
        /// 数据库对象
        /// </summary>
        protected readonly ILicenseStore<LicenseConfig> Db;

        /// <summary>
        /// 许可证
        /// </summary>
        public SystemLicense CurrentLicense
        {
            // On a cache miss this calls Load and stores its result for one hour; a null result
            // is not cached and is returned as null. AddOrGetExisting keeps an entry that another
            // caller added first, and the value is then read back from the cache.
            get
            {
                if (Cache[cacheKeyCurrentLicense] == null)
                {
                    var absolute = DateTimeOffset.Now.AddHours(1);
                    var task = Load();
                    if (task != null) Cache.AddOrGetExisting(cacheKeyCurrentLicense, task, absolute);


                }
                return Cache[cacheKeyCurrentLicense] == null ? null : (SystemLicense)Cache[cacheKeyCurrentLicense];
            }
            // Both cached entries are cleared first so that an old validity result is not paired
            // with the new licence; then the value is cached for one hour.
            protected set
            {
                ResetCache();
                Cache.Set(cacheKeyCurrentLicense, value, DateTimeOffset.Now.AddHours(1));
            }
        }
        /// <summary>
        /// Each manager gets its own LicenseContext, but Cache is MemoryCache.Default, so every
        /// manager in the process shares the cached licence, validity and hardware entries.
        /// </summary>
        public AbstractLicenseManage()
        {
            Db = new LicenseContext();
            Cache = MemoryCache.Default;
        }

        /// <summary>
        /// 读取许可证
        /// </summary>
        public abstract SystemLicense Load();
        /// <summary>
        /// 解析许可证
        /// </summary>
        /// <param name="licenseKey">许可证Key</param>
        /// <param name="publicKey">验证许可证签名的公钥</param>
        /// <param name="decryptKey">解密夹带在许可证里的字段时需要的密钥</param>
        /// <returns></returns>
        public virtual SystemLicense ParseLicense(string publicKey, string decryptKey, string licenseKey)
        {
            // Returns null when ParseLicenseAsString returns an empty string, which happens for a
            // malformed key or a failed signature check.
            SystemLicense systemLicense = null;
            string licenseJson = ParseLicenseAsString(publicKey, decryptKey, licenseKey);
            if (!string.IsNullOrEmpty(licenseJson))
            {
                systemLicense = JsonConvert.DeserializeObject<SystemLicense>(licenseJson);
            }
            return systemLicense;
        }

        /// <summary>
        /// A key has the form "&lt;encrypted text&gt;|signed=&lt;signature&gt;". The signature is
        /// checked with publicKey over the encrypted text exactly as given, and only after that is
        /// the text AES-decrypted with decryptKey. An empty key gives "". A missing separator gives
        /// "". More than one separator gives "". An empty side gives "", since RemoveEmptyEntries
        /// drops it; for example "abc|signed=" splits into one part. A bad signature also gives "".
        /// </summary>
        public virtual string ParseLicenseAsString(string publicKey, string decryptKey, string licenseKey)
        {
            string licenseJson = "";

            if (!string.IsNullOrEmpty(licenseKey))
            {
                string[] keyConponent = licenseKey.Split(new[] { "|signed=" }, StringSplitOptions.RemoveEmptyEntries);
                if (keyConponent.Length == 2)
                {
                    string enLicense = keyConponent[0];
                    string signature = keyConponent[1];
                    if (Safety.RSASignatureValidate(publicKey, enLicense, signature))
                    {
                        licenseJson = Safety.DecryptAES(enLicense, decryptKey);
                    }
                }
            }

            return licenseJson;
        }

        /// <summary>
        /// 保存授权
        /// </summary>
        /// <param name="licenseKey"></param>
        /// <returns></returns>
        public virtual int Save(string licenseKey, string userId)
        {
            // The base version only clears the cached entries and reports 1. Subclasses call it
            // before writing the key, so the next CurrentLicense read reloads from storage.
            ResetCache();
            return 1;
        }


        /// <summary>
        /// 重置缓冲
        /// </summary>
        protected void ResetCache()
        {
            Cache.Remove(cacheKeyCurrentLicense);
            Cache.Remove(cacheKeyWhetherIsCompared);
        }
        /// <summary>
        /// These keys live in the process-wide MemoryCache.Default, so any other code that uses the
        /// same names shares these entries.
        /// </summary>
        const string cacheKeyCurrentLicense = "CurrentLicense";
        const string cacheKeyWhetherIsCompared = "LCompared";
        /// <summary>
        /// 许可证是否有效（供外部调用）
        /// </summary>
        public bool LicenseValid()
        {
            // A missing licence is invalid, and the database is not touched.
            if (CurrentLicense == null)
            {
                return false;
            }
            // CheckLicense runs on every call, even when the result below comes from the cache.
            CheckLicense();
            // The licence is valid only when both hardware identifiers match exactly and the
            // current time is not past ExpireTime plus BufferDays.
            var whetherIsCompared = CurrentLicense.CpuId == GetCPUId() && CurrentLicense.HardDiskId == GetHardDiskId() && !LicenseExpired();//硬件不变,时间不超时
            var absolute = DateTimeOffset.Now.AddHours(1);
            // AddOrGetExisting keeps an existing entry. For up to an hour after the first check,
            // later calls return that first result until ResetCache clears it.
            Cache.AddOrGetExisting(cacheKeyWhetherIsCompared, whetherIsCompared, absolute);

            return (bool)Cache[cacheKeyWhetherIsCompared];
        }

        public void CheckLicense()
        {
            // Syncs the LanguageType rows of the parameter table with the licence. A null language
            // list becomes [""], which matches no row. If the list contains "**", every language
            // row with status "1" is set to "0". Otherwise each row is set to "1" when its
            // ParameterCode is listed and to "0" when it is not. For example, ["A"] enables the
            // row with code A and disables every other language row.
            var LicensedLanguages = CurrentLicense.LicensedLanguages ?? new string[] { "" };
            if (LicensedLanguages.Any(f => f == "**"))
            {
                var data = Db.Parameters.Where(f => f.ParameterTypeID == "LanguageType" && f.Status == "1");
                // Count() runs a database query, and SaveChanges is called only when at least one
                // row matched.
                if (data != null && data.Count() > 0)
                {
                    foreach (var item in data)
                    {
                        item.Status = "0";
                    }
                    Db.SaveChanges();
                }
            }
            else
            {
                var data = Db.Parameters.Where(f => f.ParameterTypeID == "LanguageType");
                if (data != null && data != null && data.Count() > 0)
                {
                    foreach (var item in data)
                    {
                        if (!LicensedLanguages.Contains(item.ParameterCode))
                        {
                            if (item.Status == "1") item.Status = "0";
                        }
                        else
                        {
                            if (item.Status != "1") item.Status = "1";
                        }
                    }
                    Db.SaveChanges();
                }
            }
        }
        /// <summary>
        /// 判断权限是否已经过期（供外部调用）
        /// </summary>
        /// <returns></returns>
        public bool LicenseExpired()
        {
            // Compares in UTC against ExpireTime plus BufferDays. For example, a licence that
            // expired 10 days ago with 15 buffer days has its stop date 5 days ahead, so it is not
            // yet expired.
            return GetStopDate().ToUniversalTime() < DateTimeOffset.UtcNow;
        }
        /// <summary>
        /// 权限期限将到（供外部调用）
        /// </summary>
        /// <returns></returns>
        public bool LicenseExpireSoon()
        {
            // True only inside the grace window: past ExpireTime but not past ExpireTime plus
            // BufferDays. For example, with 15 buffer days, expiry 3 days ago gives true. Expiry
            // 20 days ago gives false, and so does a licence that has not yet reached ExpireTime.
            return GetExpireDate().ToUniversalTime() < DateTimeOffset.UtcNow && GetStopDate().ToUniversalTime() >= DateTimeOffset.UtcNow;
        }



        /// <summary>
        /// 获取授权的到期日期
        /// </summary>
        /// <returns></returns>
        public DateTimeOffset GetExpireDate()
        {
            // With no licence, this returns the current time.
            return CurrentLicense == null ? DateTimeOffset.Now : CurrentLicense.ExpireTime;
        }
        /// <summary>
        /// 获取授权到期日之后的有效授权缓冲截止日期
        /// </summary>
        /// <returns></returns>
        public DateTimeOffset GetStopDate()
        {
            // For example, an expiry on day 0 with BufferDays 15 gives a stop date on day 15.
            return CurrentLicense == null ? DateTimeOffset.Now : GetExpireDate().AddDays(CurrentLicense.BufferDays);
        }

        /// <summary>
        /// 获取硬件信息
        /// </summary>
        /// <returns></returns>
        public string GetHardwareInfo()
        {
            // Returns "<cpu>|<disk>". DBLicenseManage stores and looks up this exact string as
            // RequestSN, so changing its format detaches licences already stored.
            return $@"{GetCPUId()}|{GetHardDiskId()}";
        }

        /// <summary>
        /// 返回设备CPUID（供内部调用）
        /// </summary>
        /// <returns>设备CPUID</returns>
        private string GetCPUId()
        {
            // Queries WMI for the processor with DeviceId 'CPU0' and caches its trimmed
            // ProcessorID with no expiry. Failures are swallowed, so the method can return null,
            // and the query is then tried again on the next call.
            if (Cache["CPUId"] == null)
            {
                try
                {
                    ManagementObjectSearcher Searcher = new ManagementObjectSearcher("Select * From win32_processor where DeviceId = 'CPU0'");
                    ManagementObjectCollection queryCollection = Searcher.Get();
                    foreach (ManagementObject mo in queryCollection)
                    {
                        string cpuId = mo["ProcessorID"].ToString();
                        // Only the first returned processor is used.
                        Cache.Set("CPUId", cpuId?.Trim(), DateTimeOffset.MaxValue);
                        break;
                    }
                }
                catch
                {
                }
            }
            return (string)Cache["CPUId"];

        }

        /// <summary>
        /// 返回硬盘ID（供内部调用）
        /// </summary>
        /// <returns>硬盘ID</returns>
        private string GetHardDiskId()
        {
            // Takes the first disk whose DeviceId ends in DRIVE0 and has a non-blank serial
            // number. If no disk qualifies, or WMI throws, the CPU id is stored instead, so on
            // such machines both halves of GetHardwareInfo hold the same value.
            if (Cache["HardDiskId"] == null)
            {
                try
                {
                    ManagementObjectSearcher Searcher = new ManagementObjectSearcher("Select * From Win32_DiskDrive where DeviceId like '%DRIVE0'");
                    ManagementObjectCollection queryCollection = Searcher.Get();
                    foreach (ManagementObject mo in queryCollection)
                    {
                        string HardDiskId = mo["SerialNumber"].ToString();
                        if (!string.IsNullOrWhiteSpace(HardDiskId))
                        {
                            Cache.Set("HardDiskId", HardDiskId?.Trim(), DateTimeOffset.MaxValue);
                            break;
                        }
                    }
                    if (Cache["HardDiskId"] == null)
                    {
                        var cpuID = GetCPUId();//如果在服务器上获取不到序列号，则取cpu序列号
                        Cache.Set("HardDiskId", cpuID, DateTimeOffset.MaxValue);
                    }
                }
                catch
                {
                    var cpuID = GetCPUId();//如果在服务器上获取不到序列号，则取cpu序列号
                    Cache.Set("HardDiskId", cpuID, DateTimeOffset.MaxValue);
                }
            }
            return (string)Cache["HardDiskId"];

        }

        /// <summary>
        /// Builds a licence with no hardware ids and "**" for flows and languages. Its expiry is 16
        /// days before DateTimeOffset.MaxValue and it has 15 buffer days, so the stop date lands
        /// one day before MaxValue. The system id and name come from the first SystemCatalogs row,
        /// or are null if that table is empty.
        /// </summary>
        protected SystemLicense GenerateTestLicense()
        {
            var license = new SystemLicense()
            {
                FlowTypes = "['**']",
                MultiLanguages = "['**']",
            };
            var expireTime = DateTimeOffset.MaxValue;
            license.ExpireTime = expireTime.AddDays(-16);
            license.SystemId = Db.SystemCatalogs.FirstOrDefault()?.ID;
            license.SystemName = Db.SystemCatalogs.FirstOrDefault()?.Name;
            license.BufferDays = 15;
            license.Company= "[{'Code':'SZ','Name':'示例信息技术有限公司','ShortName':'示例'}]";
            return license;
        }

        /// <summary>
        /// Expires 16 days before now and has 15 buffer days, so its stop date is already one day
        /// past and LicenseExpired is true from the start. It has no hardware ids, and its company
        /// entry is marked unlicensed.
        /// </summary>
        protected SystemLicense GenerateDefaultLicense()
        {
            return new SystemLicense()
            {
                FlowTypes = "['**']",
                MultiLanguages = "['**']",
                ExpireTime = DateTimeOffset.Now.AddDays(-16),
                SystemId = Db.SystemCatalogs.FirstOrDefault()?.ID ,
                SystemName = Db.SystemCatalogs.FirstOrDefault()?.Name,
                BufferDays = 15,
                Company = "[{'Code':' ','Name':'未授权','ShortName':'未授权'}]"
            };
        }




    }
}
