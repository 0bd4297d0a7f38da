/*
 * Method attribute whose path is set only by its constructor; HttpServer appends it to the
 * controller path to form a route.
 */
using System;

namespace BradeNex.Framework.Annotation
{
    /// <summary>
    /// 控制器方法的路径，例如 [RequestMapping("/abc")]
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RequestMappingAttribute : Attribute
    {
        public string Path { get; private set; }

        public RequestMappingAttribute(string path)
        {
            Path = path;
        }
    }
}
