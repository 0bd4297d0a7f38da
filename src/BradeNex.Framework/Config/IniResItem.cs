namespace BradeNex.Framework.Config
{
    /// <summary>
    /// ini 文件中的一项 key=value
    /// </summary>
    public class IniResItem
    {
        public string key;
        public string value;
    }
}
