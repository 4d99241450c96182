/*
 * Base of every stored entity: a string key and who created and last updated the row, and when.
 * A new row gets a fresh GUID as its key, since callers such as DBLicenseManage.Save add rows
 * without setting one.
 */
using System;

namespace MelsaZo.Models
{
    /// <summary>
    /// 数据表基类
    /// </summary>
    public class BaseTable
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string ID { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreateUser { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string UpdateUser { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? UpdateTime { get; set; }
    }
}
