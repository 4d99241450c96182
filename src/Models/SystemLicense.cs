/*
 * Holds one decoded licence: the processor and disk identifiers it is bound to, its expiry time
 * and grace days, the system it covers, and three JSON-array strings for companies, flow types and
 * languages. Each string is stored as-is and turned into an array only when its Licensed property
 * is read, so it is parsed again with Newtonsoft.Json on every read. A null string yields a null
 * array. Text that fails to parse yields a fallback value instead of an exception, so reading
 * these properties never throws a parse error.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelsaZo.Models
{
    /// <summary>
    /// 系统许可证
    /// </summary>
    public class SystemLicense : ILicense
    {
        /// <summary>
        /// 处理器Id
        /// </summary>
        public string CpuId { get; set; }
        /// <summary>
        /// 硬盘Id
        /// </summary>
        public string HardDiskId { get; set; }
        /// <summary>
        /// 到期日期
        /// </summary>
        public DateTimeOffset ExpireTime { get; set; }

        /// <summary>
        /// 本地到期时间
        /// </summary>
        [NotMapped]
        public DateTimeOffset ExpireTimeLocal { get { return ExpireTime.ToLocalTime(); } }
        /// <summary>
        /// 缓存天数（自到期日起的天数，此时间段依然可以正常使用）
        /// </summary>
        public int BufferDays { get; set; }
        /// <summary>
        /// 系统Id
        /// </summary>
        public string SystemId { get; set; }
        /// <summary>
        /// 系统名称
        /// </summary>
        public string SystemName { get; set; }
        /// <summary>
        /// 授权公司
        /// </summary>
        public string Company { get; set; }
        /// <summary>
        /// 获取授权的公司
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public LicenseCompany[] LicensedCompanies
        {
            // Parses Company on every read. For example
            // "[{'Code':'SZ','Name':'A','ShortName':'B'}]" gives one LicenseCompany, and a null
            // Company gives null.
            get
            {
                LicenseCompany[] licensedCompanies = null;
                try
                {
                    if (Company != null)
                    {
                        JArray jArray = JArray.Parse(Company);
                        licensedCompanies = jArray.ToObject<LicenseCompany[]>();
                    }
                }
                catch (Exception ex)
                {
                    // Any parse failure becomes a single entry with code "ER" whose Name carries
                    // the innermost exception message, so the error is visible wherever companies
                    // are listed.
                    licensedCompanies = new[] { new LicenseCompany() { Code = "ER", Name = ex.GetBaseException().Message, ShortName = "错误" } };
                }
                return licensedCompanies;
            }
        }
        /// <summary>
        /// 授权流程
        /// </summary>
        public string FlowTypes { get; set; }
        /// <summary>
        /// 授权流程类型
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public string[] LicensedFlowTypes
        {
            // Parses the same way as LicensedCompanies. On malformed text it returns an empty
            // array rather than an error entry, while a null FlowTypes still returns null.
            get
            {
                string[] LicensedFlowTypes = null;
                try
                {
                    if (FlowTypes != null)
                    {
                        JArray jArray = JArray.Parse(FlowTypes);
                        LicensedFlowTypes = jArray.ToObject<string[]>();
                    }
                }
                catch
                {
                    LicensedFlowTypes = new string[0];
                }
                return LicensedFlowTypes;
            }
        }
        /// <summary>
        /// 多语言
        /// </summary>
        public string MultiLanguages { get; set; }
        /// <summary>
        /// 授权语言
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public string[] LicensedLanguages
        {
            // CheckLicense treats a null result here as no licensed languages and an entry "**" as
            // a special case. Malformed text gives an empty array.
            get
            {
                string[] LicensedLanguages = null;
                try
                {
                    if (MultiLanguages != null)
                    {
                        JArray jArray = JArray.Parse(MultiLanguages);
                        LicensedLanguages = jArray.ToObject<string[]>();
                    }
                }
                catch
                {
                    LicensedLanguages = new string[0];
                }
                return LicensedLanguages;
            }
        }
    }
}
