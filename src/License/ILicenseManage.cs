/*
 * Defines a licence manager for any ILicense type. It loads and saves a stored key, verifies and
 * decrypts keys, and answers whether the current licence is valid, expired or inside its grace
 * window. AbstractLicenseManage implements it for SystemLicense, and its database and file
 * subclasses supply Load and Save.
 */
using System;
using MelsaZo.Models;

namespace MelsaZo.License
{
    /// <summary>
    /// 许可证管理接口
    /// </summary>
    public interface ILicenseManage<TLicense>
        where TLicense : ILicense
    {
        /// <summary>
        /// 许可证
        /// </summary>
        TLicense CurrentLicense
        {
            get;
        }
        /// <summary>
        /// 解析许可证
        /// </summary>
        /// <param name="licenseKey">许可证Key</param>
        /// <param name="publicKey">验证许可证签名的公钥</param>
        /// <param name="decryptKey">解密夹带在许可证里的字段时需要的密钥</param>
        /// <returns></returns>
        TLicense ParseLicense(string publicKey, string decryptKey, string licenseKey);

        /// <summary>
        /// In AbstractLicenseManage this returns the decrypted licence JSON, or an empty string
        /// when the key is empty, malformed, or has a bad signature.
        /// </summary>
        string ParseLicenseAsString(string publicKey, string decryptKey, string licenseKey);

        /// <summary>
        /// 读取许可证
        /// </summary>
        TLicense Load();
        /// <summary>
        /// 保存许可证
        /// </summary>
        /// <param name="licenseKey"></param>
        /// <returns></returns>
        int Save(string licenseKey, string userId);
        /// <summary>
        /// 许可证是否有效（供外部调用）
        /// </summary>
        bool LicenseValid();
        /// <summary>
        /// 权限是否已经过期（供外部调用）
        /// </summary>
        bool LicenseExpired();
        /// <summary>
        /// 权限期限将到（供外部调用）
        /// </summary>
        bool LicenseExpireSoon();

        /// <summary>
        /// Brings the enabled state of language parameters in the store into line with the current
        /// licence's language list.
        /// </summary>
        void CheckLicense();

        /// <summary>
        /// 获取授权的到期日期
        /// </summary>
        /// <returns></returns>
        DateTimeOffset GetExpireDate();
        /// <summary>
        /// 获取授权到期日之后的有效授权缓冲截止日期
        /// </summary>
        /// <returns></returns>
        DateTimeOffset GetStopDate();
        /// <summary>
        /// 获取硬件信息
        /// </summary>
        /// <returns></returns>
        string GetHardwareInfo();
    }
}
