/*
 * Holds a single settable page count and no behavior.
 */
namespace BradeNex.Framework.Util
{
    /// <summary>
    /// 打印队列中的一个作业
    /// </summary>
    public class PrintJob
    {
        public int TotalPages { get; set; }
    }
}
