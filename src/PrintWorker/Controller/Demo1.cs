/*
 * Demo endpoints under /demo: /abc returns four fixed values of mixed types (two strings, a number
 * and a boolean), and /sayHi waits one second, then returns a summary, the request parameters and
 * the OS printer list.
 */
using BradeNex.Framework.Annotation;
using BradeNex.Framework.Http;
using BradeNex.Framework.Util;
using System;
using System.Collections.Generic;

namespace PrintWorker.Controller
{
    [RestController("/demo")]
    public class Demo1 : HttpServletBase
    {
        [RequestMapping("/abc")]
        public void Abc()
        {
            Ok("result1", "非常棒");
            Ok("result2", "very good");
            Ok("result-age", 22.5);
            Ok("result-bool", true);
        }

        [RequestMapping("/sayHi")]
        public void SayHello()
        {
            System.Collections.Hashtable request = GetRequest();
            try
            {
                // The sleep blocks this request's thread for 1000 ms to simulate server latency.
                System.Threading.Thread.Sleep(1000);
                Ok("summary", "sayHi测试，服务端延时1秒。");
                Ok("request", request);

                List<string> printers = UtilPrinter.GetPrinters();
                Ok("printers", printers);
            }
            catch(Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }
        }
    }
}
