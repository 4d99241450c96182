using MelsaZo.Models;

namespace MelsaZo.License
{
    /// <summary>
    /// 许可证(数据库)
    /// </summary>
    public class LicenseConfig : BaseTable
    {
        /// <summary>
        /// 申请序列号
        /// </summary>
        public string RequestSN { get; set; }
        /// <summary>
        /// 许可证
        /// </summary>
        public string License { get; set; }

    }
}
