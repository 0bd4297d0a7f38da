using System.Collections.Generic;

namespace BradeNex.Framework.Data
{
    /// <summary>
    /// 参数名不含 @，每个参数绑定到 SQL 中的 @name
    /// </summary>
    public class SqlParameters : Dictionary<string, object>
    {
    }
}
