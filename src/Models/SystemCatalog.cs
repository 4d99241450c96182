/*
 * A system catalogue entry; the default licence takes its system id and name from the first row.
 */
namespace MelsaZo.Models
{
    /// <summary>
    /// 系统目录
    /// </summary>
    public class SystemCatalog : BaseTable
    {
        /// <summary>
        /// 系统名称
        /// </summary>
        public string Name { get; set; }
    }
}
