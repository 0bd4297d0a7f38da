/*
 * Small HTTP server for controllers and static files. Start first scans the assembly for
 * [RestController] classes deriving from HttpServletBase. It maps each public [RequestMapping]
 * method to a normalized "/controller/method" route, opens an HttpListener on the prefixes and
 * starts a background accept loop. Listen hands each request to the thread pool. Handle answers
 * CORS preflights and strips the prefix path, then runs the matched method on a new controller
 * instance and writes its answer as JSON; otherwise it serves a file under webRoot or replies 404.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;
using BradeNex.Framework.Annotation;
using BradeNex.Framework.Http;
using BradeNex.Framework.Util;

namespace BradeNex.Framework.Misc
{
    /// <summary>
    /// HTTP 服务：把 "控制器路径 + 方法路径" 的请求交给 [RestController] 类的 [RequestMapping] 方法，
    /// 以 JSON 应答；其他路径为 webRoot 下的文件，否则 404。
    /// 调用 Start 的线程有 SynchronizationContext（界面线程）时，控制器方法在该线程上运行。
    /// </summary>
    public class HttpServer
    {
        /// <summary>
        /// Relaxed escaping leaves non-ASCII text such as Chinese unescaped in the JSON reply.
        /// </summary>
        private static readonly JsonSerializerOptions JSON_OPTIONS = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// Case-insensitive, so a request for "/Demo/Abc" reaches the route "/demo/abc".
        /// </summary>
        private readonly Dictionary<string, MethodInfo> routes = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Path parts of the listening prefixes, which RelativePath strips from request paths.
        /// </summary>
        private readonly List<string> basePaths = new List<string>();
        private HttpListener listener;
        private SynchronizationContext context;
        private string webRoot;

        public void Start(List<string> prefixes, Assembly assembly, string webRoot)
        {
            this.webRoot = Path.GetFullPath(webRoot);
            // Null when Start runs on a thread without a SynchronizationContext; controller
            // methods then run on pool threads.
            this.context = SynchronizationContext.Current;

            foreach (Type type in assembly.GetTypes())
            {
                RestControllerAttribute controller = type.GetCustomAttribute<RestControllerAttribute>();
                // Handle casts new instances to HttpServletBase, so classes that do not derive
                // from it are skipped.
                if (controller == null || !typeof(HttpServletBase).IsAssignableFrom(type)) continue;
                // Mapped methods are called with no arguments, and their class is created through
                // Activator.CreateInstance.
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    RequestMappingAttribute mapping = method.GetCustomAttribute<RequestMappingAttribute>();
                    if (mapping != null)
                    {
                        // For example [RestController("/demo/")] with [RequestMapping("abc")]
                        // gives "/demo/abc"; a later duplicate route replaces an earlier one.
                        routes[NormalizePath(controller.Path) + NormalizePath(mapping.Path)] = method;
                    }
                }
            }

            listener = new HttpListener();
            foreach (string prefix in prefixes)
            {
                listener.Prefixes.Add(prefix);
                basePaths.Add(NormalizePath(new Uri(prefix.Replace("://+", "://localhost").Replace("://*", "://localhost")).AbsolutePath));
            }
            listener.Start();
            Log.Info("HTTP服务已启动：" + string.Join(", ", prefixes));

            // A background thread, so it does not keep the process alive.
            Thread thread = new Thread(Listen) { IsBackground = true };
            thread.Start();
        }

        private static string NormalizePath(string path)
        {
            // null and "/" both give "/", and "a/b/" gives "/a/b".
            return "/" + (path ?? "").Trim('/');
        }

        private void Listen()
        {
            // Each failed accept is logged and the loop carries on while the listener is still
            // listening.
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext httpContext = listener.GetContext();
                    // Each request runs on a pool thread, so a slow handler does not block
                    // accepting the next one.
                    ThreadPool.QueueUserWorkItem(state => Handle(httpContext));
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                }
            }
        }

        private void Handle(HttpListenerContext httpContext)
        {
            HttpListenerRequest request = httpContext.Request;
            HttpListenerResponse response = httpContext.Response;
            try
            {
                // Sent on every response, including files, 404s and preflights.
                response.AddHeader("Access-Control-Allow-Origin", "*");
                if (request.HttpMethod == "OPTIONS")
                {
                    response.AddHeader("Access-Control-Allow-Methods", "GET, POST, OPTIONS");
                    // Echoes the headers the browser asked for, or "*" when none are named.
                    response.AddHeader("Access-Control-Allow-Headers", request.Headers["Access-Control-Request-Headers"] ?? "*");
                    response.StatusCode = 204;
                    // The finally block closes the response, sending 204 with no body.
                    return;
                }

                // For example, with prefix path "/api", "/api/demo/abc" becomes "/demo/abc".
                string path = RelativePath(request.Url.AbsolutePath);
                // Normalizing again lets "/demo/abc/" match "/demo/abc".
                if (routes.TryGetValue(NormalizePath(path), out MethodInfo method))
                {
                    Hashtable parameters = ReadParameters(request);
                    // A fresh instance per request keeps answer and error state from leaking
                    // between requests.
                    HttpServletBase servlet = (HttpServletBase)Activator.CreateInstance(method.DeclaringType);
                    servlet.SetRequest(parameters);
                    if (context != null)
                    {
                        // Send blocks this pool thread until the method has run on the captured
                        // thread, so the answer is complete before it is written.
                        context.Send(state => Invoke(servlet, method), null);
                    }
                    else
                    {
                        Invoke(servlet, method);
                    }
                    Write(response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(servlet.GetAnswer(), JSON_OPTIONS)));
                    return;
                }

                // Percent escapes are decoded, and GetFullPath resolves ".." segments. The
                // StartsWith check then keeps only files whose full path begins with webRoot. The
                // root path maps to webRoot itself, a folder, so it gets 404.
                string file = Path.GetFullPath(Path.Combine(webRoot, Uri.UnescapeDataString(path).TrimStart('/').Replace('/', Path.DirectorySeparatorChar)));
                if (file.StartsWith(webRoot) && File.Exists(file))
                {
                    Write(response, 200, MimeMapping.GetMimeMapping(file), File.ReadAllBytes(file));
                }
                else
                {
                    Write(response, 404, "application/json; charset=utf-8", Encoding.UTF8.GetBytes("{\"ok\":false,\"error\":\"Not Found\"}"));
                }
            }
            catch (Exception e)
            {
                // Any exception, including malformed JSON input from ReadParameters, is only
                // logged; the finally block still closes the response.
                Log.Error(e);
            }
            finally
            {
                response.Close();
            }
        }

        private static void Invoke(HttpServletBase servlet, MethodInfo method)
        {
            try
            {
                // Exceptions thrown by the method arrive wrapped in TargetInvocationException; the
                // inner one is logged and passed to Err, so the client gets ok false with its
                // message.
                method.Invoke(servlet, null);
            }
            catch (TargetInvocationException e)
            {
                Log.Error(e.InnerException);
                servlet.Err(e.InnerException);
            }
        }

        /// <summary>
        /// 去掉监听前缀中的路径部分
        /// </summary>
        private string RelativePath(string path)
        {
            foreach (string basePath in basePaths)
            {
                // The first matching prefix path wins. "/" is skipped because stripping it would
                // remove the leading slash the route keys start with.
                if (basePath != "/" && path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    return path.Substring(basePath.Length);
                }
            }
            return path;
        }

        /// <summary>
        /// 查询串、表单正文和 JSON 对象正文中的参数，值均为字符串（JSON 的非字符串值为其原文）
        /// </summary>
        private static Hashtable ReadParameters(HttpListenerRequest request)
        {
            // Query values are added first, so body values with the same name overwrite them.
            Hashtable parameters = new Hashtable(StringComparer.OrdinalIgnoreCase);
            AddAll(parameters, HttpUtility.ParseQueryString(request.Url.Query, Encoding.UTF8));
            if (!request.HasEntityBody) return parameters;

            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string contentType = request.ContentType ?? "";
            // The body is treated as JSON when the content type mentions json or the body starts
            // with "{"; otherwise it is parsed as form data.
            if (contentType.Contains("json") || body.TrimStart().StartsWith("{"))
            {
                using (JsonDocument document = JsonDocument.Parse(body))
                {
                    foreach (JsonProperty property in document.RootElement.EnumerateObject())
                    {
                        JsonElement value = property.Value;
                        // For example {"n": 5, "s": "x", "o": {"a":1}} gives "5", "x" and
                        // "{\"a\":1}".
                        parameters[property.Name] = value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
                    }
                }
            }
            else
            {
                AddAll(parameters, HttpUtility.ParseQueryString(body, Encoding.UTF8));
            }
            return parameters;
        }

        private static void AddAll(Hashtable parameters, NameValueCollection collection)
        {
            foreach (string key in collection.AllKeys)
            {
                // Entries without a name, such as "?abc", come back with a null key and are
                // skipped. A repeated name gives its values joined by commas.
                if (key != null) parameters[key] = collection[key];
            }
        }

        private static void Write(HttpListenerResponse response, int statusCode, string contentType, byte[] content)
        {
            response.StatusCode = statusCode;
            response.ContentType = contentType;
            // The length is set before the body is written.
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
        }
    }
}
