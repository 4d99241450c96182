/*
 * A company row; licence code only reaches the set.
 */
namespace MelsaZo.Models
{
    /// <summary>
    /// 公司
    /// </summary>
    public class Company : BaseTable
    {
    }
}
