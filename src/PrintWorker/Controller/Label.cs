/*
 * Stores a label template sent over HTTP under its code, passing an empty third argument.
 */
using System;
using BradeNex.Framework.Annotation;
using BradeNex.Framework.Http;
using BradeNex.Framework.Util;
using PrintWorker.Service;

namespace PrintWorker.Controller
{
    [RestController("/Label")]
    public class Label : HttpServletBase
    {
        [RequestMapping("/CacheTemplet")]
        public void CacheTemplet()
        {
            string labelCode = Para("labelCode", "");
            string labelString = Para("labelString", "");
            try
            {
                // Both checks throw into the catch below, so an empty code or template is reported
                // through Err and nothing is saved.
                if (labelCode.Equals("")) throw new Exception("参数 lableCode 不能为空。");
                if (labelString.Equals("")) throw new Exception("参数 labelString 不能为空。");

                DBPrintWorkerService.SaveDLabelTemplet(labelCode, labelString, "");
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }
        }
    }
}
