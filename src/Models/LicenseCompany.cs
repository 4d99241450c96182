/*
 * One licensed company, as listed in the JSON array of SystemLicense.Company. Not an entity.
 */
namespace MelsaZo.Models
{
    /// <summary>
    /// 授权公司
    /// </summary>
    public class LicenseCompany
    {
        /// <summary>
        /// 公司代码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 公司简称
        /// </summary>
        public string ShortName { get; set; }
    }
}
