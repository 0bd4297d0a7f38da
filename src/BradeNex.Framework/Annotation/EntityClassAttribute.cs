/*
 * Class attribute carrying three optional strings, a name, a display text and a remark, with no
 * behavior of its own.
 */
using System;

namespace BradeNex.Framework.Annotation
{
    /// <summary>
    /// 实体类对应的数据表
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EntityClassAttribute : Attribute
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string Remark { get; set; }
    }
}
