/*
 * Lays out tabular records as a grid of labels and sends them either to a printer or to one bitmap
 * per sheet. LoadLabel parses a JSON layout into page, label-head and element settings. Print then
 * walks the records through the shared page, copy, row and column cursor, which carries across
 * calls. Pd_PrintPage and PrintToImage each fill one sheet per call, and DrawElement handles each
 * element on a transform that it restores afterwards. Text is wrapped and justified by hand, and
 * barcodes come from ZXing, Code128 or EncodeEAN13 before being scaled into the element's
 * rectangle.
 */
using Bradenex.DLabel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using Dalreza;
using Dalreza.Config;
using BrireNor.Config;
using System.Drawing;
using System.Drawing.Drawing2D;
using BradeNex.Framework.Util;
using BradeNex.Framework.Misc;
using ZXing.Common;
using BradeNex.Framework;
using ZXing;
using System.Drawing.Printing;
using Dalreza.BradenexBarcode;
using BradeNex.Framework.Form;
using System.IO;
using Dalreza.DLabel;

namespace Bradenex.DLabel
{
    /// <summary>
    /// Keeps the parsed layout together with a print cursor that is mutable and per-instance, so
    /// one instance runs only one print job at a time. Print must reset the cursor before any sheet
    /// is drawn.
    /// </summary>
    public class BradenexLabel
    {
        #region 类属性



        #endregion

        #region 字段

        /// <summary>
        /// Set by Print from License; when true, elements may be skipped at random and a watermark
        /// is drawn in the first cell of each sheet.
        /// </summary>
        private bool INVALID;
        /// <summary>
        /// Length of elements; the draw loops iterate up to this count rather than reading
        /// elements.Length.
        /// </summary>
        private int elementCount = 0;
        /// <summary>
        /// With this flag set, every generated barcode bitmap is also written to pathBarcodeImg
        /// whenever that directory exists.
        /// </summary>
        private const bool blSaveBarcodeImageToDisk = true;
        private const string pathBarcodeImg = @"C:\Users\user\Desktop\BarcodeImg\";

        /// <summary>
        /// Taken when Print starts, used only to report elapsed seconds after a printer job.
        /// </summary>
        private DateTime dtStart;

        /// <summary>
        /// Resolution used for every GetPrintPixelByMM call. It comes from the printer Graphics on
        /// each PrintPage, or from labelPoint when rendering to images.
        /// </summary>
        private float dpiX;
        private float dpiY;

        /// <summary>
        /// Print cursor: page indexes arrData and copy counts repeats of the current record
        /// (0..copies-1). These values survive between PrintPage events so that the next sheet
        /// resumes where the last one stopped.
        /// </summary>
        private int page;
        private int pages;
        private int copy;
        private int copies;

        /// <summary>
        /// Grid cell of the next label on the current sheet, with col in 0..pageCols-1 and row in
        /// 0..pageRows-1.
        /// </summary>
        private int row;
        private int pageRows;
        private int col;
        private int pageCols;

        private bool landscape;

        /// <summary>
        /// Sheet geometry read from the layout's "page" object; absent keys become 0.
        /// </summary>
        private float pageWidth;
        private float pageHeight;
        private float pageMarginLeft;
        private float pageMarginTop;
        private float horizontalSpace;
        private float verticalSpace;

        /// <summary>
        /// Top-left of the current grid cell, recomputed per element from margins, label size,
        /// spacing and col/row. DrawElement adds it to each element's own position.
        /// </summary>
        private float labelOffsetX;
        private float labelOffsetY;
        private float labelWidth;
        private float labelHeight;
        /// <summary>
        /// Read from the head's "point" key and used as both DPI values when rendering to bitmaps.
        /// </summary>
        private float labelPoint;
        /// <summary>
        /// Parsed element definitions, reused for every record; SetElementValue overwrites their
        /// values in place.
        /// </summary>
        private BradenexLabelElement[] elements;

        /// <summary>
        /// Records to print, one per label (times copies), keyed by element name.
        /// </summary>
        Dictionary<string, Object>[] arrData;

        #endregion

        #region 类方法

        public BradenexLabel()
        {

        }

        /// <summary>
        /// Parses the layout immediately; parse errors are shown to the user rather than thrown.
        /// </summary>
        public BradenexLabel(string labelString)
        {
            LoadLabel(labelString);
        }

        /// <summary>
        /// Expects a JSON object whose "page" and "head" values are themselves JSON text and whose
        /// "elements" value is a JSON array. Any exception is shown and swallowed, so the fields
        /// already assigned keep their new values.
        /// </summary>
        public void LoadLabel(string labelString)
        {
            try
            {
                HashMap hmapLabel = UtilJson.DeserializeToHashMap(labelString);

                // The page and label settings must be loaded before the elements, since the grid
                // offsets used at draw time come from them.
                this.InitLabelProp(hmapLabel.GetString("page", ""), hmapLabel.GetString("head", ""));

                HashMap[] hmapElements = UtilJson.DeserializeToHashMaps(hmapLabel.GetString("elements", ""));
                this.elementCount = hmapElements.Length;
                this.elements = new BradenexLabelElement[this.elementCount];
                for (int i = 0; i < this.elementCount; i++)
                {
                    this.elements[i] = new BradenexLabelElement(hmapElements[i]);
                }
            }
            catch (Exception e)
            {
                UtilMessage.ShowError(e);
            }
        }

        /// <summary>
        /// Every numeric key falls back to 0 when missing. With zero label width and spacing, all
        /// cells share the margin origin.
        /// </summary>
        public void InitLabelProp(string pageString, string headString)
        {
            try
            {
                HashMap hmapPage = UtilJson.DeserializeToHashMap(pageString);
                this.pageHeight = hmapPage.GetFloat("height", 0);
                this.pageWidth = hmapPage.GetFloat("width", 0);
                this.pageRows = hmapPage.GetInt("rows", 0);
                this.pageCols = hmapPage.GetInt("cols", 0);
                this.pageMarginLeft = hmapPage.GetFloat("marginLeft", 0);
                this.pageMarginTop = hmapPage.GetFloat("marginTop", 0);
                this.horizontalSpace = hmapPage.GetFloat("horizontalSpace", 0);
                this.verticalSpace = hmapPage.GetFloat("verticalSpace", 0);


                HashMap hmapHead = UtilJson.DeserializeToHashMap(headString);
                this.labelHeight = hmapHead.GetFloat("height", 0);
                this.labelWidth = hmapHead.GetFloat("width", 0);
                // "point" is read as an integer and stored in a float field.
                this.labelPoint = hmapHead.GetInt("point", 0);
                this.landscape = hmapHead.GetBool("landscape", false);
            }
            catch (Exception e)
            {
                UtilMessage.ShowError(e);
            }
        }

        /// <summary>
        /// Entry point for a job. It validates the data, resets the cursor, then either renders
        /// bitmaps or runs a PrintDocument whose PrintPage handler is raised once per sheet.
        /// </summary>
        public void Print(Dictionary<string, Object>[] arrData, string printerName, int copies = 1)
        {
            this.arrData = arrData;
            this.pages = arrData.Length;
            // Empty data stops here, before the cursor and license flag are touched.
            if (this.pages == 0)
            {
                UtilMessage.ShowMessage("缺少打印数据。");
                return;
            }
            this.copies = copies;
            // An empty printer name selects the system default printer.
            if (printerName.Equals(""))
                printerName = UtilPrinter.DefaultPrinterName;

            // Cursor reset; Pd_PrintPage and PrintToImage both rely on starting from record 0,
            // copy 0, top-left cell.
            this.page = 0;
            this.copy = 0;
            this.row = 0;
            this.col = 0;

            INVALID = !License.IS_VALID || License.EXP_DAYS <= 0;
            dtStart = DateTime.Now;
            // A printer name equal to ValdalioPrintToImage switches to bitmap output at labelPoint
            // DPI instead of sending a job to a device.
            if (printerName.Equals(ProjectConfig.ValdalioPrintToImage))
            {
                this.dpiX = this.labelPoint;
                this.dpiY = this.labelPoint;
                PrintToImages();
            }
            else
            {
                // PaperSize takes hundredths of an inch, so the millimetre page size goes through
                // GetPaperSizeByMM first. In landscape, width and height are swapped and the name
                // reflects the swap.
                int paperWidth = UtilPrinter.GetPaperSizeByMM(this.pageWidth);
                int paperHeight = UtilPrinter.GetPaperSizeByMM(this.pageHeight);

                PaperSize paperSize = new PaperSize(paperWidth.ToString() + "*" + paperHeight.ToString(), paperWidth, paperHeight);
                if (landscape)
                    paperSize = new PaperSize(paperHeight.ToString() + "*" + paperWidth.ToString(), paperHeight, paperWidth);
                    
                PrintDocument pd = new PrintDocument();
                pd.DefaultPageSettings.PaperSize = paperSize;
                pd.PrinterSettings.PrinterName = printerName;
                pd.DocumentName = "我的打印任务-" + DateTime.Now.ToString("HH:mm:ss");

                // Pd_PrintPage draws one sheet per event and sets HasMorePages while records
                // remain.
                pd.PrintPage += new PrintPageEventHandler(Pd_PrintPage);

                // Blocks until the last PrintPage has run, so the elapsed time logged afterwards
                // covers the whole job.
                pd.Print();

                Console.WriteLine("打印耗时：" + (DateTime.Now - dtStart).TotalSeconds.ToString() + "秒");
            }
        }

        /// <summary>
        /// Draws one sheet. Labels are laid out row by row across the grid, each record repeated
        /// copies times in consecutive cells. The loop exits either when data runs out or when the
        /// grid fills, and in the second case HasMorePages is set so that the framework calls back
        /// for the next sheet.
        /// </summary>
        private void Pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Switching to pixel units lets the DPI-based GetPrintPixelByMM values be drawn
            // directly.
            e.Graphics.PageUnit = GraphicsUnit.Pixel;
            this.dpiX = e.Graphics.DpiX;
            this.dpiY = e.Graphics.DpiY;

            try
            {
                // Turns the coordinate system a quarter turn: with rotation applied first, then
                // translation, a label point (x, y) lands at (y, offset − x). Label x therefore
                // runs upward from the bottom edge of the sheet.
                if (landscape)
                {
                    int offset = UtilPrinter.GetPrintPixelByMM(this.pageWidth, this.dpiX);
                    e.Graphics.TranslateTransform(0, offset);
                    e.Graphics.RotateTransform(-90);
                }
                Dictionary<string, Object> record;
                while(true)
                {
                    // The same record is drawn again for every copy, because page advances only
                    // after copy reaches copies.
                    record = this.arrData[this.page];
                    for (int i = 0; i < this.elementCount; i++)
                    {
                        

                        try
                        {
                            // Loading the value comes before the license skip, so the element
                            // still picks up this record's data even when it is not drawn.
                            SetElementValue(record, this.elements[i]);
                            this.labelOffsetX = this.pageMarginLeft + (this.labelWidth + this.horizontalSpace) * this.col;
                            this.labelOffsetY = this.pageMarginTop + (this.labelHeight + this.verticalSpace) * this.row;

                            // With an invalid license, any element for which GetChaos(1, 1000)
                            // returns 1 is left off this label.
                            if (this.INVALID && UtilNumber.GetChaos(1, 1000) == 1)
                                continue;

                            DrawElement(this.elements[i], e.Graphics);
                        }
                        catch (Exception err)
                        {
                            // One failing element aborts the whole sheet. Because HasMorePages
                            // stays false, the job ends here.
                            Log.Error("打印元素 (" + this.elements[i].Name + " 遇到意外错误，请检查。 )");
                            Log.Error(err);
                            UtilMessage.ShowError(err);
                            return;
                        }

                    }
                    // The watermark goes into the first cell of each sheet only.
                    if (this.INVALID && this.row == 0 && this.col == 0)
                    {
                        DrawWatermark(e.Graphics);
                    }

                    // Example with copies = 2 and 3 records on a 2×2 grid: record 0 fills (0,0)
                    // and (0,1), and record 1 fills (1,0) and (1,1). The grid is then full, so row
                    // wraps to 0 and a second sheet starts with record 2.
                    copy++;
                    if (copy == copies)
                    {
                        copy = 0;
                        page++;
                    }
                    // This check runs before the cell advances, so the final label never triggers
                    // an empty trailing sheet.
                    if (page >= pages)
                        break;

                    col++;
                    if(col == pageCols)
                    {
                        col = 0;
                        row++;
                    }
                    // Grid full: row returns to 0 (col is already 0 from the wrap above), and
                    // another PrintPage is requested.
                    if (row == pageRows)
                    {
                        row = 0;
                        e.HasMorePages = true;
                        break;
                    }

                    // copy drops back to 0 each time a record completes, so this yields to the
                    // message loop after every record and at every tenth copy.
                    if (page % 10 == 0 || copy % 10 == 0)
                        Application.DoEvents();
                }
                
                
            }
            catch (Exception err)
            {
                UtilMessage.ShowError(err);
            }
        }

        /// <summary>
        /// Copies one record's value into an element. A record without a key for the element leaves
        /// the element holding whatever the previous record set.
        /// </summary>
        private void SetElementValue(Dictionary<string, Object> record, BradenexLabelElement element)
        {
            if (!record.ContainsKey(element.Name))
                return;

            string elementType = element.head.ElementType;
            // Every value type is reduced to its string form first; barcodes then re-parse that
            // string as JSON.
            string value = record[element.Name].ToString();

            if (UtilString.Equals(elementType, "text"))
            {
                // Trailing newlines are removed, which stops DrawMultiLine from producing an empty
                // last line.
                element.Text = value.TrimEnd("\n".ToCharArray());
            }
            else if (UtilString.Equals(elementType, "barcode"))
            {
                // A barcode value is a JSON object carrying "value" (encoded data) and "text"
                // (human-readable line). An empty text shows the encoded value instead, e.g.
                // {"value":"123","text":""} prints "123" under the bars.
                Dictionary<string, Object> subRecord = JsonSerializer.Deserialize<Dictionary<string, Object>>(value);
                element.Value = subRecord["value"].ToString();
                element.Text = subRecord["text"].ToString();
                if (element.Text.Equals(""))
                    element.Text = element.Value;
            }
            else if (UtilString.Equals(elementType, "image"))
            {
                element.image.Url = value;
            }
            else
            {
                // Any other element type with a matching key, "shape" included, throws here. The
                // caller then logs the error and stops the sheet.
                throw new Exception("debug here: DLabel.SetElementValue");
            }
        }

        /// <summary>
        /// Moves the origin to the element's top-left inside the current cell and rotates by its
        /// angle. The frame and content are then drawn in element-local pixels.
        /// </summary>
        private void DrawElement(BradenexLabelElement element, Graphics g)
        {
            string elementType = element.head.ElementType;
            ElementPosition position = element.position;
            ElementFrame frame = element.frame;
            ElementFont font = element.font;
            // Hidden elements return before any transform is applied, so nothing needs undoing.
            if (position.Hidden)
                return;
            int x0 = UtilPrinter.GetPrintPixelByMM(position.X0 + this.labelOffsetX, dpiX);
            int y0 = UtilPrinter.GetPrintPixelByMM(position.Y0 + this.labelOffsetY, dpiY);
            g.TranslateTransform(x0, y0);
            g.RotateTransform(position.Angle);
            /* 绘制框线、矩形填充等 */
            if (!frame.Type.Equals(""))
            {
                DrawFrame(g, element, position, frame);
            }
            /* 绘制元素定制数据 */
            if (elementType.Equals("shape"))
            {

            }
            else if (elementType.Equals("text"))
            {
                if (font.WordWrap)
                {
                    DrawMultiLine(g, element, position, font);
                }
                else
                {
                    DrawSingleLine(g, element, position, font);
                }
            }
            else if (elementType.Equals("barcode"))
            {
                if (element.Value != null && !element.Value.Equals(""))
                    DrawBarcode(g, element, position, font);
            }
            else if (elementType.Equals("image"))
            {
                DrawImage(g, element, position, element.image);
            }
            else
            {
                // Unrecognised types draw their name in red as a placeholder.
                g.DrawString(element.Name, new Font("宋体", 15), Brushes.Red, element.position.Left, element.position.Top);
            }

            // The rotation and translation are undone in reverse order, so the Graphics transform,
            // including the landscape one, is the same for the next element.
            g.RotateTransform(-position.Angle);

            g.TranslateTransform(-x0, -y0);
        }

        /// <summary>
        /// Asks for an output folder, then reuses one page-sized bitmap: each sheet is drawn, saved
        /// as 1.bmp, 2.bmp and so on, and cleared. A cancelled dialog or a declined confirmation
        /// exits with nothing written.
        /// </summary>
        public void PrintToImages()
        {
            bool flag = true;
            int pageIndex = 1;
            string dirPath = "";
            FolderSelectDialog fsd = new FolderSelectDialog();
            fsd.Title = "请选择打印图片的输出目录...";
            if (fsd.ShowDialog())
            {
                dirPath = fsd.FileName;
            }
            if (dirPath.Equals(""))
                return;
            if(Directory.GetFiles(dirPath).Length != 0)
            {
                if (UtilMessage.ShowConfirm("目标文件夹下存在文件，是否要打印图片到该目录？") != DialogResult.Yes)
                    return;
            }

            int width = UtilPrinter.GetPrintPixelByMM(this.pageWidth, dpiX);
            int height = UtilPrinter.GetPrintPixelByMM(this.pageHeight, dpiY);

            Bitmap image = new Bitmap(width, height);
            image.SetResolution(dpiX, dpiY);
            Graphics g = Graphics.FromImage(image);
            g.PageUnit = GraphicsUnit.Pixel;

            // The save happens after PrintToImage returns, so the sheet on which the data ran out
            // is still written even though the loop stops after it.
            while (flag)
            {
                flag = PrintToImage(g);
                string filePath = UtilFile.Combine(dirPath, (pageIndex++).ToString() + ".bmp");
                image.Save(filePath);
                // Clearing to Color.Empty leaves the bitmap fully transparent before the next
                // sheet is drawn.
                g.Clear(Color.Empty);

            }
            g.Dispose();
            image.Dispose();
        }

        /// <summary>
        /// 打印到图片数据后返回 flag, 返回 true，需要继续打印。
        /// </summary>
        /// <param name="g"></param>
        /// <returns></returns>
        private bool PrintToImage(Graphics g)
        {
            // Same cell-walking logic as Pd_PrintPage, except that it returns false to end
            // rendering rather than setting HasMorePages.
            try
            {
                Dictionary<string, Object> record;
                while (true)
                {
                    record = this.arrData[this.page];
                    for (int i = 0; i < this.elementCount; i++)
                    {


                        try
                        {
                            SetElementValue(record, this.elements[i]);
                            this.labelOffsetX = this.pageMarginLeft + (this.labelWidth + this.horizontalSpace) * this.col;
                            this.labelOffsetY = this.pageMarginTop + (this.labelHeight + this.verticalSpace) * this.row;

                            if (this.INVALID && UtilNumber.GetChaos(1, 1000) == 1)
                                continue;

                            DrawElement(this.elements[i], g);
                        }
                        catch (Exception err)
                        {
                            Log.Error("打印元素 (" + this.elements[i].Name + " 遇到意外错误，请检查。 )");
                            Log.Error(err);
                            UtilMessage.ShowError(err);
                            // An element error ends rendering and skips the remaining sheets.
                            return false;
                        }

                    }
                    if (this.INVALID && this.row == 0 && this.col == 0)
                    {
                        DrawWatermark(g);
                    }

                    copy++;
                    if (copy == copies)
                    {
                        copy = 0;
                        page++;
                    }
                    // All records done; false tells PrintToImages to save this sheet and stop.
                    if (page >= pages)
                        return false;

                    col++;
                    if (col == pageCols)
                    {
                        col = 0;
                        row++;
                    }
                    if (row == pageRows)
                    {
                        row = 0;
                        // Grid full; the true returned below makes PrintToImages save this sheet
                        // and call again.
                        break;
                    }
                }


            }
            catch (Exception err)
            {
                UtilMessage.ShowError(err);
            }

            return true;
        }

        /// <summary>
        /// 绘制 元素 框线 矩形填充等
        /// </summary>
        /// <param name="g"></param>
        /// <param name="element"></param>
        /// <param name="position"></param>
        /// <param name="frame"></param>
        private void DrawFrame(Graphics g,BradenexLabelElement element, ElementPosition position, ElementFrame frame)
        {
            // Nothing is drawn when there is neither a border width nor a fill colour; "rectangle"
            // is the only frame type drawn.
            if(frame.Width == 0 && frame.FillColor == Color.Empty)
            {
                
            }
            else if (UtilString.Equals(frame.Type, "rectangle"))
            {
                DrawRectangle(g, element, position, frame);
            }
        }

        /// <summary>
        /// Draws the element's border and fill in element-local pixels. A zero radius gives a plain
        /// rectangle; otherwise four arcs form a rounded path.
        /// </summary>
        private void DrawRectangle(Graphics g, BradenexLabelElement element, ElementPosition position, ElementFrame frame)
        {
            int x, y, w, h, r;

            if(frame.Radius == 0)
            {
                if(frame.Width > 0)
                {
                    // A pen straddles its path, so the stroke is inset by half the frame width to
                    // keep it inside the element. Example: 20 mm wide with a 1 mm frame gives a
                    // path from 0.5 mm spanning 19 mm.
                    x = UtilPrinter.GetPrintPixelByMM(frame.Width / 2f, dpiX);
                    y = UtilPrinter.GetPrintPixelByMM(frame.Width / 2f, dpiY);
                    w = UtilPrinter.GetPrintPixelByMM(position.Width - frame.Width, dpiX);
                    h = UtilPrinter.GetPrintPixelByMM(position.Height - frame.Width, dpiY);

                    Rectangle rec = new Rectangle(x, y, w, h);
                    using Pen pen = new Pen(frame.ForeColor, UtilPrinter.GetPrintPixelByMM(frame.Width, dpiX));
                    g.DrawRectangle(pen, rec);
                }

                if (frame.FillColor != Color.Empty)
                {
                    // The fill is inset by the full frame width on each side so it meets the
                    // border's inner edge. With the same example, it starts at 1 mm and spans 18
                    // mm.
                    x = UtilPrinter.GetPrintPixelByMM(frame.Width, dpiX);
                    y = UtilPrinter.GetPrintPixelByMM(frame.Width, dpiY);
                    w = UtilPrinter.GetPrintPixelByMM(position.Width - 2 * frame.Width, dpiX);
                    h = UtilPrinter.GetPrintPixelByMM(position.Height - 2 * frame.Width, dpiY);

                    Rectangle rec = new Rectangle(x, y, w, h);
                    using SolidBrush brush = new SolidBrush(frame.FillColor);
                    g.FillRectangle(brush, rec);
                }
            }
            else
            {
                using GraphicsPath path = new GraphicsPath();

                // AddArc takes the bounding box of a full ellipse, so the diameter is 2 × radius:
                // r pixels wide and h pixels high. The four corner arcs are added clockwise,
                // starting at the top left.
                r = 2 * UtilPrinter.GetPrintPixelByMM(frame.Radius, dpiX);
                h = 2 * UtilPrinter.GetPrintPixelByMM(frame.Radius, dpiY);
                x = UtilPrinter.GetPrintPixelByMM(frame.Width / 2f, dpiX);
                y = UtilPrinter.GetPrintPixelByMM(frame.Width / 2f, dpiY);
                path.AddArc(x, y, r, h, 180, 90);
                // Right-side arcs start at width − 2·radius − frame/2, so their box ends half a
                // pen width inside the right edge. Example: 30 mm wide, radius 3, frame 1 gives x
                // = 23.5 mm, with the box ending at 29.5 mm.
                x = UtilPrinter.GetPrintPixelByMM(position.Width - 2 * frame.Radius - frame.Width / 2f, dpiX);
                y = UtilPrinter.GetPrintPixelByMM(frame.Width / 2f, dpiY);
                path.AddArc(x, y, r, h, 270, 90);
                x = UtilPrinter.GetPrintPixelByMM(position.Width - 2 * frame.Radius - frame.Width / 2f, dpiX);
                y = UtilPrinter.GetPrintPixelByMM(position.Height - 2 * frame.Radius - frame.Width / 2f, dpiY);
                path.AddArc(x, y, r, h, 0, 90);
                x = UtilPrinter.GetPrintPixelByMM(frame.Width / 2f, dpiX);
                y = UtilPrinter.GetPrintPixelByMM(position.Height - 2 * frame.Radius - frame.Width / 2f, dpiY);
                path.AddArc(x, y, r, h, 90, 90);

                path.CloseFigure();

                // Filling before stroking lets the border cover the fill's outer edge.
                if (frame.FillColor != Color.Empty)
                {
                    using SolidBrush brush = new SolidBrush(frame.FillColor);
                    g.FillPath(brush, path);
                }

                if (frame.Width > 0)
                {
                    
                    using Pen pen = new Pen(frame.ForeColor, UtilPrinter.GetPrintPixelByMM(frame.Width, dpiX));
                    g.DrawPath(pen, path);
                }
            }
        }

        /// <summary>
        /// 调试用。绘制元素边界框。
        /// </summary>
        /// <param name="g"></param> 
        /// <param name="element"></param>
        /// <param name="position"></param>
        /// <param name="frame"></param>
        private void DrawFrameDebug(Graphics g, BradenexLabelElement element, ElementPosition position, ElementFrame frame)
        {
            // Draws a thin red outline and then a light pink fill over the same
            // GetRectangleFrameFill rectangle, showing the element's box.
            float pw = 0.03937008f;
            if (pw > 0)
            {
                Pen pen = new Pen(Color.Red, UtilPrinter.GetPrintPixelByMM(pw, dpiX));
                g.DrawRectangle(pen,
                    position.GetRectangleFrameFill(dpiX, dpiY));
            }
            SolidBrush brush = new SolidBrush(Color.LightPink);
            g.FillRectangle(brush,
                position.GetRectangleFrameFill(dpiX, dpiY));
        }

        /// <summary>
        /// Measures the text so it can be placed at the bottom-right of the label cell, backed off
        /// by the string's own width and height.
        /// </summary>
        private void DrawWatermark(Graphics g)
        {
            Font font = new Font("Arial", 7.5f, FontStyle.Regular);
            SizeF size = g.MeasureString("ALabel", font);
            System.Drawing.Brush brush = new SolidBrush(Color.LightGray);
            Rectangle rec = new Rectangle()
            {
                X = (int)(UtilPrinter.GetPrintPixelByMM(this.labelWidth, dpiX) - size.Width),
                Y = (int)(UtilPrinter.GetPrintPixelByMM(this.labelHeight, dpiX) - size.Height)
            };
            g.DrawString("ALabel", font, brush, rec);
        }

        /// <summary>
        /// Draws a non-wrapping line in the rectangle from GetRectangleSingle. Justified text is
        /// spread character by character unless it overflows or has only one character.
        /// </summary>
        private void DrawSingleLine(Graphics g, BradenexLabelElement element, ElementPosition position, ElementFont font)
        {
            if (element.Text.Equals(""))
                return;

            SizeString sizeString = new SizeString(g, element.Text, font.Font, this.dpiY);
            Rectangle rectangle = position.GetRectangleSingle(dpiX, dpiY, element.frame, font, sizeString);
            System.Drawing.StringFormat stringFormat = new StringFormat()
            {
                Alignment = position.Format.Alignment,
                LineAlignment = StringAlignment.Near
            };
            
            if(UtilString.Equals(position.TextAlign, "justify"))
            {
                // Overflowing or single-character text is drawn normally, so a negative gap never
                // occurs and the division below never divides by zero.
                if(sizeString.Width > rectangle.Width || element.Text.Length == 1)
                {
                    g.DrawString(element.Text, font.Font, font.Brush, rectangle, stringFormat);
                }
                else
                {
                    string[] chars = UtilString.ToArray(element.Text);
                    // Slack is shared between the n − 1 gaps. Example: a 200 px box, 140 px of
                    // text and 4 characters give 20 px extra between each pair.
                    float spaceX = (rectangle.Width - sizeString.Width) / (chars.Length - 1);
                    float charWidth;
                    for (int i = 0; i < chars.Length; i++)
                    {
                        g.DrawString(chars[i], font.Font, font.Brush, rectangle, stringFormat);
                        // Each step moves by the character's measured width less MarginLeftRight,
                        // plus the gap; the result is truncated to whole pixels.
                        charWidth = g.MeasureString(chars[i], font.Font).Width - sizeString.MarginLeftRight;
                        rectangle.X += (int)(charWidth + spaceX);
                    }
                }
            }
            else
            {
                g.DrawString(element.Text, font.Font, font.Brush, rectangle, stringFormat);
            }
            
        }

        /// <summary>
        /// Breaks the text into lines itself, by explicit newlines and by measured width. It then
        /// asks GetRectangleMulti for a box that fits that many lines and draws them lineSpace
        /// apart, justifying each one separately when needed.
        /// </summary>
        private void DrawMultiLine(Graphics g, BradenexLabelElement element, ElementPosition position, ElementFont font)
        {
            if (element.Text.Equals(""))
                return;

            int x;
            int lineSpace = UtilPrinter.GetPrintPixelByMM(font.TextHeight, dpiY);    //text.FontHeight为行高
            string text;
            SizeString sizeString = new SizeString(g, element.Text, font.Font, this.dpiY);

            ElementFrame frame = element.frame;
            Rectangle rectangle;
                        

            List<string> lines = new List<string>();
            System.Drawing.StringFormat stringFormat = new StringFormat()
            {
                Alignment = position.Format.Alignment,
                LineAlignment = StringAlignment.Near
            };
            // Usable width is the element width minus both frame widths and both margins, then
            // widened by the SizeString margins around a measured string.
            float lineWidth = UtilPrinter.GetPrintPixelByMM(
                            position.Width 
                            - 2 * frame.Width 
                            - position.MarginLeft 
                            - position.MarginRight, dpiX) 
                            + sizeString.MarginLeft + sizeString.MarginRight;
            int count = element.Text.Length;
            int start = 0;
            char[] chars = element.Text.ToCharArray();
            // Each pass builds one line from start. Example: "ABCDE" where only three characters
            // fit produces "ABC" (the D is dropped and start moves to it), then "DE" at the end of
            // the text.
            while(start < count)
            {
                string str = "";
                for (int i = start; i < count; i++) 
                {
                    str += chars[i];
                    // The newline itself is not kept, and the next line starts after it. "A\n\nB"
                    // gives "A", "", "B".
                    if (chars[i] == '\n') 
                    {
                        str = str.Substring(0, str.Length - 1);
                        lines.Add(str);
                        start = i + 1;
                        break;
                    }
                    if (g.MeasureString(str, font.Font).Width > lineWidth)
                    {
                        // When even the first character is too wide, it becomes a line by itself
                        // and start moves past it, so the outer loop still advances.
                        if (i > start)
                        {
                            str = str.Substring(0, str.Length - 1);
                        }
                        else
                        {
                            i++;
                        }
                        lines.Add(str);
                        start = i; 
                        break;
                    }
                    if (i == count - 1)
                    {
                        lines.Add(str);
                        start = i + 1;
                        break;
                    }
                }
            }
            

            rectangle = position.GetRectangleMulti(dpiX, dpiY, element.frame, font, sizeString, lineSpace, lines.Count);
            x = rectangle.X;

            for (int i = 0; i < lines.Count; i++)
            {
                text = lines[i];
                // Lines after the first move down by the font's line height, converted with dpiY.
                if (i > 0)
                    rectangle.Y += lineSpace;
                if(UtilString.Equals(position.TextAlign, "justify"))
                {
                    // Measuring each line again makes the gap reflect that line's own width rather
                    // than that of the whole text.
                    sizeString = new SizeString(g, text, font.Font, this.dpiY);
                    if (sizeString.Width > rectangle.Width || text.Length == 1)
                    {
                        g.DrawString(text, font.Font, font.Brush, rectangle, stringFormat);
                    }
                    else
                    {
                        string[] chars2 = UtilString.ToArray(text);
                        float spaceX = (rectangle.Width - sizeString.Width) / (chars2.Length - 1);
                        float charWidth;
                        for (int j = 0; j < chars2.Length; j++)
                        {
                            g.DrawString(chars2[j], font.Font, font.Brush, rectangle, stringFormat);
                            charWidth = g.MeasureString(chars2[j], font.Font).Width - sizeString.MarginLeftRight;
                            rectangle.X += (int)(charWidth + spaceX);
                        }
                        // X goes back to the left edge after a spread line, so the next line
                        // starts aligned.
                        rectangle.X = x;
                    }
                }
                else
                {
                    g.DrawString(text, font.Font, font.Brush, rectangle, stringFormat);
                }
            }
        }

        /// <summary>
        /// Writes the EAN-13 human-readable digits under the bars. The width is split into 106
        /// equal units (95 bar modules plus 11 for the leading digit), and each digit box is placed
        /// on the standard's module grid.
        /// </summary>
        private void DrawEan13Text(Graphics g, BradenexLabelElement element, ElementPosition position, ElementFont font)
        {
            ElementFrame frame = element.frame;
            string[] values = UtilString.ToArray(element.Text);
            int x = UtilPrinter.GetPrintPixelByMM(frame.Width + position.MarginLeft, dpiX);
            int y = UtilPrinter.GetPrintPixelByMM(
                position.Height - frame.Width - position.MarginBottom - font.TextHeight, dpiY);
            int w = UtilPrinter.GetPrintPixelByMM(position.Width, dpiY);
            int h = UtilPrinter.GetPrintPixelByMM(font.TextHeight, dpiY);

            int unit = 95 + 11;
            // Whole pixels per unit. Example: w = 530 gives unitWidth = 5.
            int unitWidth = (w - w % unit) / unit;
            Rectangle rectangle = new Rectangle(x, y, 11 * unitWidth, h);
            // This sets the element's own shared Format, and the change persists for later drawing
            // of that element.
            position.Format.LineAlignment = StringAlignment.Near;
            g.DrawString(values[0], font.Font, font.Brush, rectangle, position.Format);
            rectangle.Width = 7 * unitWidth;
            // The first digit sits in an 11-unit box at the left. Digits then start after a
            // further 3 units for the start guard, and each takes 7 units.
            rectangle.X += 14 * unitWidth;
            for (int i = 1; i < 13; i++)
            {
                g.DrawString(values[i], font.Font, font.Brush, rectangle, position.Format);
                // After the sixth digit an extra 5 units skip the centre guard before digits 7–12.
                if (i == 6)
                {
                    rectangle.X += 5 * unitWidth;
                }
                rectangle.X += 7 * unitWidth;
            }
        }

        /// <summary>
        /// "stretch" fills the element rectangle, and "zoom" gets a rectangle from
        /// GetRectangleImageZoom using the image's pixel size. Any other mode draws the image
        /// unscaled at the element's margin-adjusted top-left.
        /// </summary>
        private void DrawImage(Graphics g, BradenexLabelElement element, ElementPosition position, ElementImage image)
        {
            Image image1 = image.Image;
            Rectangle rectangle;
            if (UtilString.Equals(image.Deformation, "stretch"))
            {
                rectangle = position.GetRectangleImage(dpiX, dpiY, element.frame.Width);
                g.DrawImage(image1, rectangle, new Rectangle(0, 0, image1.Width, image1.Height), GraphicsUnit.Pixel);
            }
            else if (UtilString.Equals(image.Deformation, "zoom"))
            {
                rectangle = position.GetRectangleImageZoom(dpiX, dpiY, element.frame.Width, image1.Width, image1.Height);
                g.DrawImage(image1, rectangle, new Rectangle(0, 0, image1.Width, image1.Height), GraphicsUnit.Pixel);
            }
            else
            {
                float x = UtilPrinter.GetPrintPixelByMM(position.Left + position.MarginLeft, dpiX);
                float y = UtilPrinter.GetPrintPixelByMM(position.Top + position.MarginTop, dpiY);
                g.DrawImage(image1, x, y);
            }
        }

        /// <summary>
        /// Finds the barcode box, generates a bitmap for it with the generator chosen by type, and
        /// scales that bitmap into the box. Unless the barcode is pure, the readable text is added
        /// afterwards.
        /// </summary>
        private void DrawBarcode(Graphics g, BradenexLabelElement element, ElementPosition position, ElementFont font)
        {
            ElementHead head = element.head;
            Rectangle rectangle;    //一维条码：条码的位置和大小  二维条码：二维码最大边界
            if (head.IsBarcode1D)
            {
                rectangle = position.GetRectangle1D(dpiX, dpiY);
            }
            else
            {
                rectangle = position.GetRectangle2D(dpiX, dpiY);
            }
            Bitmap img;
            if (UtilString.Equals(head.BarcodeType, "EAN_13_D"))
            {
                img = GetBarcodeByBradenexLabel(head.BarcodeType, element.Value,
                    rectangle.Width, rectangle.Height, element.font, dpiY);
            }
            else if(UtilString.Equals(head.BarcodeType, "CODE_128_D"))
            {
                // A positive MinUnitWidth is turned into pixels with GetPrintPixelByMil; 0 leaves
                // it to Code128.
                int minUnitWidth = head.MinUnitWidth > 0? UtilPrinter.GetPrintPixelByMil(head.MinUnitWidth, dpiX): 0;
                img = Code128.GetImage(element.Value, head.CodeSet, head.IsGS1,
                    rectangle.Width, rectangle.Height, element.font.BarcodeColor, Color.White, position.BarcodeAlign, minUnitWidth);
            }
            else
            {
                img = GetBarcodeByZxing(head.BarcodeType, element.Value,
                    rectangle.Width, rectangle.Height, head.IsGS1, head.CharacterSet);
            }

            // The whole generated bitmap is scaled into the target rectangle, then disposed
            // because it is created for each draw.
            g.DrawImage(img, rectangle, new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
            img.Dispose();
            
            if (!head.IsPureBarcode)
            {
                if (UtilString.Equals(head.BarcodeType, "EAN_13_D"))
                {
                    DrawEan13Text(g, element, position, font);
                }
                else
                {
                    DrawSingleLine(g, element, position, font);
                }
            }
        }

        
        /// <summary>
        /// 判断是否是一维条码
        /// </summary>
        /// <param name="barcodeType"></param>
        /// <returns></returns>
        public static bool IsBarcode1D(string barcodeType)
        {
            // Any type that is not one of the three 2D types counts as 1D, including unsupported
            // names.
            return !IsBarcode2D(barcodeType);
        }

        /// <summary>
        /// 判断是否是二维条码
        /// </summary>
        /// <param name="barcodeType"></param>
        /// <returns></returns>
        public static bool IsBarcode2D(string barcodeType)
        {
            if (UtilString.Equals(barcodeType, "QR_CODE") ||
                UtilString.Equals(barcodeType, "DATA_MATRIX") ||
                UtilString.Equals(barcodeType, "PDF_417"))
                return true;

            return false;
        }

        /// <summary>
        /// 生成条形码的图片对象
        /// </summary>
        /// <param name="barcodeType"></param>
        /// <param name="barcodeValue"></param>
        /// <param name="widthPixel"></param>
        /// <param name="heightPixel"></param>
        /// <param name="isGS1"></param>
        /// <param name="characterSet">解码编码格式</param>
        /// <returns></returns>
        public static Bitmap GetBarcodeByZxing(string barcodeType, string barcodeValue,
            int widthPixel, int heightPixel, bool isGS1, string characterSet)
        {
            EncodingOptions option = new EncodingOptions();       //条码参数
            ZXing.BarcodeWriter bw = new ZXing.BarcodeWriter();   //条码生成参数
            option.Width = widthPixel;
            option.Height = heightPixel;
            option.GS1Format = isGS1;              //启用  GS1 格式。FNC1
            option.PureBarcode = true;  //设置“是否返回图片的原始信息”的参数
            option.Hints.Add(EncodeHintType.MARGIN, 0);

            // An empty value returns a 1×1 bitmap before the type is checked, so even unsupported
            // types do not throw in that case.
            if (barcodeValue.Equals(""))
            {
                return new Bitmap(1, 1);
            }
            else if (UtilString.Equals(barcodeType, "QR_CODE"))
            {
                bw.Format = ZXing.BarcodeFormat.QR_CODE;
                if (!characterSet.Equals(""))     /* 如果没有定义编码格式，由解码器自行判断可能会解析出乱码。 */
                {
                    option.Hints.Add(EncodeHintType.CHARACTER_SET, characterSet);
                }
            }
            else if (UtilString.Equals(barcodeType, "DATA_MATRIX"))
            {
                option.Hints.Add(EncodeHintType.DATA_MATRIX_SHAPE, "FORCE_SQUARE");
                bw.Format = ZXing.BarcodeFormat.DATA_MATRIX;
            }
            else if (UtilString.Equals(barcodeType, "PDF_417"))
            {
                bw.Format = ZXing.BarcodeFormat.PDF_417;

                // PDF_417 replaces option entirely, discarding the MARGIN hint above, so its
                // settings, margin included, are set explicitly here.
                option = new ZXing.PDF417.PDF417EncodingOptions
                {
                    AspectRatio = ZXing.PDF417.Internal.PDF417AspectRatio.A4,
                    Compact = false,
                    Compaction = ZXing.PDF417.Internal.Compaction.AUTO,
                    DisableECI = true,
                    ErrorCorrection = ZXing.PDF417.Internal.PDF417ErrorCorrectionLevel.AUTO,
                    PureBarcode = true,
                    GS1Format = isGS1,
                    Width = widthPixel,
                    Height = heightPixel,
                    Margin = 0    //当 width、height不为0 时，忽略 Margin
                };
            }
            else if (UtilString.Equals(barcodeType, "CODE_128"))
            {
                bw.Format = ZXing.BarcodeFormat.CODE_128;
            }
            else if (UtilString.Equals(barcodeType, "EAN_13"))
            {
                bw.Format = ZXing.BarcodeFormat.EAN_13;
                // Values over 13 characters are cut to 13, and values under 12 are left-padded
                // with zeros to 13 ("12345" becomes "0000000012345"). Values of 12 or 13
                // characters pass through unchanged.
                if (barcodeValue.Length > 13)
                {
                    barcodeValue = barcodeValue.Substring(0, 13);
                }
                else if (barcodeValue.Length < 12)
                {
                    barcodeValue = barcodeValue.PadLeft(13, '0');
                }
            }
            else if (UtilString.Equals(barcodeType, "CODE_39"))
            {
                bw.Format = ZXing.BarcodeFormat.CODE_39;
            }
            else if (UtilString.Equals(barcodeType, "Interleaved_2of5"))    //Interleaved_2_of_5 码，即25码
            {
                bw.Format = ZXing.BarcodeFormat.ITF;
            }
            else
            {
                throw new Exception("暂不支持的条码类型: " + barcodeType);
            }
            bw.Options = option;
            Bitmap img = bw.Write(barcodeValue);
            // Debug copies are named only by size, so barcodes of the same dimensions overwrite
            // each other's file.
            if (blSaveBarcodeImageToDisk && Directory.Exists(pathBarcodeImg))
            {
                img.Save(pathBarcodeImg + option.Width.ToString() + "_" + option.Height.ToString() + ".bmp");
            }
            return img;
        }

        /// <summary>
        /// 生成条形码的图片对象。额外提供的自绘EAN_13_D
        /// </summary>
        /// <param name="barcodeType"></param>
        /// <param name="barcodeValue"></param>
        /// <param name="widthPixel"></param>
        /// <param name="heightPixel"></param>
        /// <param name="elFont"></param>
        /// <param name="dpiY"></param>
        /// <returns></returns>
        public static Bitmap GetBarcodeByBradenexLabel(string barcodeType, string barcodeValue,
            int widthPixel, int heightPixel, ElementFont elFont, float dpiY)
        {
            // Only EAN_13_D is supported; the text height is converted with dpiY and passed to
            // EncodeEAN13 along with the font.
            Bitmap img;
            if (UtilString.Equals(barcodeType, "EAN_13_D"))
            {
                int textHeight = UtilPrinter.GetPrintPixelByMM(elFont.TextHeight, dpiY);
                img = EncodeEAN13.GetImage(barcodeValue, widthPixel, heightPixel,     //此处函数意义和 ZXing GetBarcodeByZxing 不同
                    textHeight, elFont); //elFont包含了statring 需要的条纹与数字间隔信息
            }
            else
            {
                throw new Exception("暂不支持的条码类型: " + barcodeType);
            }
            if (blSaveBarcodeImageToDisk && Directory.Exists(pathBarcodeImg))
            {
                img.Save(pathBarcodeImg + widthPixel.ToString() + "_" + heightPixel.ToString() + ".bmp");
            }
            return img;
        }

        /// <summary>
        /// 将元素按一定角度旋转，它仍然应是矩形，但边框会变长
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static Rectangle GetRotateRectangle(float width, float height, float angle)
        {
            // Returns the axis-aligned size that encloses a width × height box rotated by angle
            // degrees, truncated to whole units. Example: 40 × 20 at 90° gives 20 × 40, and at 45°
            // both sides come to about 42.43, truncated to 42.
            double d = angle * Math.PI / 180.0;
            double cosAngle = Math.Cos(d);
            double sinAngle = Math.Sin(d);
            int w = (int)Math.Max(Math.Abs(width * cosAngle - height * sinAngle), Math.Abs(width * cosAngle + height * sinAngle));
            int h = (int)Math.Max(Math.Abs(width * sinAngle - height * cosAngle), Math.Abs(width * sinAngle + height * cosAngle));
            return new Rectangle(0, 0, w, h);
        }
        #endregion
    }
}
