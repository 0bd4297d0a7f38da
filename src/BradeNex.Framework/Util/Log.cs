/*
 * Formats each message with a local timestamp to the millisecond and its type. Under one lock it
 * prints the line to the console and passes it to every registered interceptor. An interceptor
 * runs directly when it was registered without a SynchronizationContext or when the log call comes
 * from its registering thread. Otherwise the call is posted to that context.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace BradeNex.Framework.Util
{
    /// <summary>
    /// 日志：每行加时间戳，写到控制台，并交给每个已注册的拦截器（logType, logString）。
    /// 注册时所在线程有 SynchronizationContext（界面线程）的拦截器，在其他线程记录的日志按顺序投递到该线程执行。
    /// </summary>
    public static class Log
    {
        private static readonly object locker = new object();
        private static readonly List<Interceptor> interceptors = new List<Interceptor>();

        private class Interceptor
        {
            public Action<string, string> action;
            public SynchronizationContext context;
            /// <summary>
            /// Records the registering thread so that log calls made on that thread run inline
            /// instead of being posted.
            /// </summary>
            public int threadId;
        }

        /// <summary>
        /// 注册日志拦截器，例如界面上的日志窗口
        /// </summary>
        public static void RegistLogInterceptor(Action<string, string> interceptor)
        {
            lock (locker)
            {
                interceptors.Add(new Interceptor { action = interceptor, context = SynchronizationContext.Current, threadId = Thread.CurrentThread.ManagedThreadId });
            }
        }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(Exception e)
        {
            Write("ERROR", e.ToString());
        }

        private static void Write(string logType, string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + logType + "] " + message;
            // The lock keeps console output and interceptor calls in one order and guards the list
            // against concurrent registration.
            lock (locker)
            {
                Console.WriteLine(line);
                foreach (Interceptor interceptor in interceptors)
                {
                    try
                    {
                        if (interceptor.context == null || interceptor.threadId == Thread.CurrentThread.ManagedThreadId)
                        {
                            interceptor.action(logType, line);
                        }
                        else
                        {
                            // Post does not wait, so the logging thread is not held by the UI
                            // thread. Exceptions thrown later by the posted action are not caught
                            // by this try block.
                            Action<string, string> action = interceptor.action;
                            interceptor.context.Post(state => action(logType, line), null);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing interceptor is reported on the console and the remaining
                        // interceptors still run.
                        Console.WriteLine(e.ToString());
                    }
                }
            }
        }
    }
}
