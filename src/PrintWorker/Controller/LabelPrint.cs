/*
 * Handles label print requests and closing of the preview window. Print works out the label type
 * first: an explicit type wins, otherwise content implies "DLabel" and a pair of file URLs implies
 * "BarTender". If neither applies, it asks the server for the label by tenant and code. Labels of
 * type "BarTender" go to BarTenderPrint, which loads the files into the shared helper and shows
 * the preview form. It prints only when the print flag is set. Failures are logged and reported
 * through Err.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Dalreza.Config;
using BradeNex.Framework.Annotation;
using BradeNex.Framework.Http;
using BradeNex.Framework.Misc;
using BradeNex.Framework.Util;
using BrireNor.Config;

namespace PrintWorker.Controller
{
    [RestController("/LabelPrint")]
    public class LabelPrint : HttpServletBase
    {
        [RequestMapping("/Print")]
        public void Print()
        {
            bool print = ParaBool("print", false);
            int copies = ParaInt("copies", 1);

            string labelId = "";
            string code = Para("code", "");
            string type = Para("type", "");
            string server = Para("server", "");
            string printerName = Para("printerName", "");
            string summary = Para("summary", "");
            string content = Para("content", "");
            string urlBtw = Para("urlBtw", "");
            string urlCsv = Para("urlCsv", "");

            try
            {
                Log.Info("标签代码：" + code);

                // Inference needs both URLs for "BarTender"; a single URL leaves the type empty
                // and forces the server lookup.
                if (type.Equals(""))
                {
                    if (!content.Equals(""))
                    {
                        type = "DLabel";
                    }
                    else if (!urlBtw.Equals("") && !urlCsv.Equals(""))
                    {
                        type = "BarTender";
                    }
                }

                if (type.Equals(""))
                {
                    if (server.Equals("")) throw new Exception("未知的标签类型，且未提供查询路径，请检查。");

                    string strTenantId = Para("tenantId", "");
                    Regex r = new Regex("^\\d+$");
                    // A leading non-digit is dropped, so "T42" becomes 42. An empty tenantId makes
                    // Substring throw and a non-numeric remainder makes ToInt32 throw, and both
                    // end in Err.
                    if (!r.IsMatch(strTenantId.Substring(0, 1))) strTenantId = strTenantId.Substring(1);
                    int tenantId = Convert.ToInt32(strTenantId);

                    string url = server + "/aprint/api/common/print_worer/getLabelByCode";
                    HashMap para = new HashMap
                    {
                        {"tenantId",tenantId },
                        {"code",code }
                    };
                    HashMap ret = UtilAjax.Post(url, para);
                    // A reply without ok set to true aborts with the server's error text as the
                    // exception message.
                    if (!ret.GetBool("ok", false)) throw new Exception(ret.GetString("error", ""));

                    labelId = ret.GetString("labelId", "");
                    type = ret.GetString("type", "");
                    summary = ret.GetString("labelSummary", "");

                    if (type.Equals("DLabel"))
                    {
                        content = ret.GetString("content", "");
                    }
                    else if (type.Equals("BarTender"))
                    {
                        // Paths returned by the server are appended to the server address to form
                        // the file URLs.
                        urlBtw = server + ret.GetString("urlBtw", "");
                        urlCsv = server + ret.GetString("urlCsv", "");
                    }
                }

                if (UtilString.Equals(type, "BarTender"))
                {
                    BarTenderPrint(labelId, urlBtw, urlCsv, summary, printerName, copies, print);
                }
                else
                {
                    throw new Exception("尚未实现");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }
        }

        /// <summary>
        /// Runs inside Print's try block, so an exception here is caught there. Expected failures
        /// are reported with Err and an early return instead.
        /// </summary>
        private void BarTenderPrint(string labelId, string urlBtw, string urlCsv, string labelSummary, string printerName, int copies, bool print)
        {
            string dataString = Para("data", "");
            if (ProjectConfig.DEBUG)
            {
                Log.Info("\r\n" + "    " + dataString);
            }

            // The helper is shared static state. File URLs are set first and pending window
            // messages are processed. Only then is a new task started and given its copies and
            // data.
            BarTenderPreview.btHelper.LabelFileUrl = urlBtw;
            BarTenderPreview.btHelper.DataFileUrl = urlCsv;
            Application.DoEvents();

            BarTenderPreview.btHelper.NewTask();
            BarTenderPreview.btHelper.Copies = copies;
            BarTenderPreview.btHelper.DataString = dataString;

            BarTenderPreview.frmBtPreview.Show();
            // The flag is checked after Show, so the form is already visible when readiness is
            // known and is hidden again on failure.
            if (!BarTenderPreview.frmBtPreview.FLAG_BARTENDER_OK)
            {
                BarTenderPreview.frmBtPreview.Hide();
                Log.Error("BarTender组件初始化失败。");
                Err("BarTender组件初始化失败。");
                return;
            }

            string strError = BarTenderPreview.frmBtPreview.PreviewLabel(
                BarTenderPreview.btHelper.LabelFile, BarTenderPreview.btHelper.DataFilePreview, labelId, labelSummary, printerName);
            // PreviewLabel reports failure as a non-empty string. The label is printed only when
            // that string is empty and print is true.
            if (strError.Length > 0)
            {
                Err(strError);
                return;
            }

            if (print)
            {
                BarTenderPreview.frmBtPreview.PrintLabel(BarTenderPreview.btHelper.DataFilePrint);
            }
        }

        [RequestMapping("/ClosePreview")]
        public void ClosePreview()
        {
            try
            {
                // Only hides the shared preview form; Hide does not dispose it, so later requests
                // can show it again.
                BarTenderPreview.frmBtPreview.Hide();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }
        }
    }
}
