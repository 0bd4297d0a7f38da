/*
 * Runs one background print queue per printer name. Queued values are ids of rows in the SQLite
 * task table. The factory creates a PrinterMonitor the first time a printer name is seen. Its
 * thread polls the queue, loads the row, marks it picked up, and prints through the label engine
 * or a dedicated device, then increments qty_printed. Stop raises a flag and blocks until the loop
 * returns.
 */
using BradeNex.Framework.Data;
using BradeNex.Framework.Entity;
using BradeNex.Framework.Util;
using Bradenex.DLabel;
using PrintWorker.Printer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading;

namespace Dalreza.PrintWorker
{
    /// <summary>
    /// 高频 - 打印监控
    /// </summary>
    public class PrinterMonitor
    {
        private Thread thread;
        /// <summary>
        /// doyslabel
        /// </summary>
        private Bradenex.DLabel.BradenexLabel dLabel;
        /// <summary>
        /// 打印任务队列
        /// </summary>
        private Queue<Int64> tasks;

        /// <summary>
        /// 执行打印任务
        /// </summary>
        public PrinterMonitor()
        {
            // 初始化队列
            tasks = new Queue<Int64>();
            // doyslabel
            dLabel = new BradenexLabel();
            // 初始化并启动线程
            thread = new Thread(MainLoop);
            // Running from here on, so Stop may be called straight after construction. The thread
            // starts at once and polls the queue, so a task can be added straight after
            // construction.
            FLAG_MONITOR_RUNNING = true;
            thread.Start();
        }

        /// <summary>
        /// 运行状态
        /// </summary>
        private Boolean FLAG_MONITOR_RUNNING = false;
        /// <summary>
        /// 停止标识
        /// </summary>
        private Boolean FLAG_STOP_MONITOR = false;
        /// <summary>
        /// 线程主循环
        /// </summary>
        public void MainLoop()
        {
            FLAG_MONITOR_RUNNING = true;

            // The stop flag is checked only between tasks, so a print in progress finishes first.
            // Ids still queued when the stop flag is seen are never run.
            while (true)
            {
                //在线程循环体里判断停止标识：如果停止则线程退出 
                if (FLAG_STOP_MONITOR)
                {
                    // 运行状态
                    FLAG_MONITOR_RUNNING = false;
                    return;
                }

                // 从任务队列中获取任务
                if (tasks.Count > 0)
                {
                    long taskId;
                    // Count is read outside the lock, but only this thread dequeues, so the queue
                    // cannot empty between the check and Dequeue.
                    lock (this.tasks) taskId = tasks.Dequeue();

                    // 执行打印
                    try
                    {
                        ExecPrintTask(taskId);
                    }
                    catch (Exception ex)
                    {
                        // Logging instead of rethrowing keeps the thread alive. A missing task
                        // row, for example, costs only that task.
                        Log.Error(ex);
                    }
                }
                else
                {
                    // An idle monitor checks every 100 ms, so a newly added task waits up to about
                    // that long before it starts.
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// 外部通知线程退出
        /// </summary>
        public void Stop()
        {
            // 逻辑错误，正在执行停止操作
            if (FLAG_STOP_MONITOR)
            {
                // The stop flag is never cleared, so any second Stop call, even after the first
                // has finished, ends here.
                throw new Exception("The print task is stopping.");
            }
            // 逻辑错误，线程尚未启动
            if (!FLAG_MONITOR_RUNNING)
            {
                throw new Exception("The print task has stopped.");
            }

            //提出退出请求
            FLAG_STOP_MONITOR = true;

            //固定时间轮询子线程是否成功退出，如果没有成功退出，则继续
            while (FLAG_MONITOR_RUNNING)
            {
                // There is no timeout; the caller stays blocked until the current print and the
                // loop exit complete.
                Thread.Sleep(100);
            }

            //资源回收
            dLabel = null;
            // The flags stay set and the queue is gone, so this instance has no path to run again.
            tasks = null;
        }

        /// <summary>
        /// 增加打印任务
        /// </summary>
        /// <param name="taskId"></param>
        public void AddPrintTask(Int64 taskId)
        {
            // 排队等待 
            lock(this.tasks) tasks.Enqueue(taskId);
        }

        /// <summary>
        /// 执行打印任务
        /// </summary>
        /// <exception cref="Exception"></exception>
        private void ExecPrintTask(Int64 taskId)
        {
            String sql;

            // 查询打印任务信息
            sql = "SELECT id, label_id, label_string, data_string, printer_name, copies " +
                " FROM task WHERE id = " + taskId.ToString();
            DataTable dt = UtilSqlite.GetDataTable(BrireNor.Config.ProjectConfig.DB_PrintWorker, sql);
            // Exactly one row is expected for an id. Anything else throws, and MainLoop logs it
            // without touching the table.
            if (dt.Rows.Count == 1)
            {
                // 更新打印任务时间
                sql = "UPDATE task SET flag_printed = 1 " +
                    " WHERE id = " + taskId.ToString() ;
                // flag_printed is set before printing, so a task that later fails still shows as
                // picked up.
                UtilSqlite.Execute(BrireNor.Config.ProjectConfig.DB_PrintWorker, sql);

                // 正常
                Log.Info("标签打印任务（task_id = " + taskId.ToString() + "）开始 ...");

                String labelCode;
                String labelString;
                String dataString;
                String printerName;
                Int32 printerCopies;

                // 打印任务参数
                labelCode = (String)dt.Rows[0]["label_id"];
                labelString = (String)dt.Rows[0]["label_string"];
                dataString = ((String)dt.Rows[0]["data_string"]);
                printerName = ((String)dt.Rows[0]["printer_name"]);
                printerCopies = Convert.ToInt32(dt.Rows[0]["copies"]);

                try
                {
                    // 判断是否是专用打印机
                    BradenexPrinter dPrinter = BrireNor.Config.ProjectConfig.GetDedicatedPrinter(printerName);
                    // A null result means an ordinary printer. Its data string must be a JSON
                    // array of objects, one per label, printed with the stored label layout. A
                    // dedicated device gets the raw data string instead, and label_string is not
                    // used on that path.
                    if (dPrinter == null)
                    {
                        // 标签数据解析
                        Dictionary<String, object>[] labelDataArray = JsonSerializer.Deserialize<Dictionary<String, object>[]>(dataString);

                        // 加载标签
                        dLabel.LoadLabel(labelString);

                        // 根据标签数据数组打印标签
                        dLabel.Print(labelDataArray, printerName, printerCopies);
                    }
                    else // 专属打印机
                    {
                        // 专用打印机
                        ExecPrintTask_DedicatedPrinter(dPrinter, labelCode, dataString);
                    }

                    // 正常
                    Log.Info("标签打印任务（task_id = " + taskId.ToString() + "）完成。");
                }
                catch (Exception ex)
                {
                    // Print errors are logged here and not rethrown, so MainLoop does not log them
                    // a second time.
                    Log.Error("打印遇到未知错误，打印失败，任务ID = " + taskId.ToString() + "。 错误信息：" + ex.Message);
                }
                finally
                {
                    // 更新打印任务时间
                    sql = "UPDATE task SET qty_printed = qty_printed + 1 " +
                        " WHERE id = " + taskId.ToString();
                    // Runs whether the print succeeded or failed, so qty_printed counts attempts,
                    // not successful prints.
                    UtilSqlite.Execute(BrireNor.Config.ProjectConfig.DB_PrintWorker, sql);
                }
            }
            else
            {
                throw new Exception("unexpected error");
            }
        }

        /// <summary>
        /// 专用打印机
        /// </summary>
        /// <param name="dPrinter"></param>
        /// <param name="labelCode"></param>
        /// <param name="dataString"></param>
        private void ExecPrintTask_DedicatedPrinter(BradenexPrinter dPrinter, String labelCode, String dataString)
        {
            // Brand matching uses UtilString.Equals; an unknown brand fails the task, which is still
            // counted in the finally block.
            if (UtilString.Equals(dPrinter.Brand, "File"))
            {
                // printer printfile
                BradenexFile.Print(dPrinter, dataString);
            }
            else if (UtilString.Equals(dPrinter.Brand, "VideoJet"))
            {
                // VideoJet
                VideoJet.Print(dPrinter, dataString);
            }
            else if (UtilString.Equals(dPrinter.Brand, "Hans"))
            {
                // HansLaser 
                HansLaser.Print(dPrinter, dataString);
            }
            else if (UtilString.Equals(dPrinter.Brand, "GXY"))
            {
                // GXY 版喷标特殊处理
                Gxy.Print(dPrinter, labelCode, dataString);
            }
            else
            {
                throw new Exception("打印设备（" + dPrinter.Name + "）的设备品牌（" + dPrinter.Brand + "）暂不支持，请与软件提供商联系。");
            }
        }
    }

    public static class PrinterMonitorFactory
    {
        /// <summary>
        /// 监视队列
        /// </summary>
        private static Boolean initialized = false;
        private static Dictionary<String, PrinterMonitor> monitors;

        /// <summary>
        /// 增加打印任务
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="printerName"></param>
        public static void AddPrintTask(String printerName, Int64 taskId)
        {
            try
            {
                // The dictionary is created on the first task, and StopMonitor returns early until
                // then.
                if (!initialized)
                {
                    monitors = new Dictionary<String, PrinterMonitor>();
                    initialized = true;
                }

                // 检查Dictionary中是否存在指定printerName
                if (!monitors.ContainsKey(printerName))
                {
                    // One monitor per exact printer name under the default case-sensitive string
                    // comparison. Tasks for one printer run in queue order, while different
                    // printers print on separate threads.
                    monitors.Add(printerName, new PrinterMonitor());
                }

                // 增加打印任务
                PrinterMonitor monitor = monitors[printerName];
                monitor.AddPrintTask(taskId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        public static void StopMonitor()
        {
            try
            {
                // No task has been added yet, so there are no threads to stop.
                if (monitors == null) return;
                foreach (KeyValuePair<String, PrinterMonitor> entry in monitors)
                {
                    PrinterMonitor monitor = entry.Value;
                    // Monitors are stopped one after another, and each Stop blocks until its
                    // thread ends, so the total wait is the sum. An exception from one Stop ends
                    // the loop and leaves the remaining monitors running.
                    monitor.Stop();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
