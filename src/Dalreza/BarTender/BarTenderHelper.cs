/*
 * Downloads a label file and a data template, then turns a JSON data string into a CSV print file
 * and a short CSV preview file. Calls must come in order: LabelFileUrl first, then DataFileUrl
 * (its setter checks for a label file), then NewTask to pick the numbered print-file path, then
 * Copies, and DataString last, because its setter reads the template and writes both files at
 * once. The data string is an array of arrays whose first entry holds column names. DataCount
 * reports the rows written, while Copies is passed through to the CSV writer.
 */
using BradeNex.Framework.Entity;
using BradeNex.Framework.Util;
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text.Json;

namespace Dalreza.BarTender
{
    public class BarTenderHelper
    {
        /// <summary>
        /// 原始标签文件下载地址
        /// </summary>
        private String mLabelFileUrl;
        public String LabelFileUrl
        {
            // Stores the URL and downloads at once into the "label" subfolder of the work path.
            // The name returned by the download is joined with that folder, so LabelFile holds a
            // full path.
            set
            {
                // 下载到标签文件夹
                String destPath = BrireNor.Config.ProjectConfig.BarTenderWorkPath + @"label\";

                // 保存Url
                mLabelFileUrl = value;

                // 下载文件
                mLabelFile = UtilUrl.SmartDownloadFile(mLabelFileUrl, destPath);
                mLabelFile = UtilFile.Combine(destPath, mLabelFile);
            }
        }
        /// <summary>
        /// 已经下载的标签文件
        /// </summary>
        private String mLabelFile;
        public String LabelFile
        {
            get { return mLabelFile; }
        }

        /// <summary>
        /// 数据文件下载地址
        /// </summary>
        private String mDataFileUrl;
        public String DataFileUrl
        {
            set
            {
                // 保存Url
                mDataFileUrl = value;

                // 先判断是否已经下载了标签文件 "labelFile"
                if (UtilString.Equals(mLabelFile, "")) {
                    // The URL has already been stored at this point, but no template is downloaded
                    // and the template and preview paths keep their old values.
                    throw new Exception("类属性赋值顺序错误，请先对属性 LabelFileUrl 赋值。");
                }

                // 下载到数据模板文件夹
                String destPath = BrireNor.Config.ProjectConfig.BarTenderWorkPath + @"dst\";

                // 下载文件
                mDataFileTemplet = UtilUrl.SmartDownloadFile(mDataFileUrl, destPath);
                // Same download-then-join pattern as the label file, but into the "dst" subfolder.
                mDataFileTemplet = UtilFile.Combine(destPath, mDataFileTemplet);

                // 生成预览数据文件
                String preName = UtilFile.GetPreName(mDataFileTemplet);
                String exName = UtilFile.GetExtName(mDataFileTemplet);
                // Only the preview path is computed here; no file is written until DataString is
                // set. For example, if GetPreName gives "abc" and GetExtName gives ".csv", the
                // preview is dst\abc_preview.csv.
                mDataFilePreview = UtilFile.Combine(destPath, preName + "_preview" + exName);
            }
        }

        /// <summary>
        /// 已经下载的标签数据模板文件
        /// </summary>
        private String mDataFileTemplet;
        public String DataFileTemplet
        {
            get { return mDataFileTemplet; }
        }

        /// <summary>
        /// 标签数据 - 预览文件
        /// </summary>
        private String mDataFilePreview;
        public String DataFilePreview
        {
            get { return mDataFilePreview; }
            // The setter lets the DataString setter point the preview at the template when there
            // are no data rows.
            set { mDataFilePreview = value; }
        }

        /// <summary>
        /// 标签数据 - 打印信件
        /// </summary>
        private String mDataFilePrint;
        public String DataFilePrint
        {
            get { return mDataFilePrint; }
        }

        /// <summary>
        /// 标签数据 - 数量
        /// </summary>
        public int DataCount = 0;

        /// <summary>
        /// 数据
        /// </summary>
        private String mDataString;
        public String DataString
        {
            // The template CSV supplies the column layout, and its own rows are cleared so only
            // the new data is printed. DataFilePrint must already be set by NewTask and
            // DataFileTemplet by DataFileUrl.
            set
            {
                // 保存
                mDataString = value;

                // 创建数据信件 - 打印
                DataTable dtb = UtilDataTable.CsvToDataTable(DataFileTemplet);
                // 先删除所有数据
                dtb.Clear();
                // 创建数据
                dtb = DataStringToDataTable(dtb, mDataString);
                // 打印份数
                DataCount = dtb.Rows.Count;
                // DataCount counts data rows, not printed labels; the Copies value goes separately
                // to the CSV writer.
                UtilDataTable.DataTableToCsv(dtb, DataFilePrint, Copies);

                // 创建临时信件 - 预览
                DataTable tempDtb = dtb.Clone();
                // The preview holds at most two rows, the first and the last. With 5 data rows the
                // preview has rows 1 and 5; with 1 row, only row 1; with 0 rows, no preview file
                // is written.
                if (dtb.Rows.Count > 0)
                {
                    tempDtb.Rows.Add();
                    // 复制第一列数据
                    for (int iCol = 0; iCol < dtb.Columns.Count; iCol++)
                    {
                        // Copies each field of the first data row by column index; Clone gave
                        // tempDtb the same columns in the same order.
                        tempDtb.Rows[0][iCol] = dtb.Rows[0][iCol];
                    }
                    // 第二列数据
                    if (dtb.Rows.Count > 1)
                    {
                        tempDtb.Rows.Add();
                        // 复制最后一列数据
                        for (int iCol = 0; iCol < dtb.Columns.Count; iCol++)
                        {
                            // Takes the last data row, so the preview shows the range the print
                            // run spans.
                            tempDtb.Rows[1][iCol] = dtb.Rows[dtb.Rows.Count - 1][iCol];
                        }
                    }
                    // 创建文件
                    UtilDataTable.DataTableToCsv(tempDtb, DataFilePreview, Copies);
                }
                else
                {
                    // 无数据时使用模板文件预览
                    DataFilePreview = DataFileTemplet;
                }
            }
        }

        /// <summary>
        /// 打印份数
        /// </summary>
        public int Copies = 1;

        /// <summary>
        /// 任务id
        /// </summary>
        private int mTaskId = 0;

        /// <summary>
        /// 创建新任务
        /// </summary>
        public void NewTask()
        {
            // 任务Id自增
            mTaskId++;

            // 任务数据文件夹
            String taskDir = BrireNor.Config.ProjectConfig.BarTenderWorkPath + @"task";

            // 文件名尾缀
            String exName = UtilFile.GetExtName(DataFileTemplet);

            // 检查目录是否存在，不存在则创建
            UtilFile.CheckDirectory(taskDir, true);

            // 创建任务数据信件
            mDataFilePrint = UtilFile.Combine(taskDir, mTaskId.ToString() + exName);
        }

        /// <summary>
        /// 由DataString创建DataTable
        /// </summary>
        /// <param name="dtb">DataTable</param>
        /// <param name="dataString">数据String</param>
        /// <returns>DataTable</returns>
        private DataTable DataStringToDataTable(DataTable dtb, String dataString)
        {
            // 字典解析数据
            ArrayList[] arrLists = JsonSerializer.Deserialize<ArrayList[]>(dataString);

            // Index of the last data entry, because entry 0 is the header. Three arrays give
            // arrSize 2, so data rows 1 and 2 are read. A header alone adds no rows.
            int arrSize = arrLists.Length - 1;

            ArrayList arrItem;
            String fieldName;

            // 表头信息
            ArrayList firstRow = arrLists[0];
            // The header sets how many items are read from each data entry, so every data entry
            // needs at least this many items.
            int colCount = firstRow.Count;

            // 数据
            DataRow dr;
            for (int iRow = 1; iRow <= arrSize; iRow++)
            {
                arrItem = arrLists[iRow];
                dr = dtb.NewRow();

                for (int iCol = 0; iCol < colCount; iCol++)
                {
                    // Fields are matched by name, not position, so the JSON column order may
                    // differ from the template's. Template columns absent from the header stay
                    // empty in the new row.
                    fieldName = firstRow[iCol].ToString();
                    if (dtb.Columns.Contains(fieldName))
                    {
                        // 判断列是否存在
                        dr[fieldName] = arrItem[iCol];
                    }
                    else
                    {
                        // Id fields and names starting with "$" are dropped silently. Any other
                        // unknown name is only logged, and the rest of the row is still filled.
                        if (UtilString.Equals(fieldName, "task_id") || UtilString.Equals(fieldName, "id") || fieldName.StartsWith("$"))
                        {
                            // 项目Id，无需设置
                            // 项目id $ 标记的，也无须处理
                        }
                        else
                        {
                            // Printing the length exposes trailing spaces or invisible characters
                            // that would make a name look correct yet fail to match.
                            Console.WriteLine("列 " + fieldName + " 不存在，请检查。列名长度：" + fieldName.Length);
                        }
                    }
                }

                // The row is appended only after all its fields are set.
                dtb.Rows.Add(dr);
            }

            return dtb;
        }
    }
}
