/*
 * A parameter row: its type, its code within that type and its status ("1" enabled, "0" not).
 * CheckLicense sets the status of the LanguageType rows from the licence.
 */
namespace MelsaZo.Models
{
    /// <summary>
    /// 系统参数
    /// </summary>
    public class Parameter : BaseTable
    {
        /// <summary>
        /// 参数类型
        /// </summary>
        public string ParameterTypeID { get; set; }
        /// <summary>
        /// 参数代码
        /// </summary>
        public string ParameterCode { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get; set; }
    }
}
