/*
 * Serves the print workstation's HTTP endpoints for listing printers and fonts and for accepting
 * label print jobs. Printer lists merge OS printers, the printers configured in
 * ProjectConfig.BradenexPrinters and the ValdalioPrintToImage entry. The two DLabel endpoints
 * resolve a label template from labelCode and/or labelString, store a print record, and pass its
 * id and the printer name to PrinterMonitorFactory.AddPrintTask, which does the printing outside
 * the request. PrintBarTender drives the shared BarTenderPreview helper and form directly.
 */
using BradeNex.Framework.Annotation;
using BradeNex.Framework.Data;
using BradeNex.Framework.Entity;
using BradeNex.Framework.Http;
using BradeNex.Framework.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using BrireNor.Config;
using Dalreza;
using Dalreza.PrintWorker;

namespace PrintWorker.Controller
{
    [RestController("/WebPrint")]
    public class WebPrint : HttpServletBase
    {
        [RequestMapping("/GetPrinterList")]
        public void GetPrinterList()
        {
            try
            {
                List<string> list = UtilPrinter.GetPrinters();
                // Configured printers are appended by name after the OS printers, in the
                // dictionary's enumeration order, and they are not de-duplicated against the OS
                // list.
                foreach (BradenexPrinter printer in ProjectConfig.BradenexPrinters.Values)
                {
                    list.Add(printer.Name);
                }
                // The print-to-image target is listed last, as a choice alongside the real
                // printers.
                list.Add(ProjectConfig.ValdalioPrintToImage);
                Ok("printers",list);
            }
            catch(Exception ex) 
            {
                Log.Error(ex);
                Err(ex);
            }
        }

        [RequestMapping("/GetPrinterListPro")]
        public void GetPrinterListPro()
        {
            List<BradenexPrinter> list = new List<BradenexPrinter>();

            try
            {
                List<string> lstPrinters = UtilPrinter.GetPrinters();
                foreach (string item in lstPrinters)
                {
                    // OS printers carry only a name and are tagged with DataFormat DLabel, while
                    // configured entries are added as stored and keep their own fields.
                    list.Add(new BradenexPrinter { Name = item, DataFormat = "DLabel" });
                }
                foreach (BradenexPrinter printer in ProjectConfig.BradenexPrinters.Values)
                {
                    list.Add(printer);
                }
                list.Add(new BradenexPrinter { Name = ProjectConfig.ValdalioPrintToImage, DataFormat = "DLabel" });
                
                Ok("printers", list);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }
        }

        [RequestMapping("/GetFontList")]
        public void GetFontList()
        {
            ArrayList fonts = new ArrayList();
            try
            {
                // Each installed font family adds only its name, so the list has one entry per
                // family rather than one per style.
                InstalledFontCollection fontsCollection = new InstalledFontCollection();
                foreach (FontFamily fontFamily in fontsCollection.Families)
                {
                    fonts.Add(fontFamily.Name);
                }
                Ok("fonts", fonts);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }
        }


        //使用标签模板代码，打印标签
        [RequestMapping("/PrintDLabel")]
        public void PrintDLabel()
        {
            // Stores a DLabel job in the local SQLite TASK table and queues it for the named
            // printer. Defaults are 1 copy and empty strings, so a missing printerName reaches the
            // monitor as an empty string.
            int copies = ParaInt("copies", 1);      //打印份数
            string printerName = Para("printerName", "");       //打印机名称
            string labelCode = Para("labelCode", "");           //标签模板编码
            string labelString = Para("labelString", "");       //标签模板的json文字
            string dataString = Para("dataString","");          //json数组的数据

            //先看授权有效性
            if(!Dalreza.Config.License.IS_VALID || Dalreza.Config.License.EXP_DAYS <=0)
            {
                // This license branch only logs and, when CheckOrigin accepts md5Origin, refreshes
                // dtLastValid. None of its outcomes returns early, so the job is stored in every
                // case.
                string md5Origin = Para("md5Origin", "");   //前端过来的授权判断
                Log.Info("未注册，需要注册或接口授权");
                if (!md5Origin.Equals(""))
                {
                    //如果有md5Origin变量需要走前端接口授权通过方式
                    if (Bradenex.DLabel.UtilBradenexLabel.CheckOrigin(md5Origin))
                    {
                        Dalreza.Config.License.dtLastValid = DateTime.Now;    //更新上次有效的时间
                        Log.Info("接口授权通过");
                    }
                    else
                    {
                        Log.Error("接口授权失败");
                    }
                }
                else
                {
                    Log.Error("未收到接口授权码");
                }
            }



            try
            {
                // A code without text loads the stored template's content. A code with text saves
                // that text under the code with an empty output template. Text alone is used as it
                // is, and a request with neither is rejected.
                if (!labelCode.Equals(""))
                {
                    if (labelString.Equals(""))
                    {
                        labelString = Service.DBPrintWorkerService.GetDLabelTemplet(labelCode).content;
                    }
                    else
                    {
                        Service.DBPrintWorkerService.SaveDLabelTemplet(labelCode,labelString, "");
                    }
                }
                else
                {
                    if (labelString.Equals(""))
                    {
                        Err("标签模板参数不能为空");
                        return;
                    }
                }

                Log.Info("收到标签打印数据");


                //写入打印任务数据
                string sqlEx = "INSERT INTO TASK(label_id, label_string, data_string, printer_name, copies, creator, cdate, flag_printed, qty_printed) " +
                                "VALUES (@labelId, @labelString, @dataString, @printerName, @copies, 'system', @cdate, 0, 0)";
                // cdate is local time formatted to milliseconds. The job starts unprinted, with
                // flag_printed and qty_printed set to 0.
                SqlParameters sp = new SqlParameters
                {
                    { "labelId",labelCode },
                    { "labelString",labelString },
                    { "dataString",dataString },
                    { "printerName",printerName },
                    { "copies",copies },
                    { "cdate",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}
                };
                // The insert adds a single row, so any affected-row count other than 1 ends the
                // request with an error before a task is queued.
                if (UtilSqlite.Execute(ProjectConfig.DB_PrintWorker, sqlEx, sp) != 1)
                {
                    Log.Error("保存标签打印任务数据失败，请检查。");
                    Err("保存标签打印任务数据失败，请检查。");
                    return;
                }



                sp = new SqlParameters();
                // last_insert_rowid() returns the rowid SQLite assigned to the most recent insert
                // on the connection used. That id is what the monitor receives to find the TASK
                // row.
                sqlEx = "SELECT last_insert_rowid() FROM task";
                long task_id = UtilSqlite.getInt(ProjectConfig.DB_PrintWorker, sqlEx, sp);

                //添加打印任务
                PrinterMonitorFactory.AddPrintTask(printerName, task_id);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }

        }

        //使用标签模板代码，打印标签
        [RequestMapping("/PrintDLabelRaw")]
        public void PrintDLabelRaw()
        {
            // Unlike PrintDLabel, printerName defaults to the OS default printer, outputTemplet is
            // saved with the template, and the job is stored through PrintApiService instead of a
            // direct insert.
            int copies = ParaInt("copies", 1);      //打印份数
            string labelCode = Para("labelCode", "");           //标签模板编码
            string labelString = Para("labelString", "");       //标签模板的json文字
            string dataString = Para("dataString", "");          //json数组的数据
            string outputTemplet=Para("outputTemplet", "");   //输出模板        
            string printerName = Para("printerName",UtilPrinter.DefaultPrinterName);       //打印机名称

            //先看授权有效性
            if (!Dalreza.Config.License.IS_VALID || Dalreza.Config.License.EXP_DAYS <= 0)
            {
                // When the license is invalid or expired, dtLastValid is set to now before the
                // check below, which still logs and tries md5Origin.
                Dalreza.Config.License.dtLastValid = DateTime.Now;    //更新上次有效的时间
            }

            if (!Dalreza.Config.License.IS_VALID || Dalreza.Config.License.EXP_DAYS <= 0)
            {
                string md5Origin = Para("md5Origin", "");   //前端过来的授权判断
                Log.Info("未注册，需要注册或接口授权");
                if (!md5Origin.Equals(""))
                {
                    //如果有md5Origin变量需要走前端接口授权通过方式
                    if (Bradenex.DLabel.UtilBradenexLabel.CheckOrigin(md5Origin))
                    {
                        Dalreza.Config.License.dtLastValid = DateTime.Now;    //更新上次有效的时间
                        Log.Info("接口授权通过");
                    }
                    else
                    {
                        Log.Error("接口授权失败");
                    }
                }
                else
                {
                    Log.Error("未收到接口授权码");
                }
            }

            try
            {
                // Template resolution matches PrintDLabel, except that outputTemplet is passed to
                // SaveDLabelTemplet.
                if (!labelCode.Equals(""))
                {
                    if (labelString.Equals(""))
                    {
                        labelString = Service.DBPrintWorkerService.GetDLabelTemplet(labelCode).content;
                    }
                    else
                    {
                        Service.DBPrintWorkerService.SaveDLabelTemplet(labelCode, labelString,outputTemplet);
                    }
                }
                else
                {
                    if (labelString.Equals(""))
                    {
                        Err("标签模板参数不能为空");
                        return;
                    }
                }

                Log.Info("收到标签打印数据");

                //添加打印任务，写入数据库
                Service.PrintApiService.SavePrintData(printerName,labelCode,labelString,
                    dataString,copies).ContinueWith(res=> {
                        // The continuation runs only after SavePrintData finishes, while the Ok
                        // message is sent without waiting for it. res.Result holds the new print
                        // id, and if the save faulted it throws here, where the catch below cannot
                        // see it.
                        long print_id = res.Result;
                        //添加打印任务
                        PrinterMonitorFactory.AddPrintTask(printerName, print_id);
                    });
                //打印工作站处理端快速返回
                Ok("message", "打印工作站收到打印数据");
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }

        }

        [RequestMapping("/PrintBarTender")]
        public void PrintBarTender()
        {
            // The helper and form are shared through Dalreza.Config.BarTenderPreview, so values
            // set here stay in place between calls. This method sets no Ok or Err result and has
            // no catch, so any exception escapes it.
            bool preview = ParaBool("preview", false);      //打印前预览，默认为否
            int copies = ParaInt("copies", 1);      //打印份数
            string labelId = Para("labelId", "");           //标签模板编号
            string labelSummary = Para("labelSummary", "");           //标签模板简介
            string printerName = Para("printerName", "");       //打印机名称
            string urlLabelFile = Para("urlLabelFile", "");         //标签模板文件的路径
            string urlDataFile = Para("urlDataFile", "");           //标签模板数据文件的路径
            string dataString = Para("dataString", "");             //json数组的数据

            Dalreza.Config.BarTenderPreview.btHelper.LabelFileUrl = urlLabelFile;
            Dalreza.Config.BarTenderPreview.btHelper.DataFileUrl = urlDataFile;

            // DoEvents handles pending Windows Forms messages on the calling thread before the new
            // task is set up.
            System.Windows.Forms.Application.DoEvents();
            //创建任务
            Dalreza.Config.BarTenderPreview.btHelper.NewTask();
            //对模板传入数据
            Dalreza.Config.BarTenderPreview.btHelper.Copies = copies;
            Dalreza.Config.BarTenderPreview.btHelper.DataString = dataString;


            ////显示预览标签窗口
            Dalreza.Config.BarTenderPreview.frmBtPreview.Show();
            // The preview is always shown, using the preview data file. Printing happens only when
            // preview is false and uses the separate print data file.
            Dalreza.Config.BarTenderPreview.frmBtPreview.PreviewLabel(Dalreza.Config.BarTenderPreview.btHelper.LabelFile,
                Dalreza.Config.BarTenderPreview.btHelper.DataFilePreview, labelId, labelSummary, printerName);
            if (!preview)
            {
                //打印
                Dalreza.Config.BarTenderPreview.frmBtPreview.PrintLabel(Dalreza.Config.BarTenderPreview.btHelper.DataFilePrint);
            }
        }
    }
}
