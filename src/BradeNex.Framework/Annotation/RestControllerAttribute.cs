/*
 * Class attribute whose constructor-set path is the route prefix; HttpServer routes only classes
 * that carry it and derive from HttpServletBase.
 */
using System;

namespace BradeNex.Framework.Annotation
{
    /// <summary>
    /// 控制器的路径，例如 [RestController("/demo")]
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RestControllerAttribute : Attribute
    {
        public string Path { get; private set; }

        public RestControllerAttribute(string path)
        {
            Path = path;
        }
    }
}
