/*
 * Entity for the task table, holding only a label code.
 */
using BradeNex.Framework.Annotation;

namespace PrintWorker.Entity.a1
{
    [EntityClass(Name = "task", Text = "打印任务表", Remark = "记录每次的打印任务数据")]
    public class Task
    {
        public string label_code;

        public Task() { }
    }
}
