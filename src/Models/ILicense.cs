/*
 * Describes a licence: its hardware binding, expiry and grace days, system identity, and
 * JSON-array strings for companies, flow types and languages, each with a parsed array view.
 * SystemLicense implements it.
 */
using System;

namespace MelsaZo.Models
{
    /// <summary>
    /// 许可证接口
    /// </summary>
    public interface ILicense
    {
        /// <summary>
        /// 处理器Id
        /// </summary>
        string CpuId { get; set; }
        /// <summary>
        /// 硬盘Id
        /// </summary>
        string HardDiskId { get; set; }
        /// <summary>
        /// 到期日期
        /// </summary>
        DateTimeOffset ExpireTime { get; set; }
        /// <summary>
        /// 本地到期时间
        /// </summary>
        DateTimeOffset ExpireTimeLocal { get; }
        /// <summary>
        /// 缓存天数（自到期日起的天数，此时间段依然可以正常使用）
        /// </summary>
        int BufferDays { get; set; }
        /// <summary>
        /// 系统Id
        /// </summary>
        string SystemId { get; set; }
        /// <summary>
        /// 系统名称
        /// </summary>
        string SystemName { get; set; }
        /// <summary>
        ///授权公司
        /// </summary>
        string Company { get; set; }
        /// <summary>
        /// Parsed from Company. SystemLicense returns null here when Company is null.
        /// </summary>
        LicenseCompany[] LicensedCompanies { get; }
        /// <summary>
        /// 授权流程类别
        /// </summary>
        string FlowTypes { get; set; }
        string[] LicensedFlowTypes { get; }
        /// <summary>
        /// A JSON array of language codes; LicensedLanguages exposes it in parsed form.
        /// </summary>
        string MultiLanguages { get; set; }
        string[] LicensedLanguages { get; }
    }
}
