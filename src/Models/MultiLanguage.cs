/*
 * A language row; licence code only reaches the set.
 */
namespace MelsaZo.Models
{
    /// <summary>
    /// 多语言
    /// </summary>
    public class MultiLanguage : BaseTable
    {
    }
}
