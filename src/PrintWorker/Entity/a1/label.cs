/*
 * Entity for the label table; its output_templet column is what the TCP device code reads by label
 * code.
 */
using BradeNex.Framework.Annotation;

namespace PrintWorker.Entity.a1
{
    [EntityClass(Name = "label", Text = "标签表", Remark = "")]
    public class Label
    {
        public string code;
        public string type;
        public string content;
        public string output_templet;

        public Label(string code)
        {
            this.code = code;
        }
    }
}
