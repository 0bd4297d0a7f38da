// Stand-in for the BarTender print SDK (Seagull.BarTender.Print). The label format is not
// rendered: the exported image shows the label file's name and the first data record's fields,
// and a print sends one page per data record, listing its fields, to the chosen printer.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using Microsoft.VisualBasic.FileIO;

namespace Seagull.BarTender.Print
{
    /// <summary>
    /// Reads the format's first text file database as CSV, header row first. Both the image export
    /// and the print pair header names with row values as "name: value" lines.
    /// </summary>
    public class LabelFormatDocument
    {
        private readonly string fileName;

        public PrintSetup PrintSetup { get; private set; }

        public DatabaseConnections DatabaseConnections { get; private set; }

        internal LabelFormatDocument(string fileName)
        {
            this.fileName = fileName;
            PrintSetup = new PrintSetup();
            DatabaseConnections = new DatabaseConnections();
        }

        /// <summary>
        /// Resolution, imageType and colorDepth are ignored here, and the image is always a
        /// 480-pixel-wide PNG; the BarTender SDK renders the format itself at the given resolution.
        /// </summary>
        public void ExportImageToFile(string imageFile, ImageType imageType, ColorDepth colorDepth, Resolution resolution, OverwriteOptions overwrite)
        {
            List<string> lines = new List<string> { Path.GetFileName(fileName) };
            List<string[]> records = ReadRecords();
            if (records.Count > 1) lines.AddRange(Fields(records[0], records[1]));

            using (Bitmap image = new Bitmap(480, 40 + 24 * lines.Count))
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, 12))
            {
                g.Clear(Color.White);
                g.DrawRectangle(Pens.Black, 2, 2, image.Width - 5, image.Height - 5);
                for (int i = 0; i < lines.Count; i++)
                {
                    g.DrawString(lines[i], font, Brushes.Black, 12, 12 + 24 * i);
                }
                if (overwrite == OverwriteOptions.Overwrite && File.Exists(imageFile)) File.Delete(imageFile);
                image.Save(imageFile, ImageFormat.Png);
            }
        }

        /// <summary>
        /// One page per data record on PrintSetup.PrinterName.
        /// </summary>
        public Result Print(string printJobName)
        {
            List<string[]> records = ReadRecords();
            if (records.Count < 2) return Result.Failure;

            int record = 1;
            using (PrintDocument document = new PrintDocument())
            using (Font font = new Font(FontFamily.GenericSansSerif, 12))
            {
                document.DocumentName = printJobName;
                if (!string.IsNullOrEmpty(PrintSetup.PrinterName)) document.PrinterSettings.PrinterName = PrintSetup.PrinterName;
                document.PrintPage += (sender, e) =>
                {
                    float y = e.MarginBounds.Top;
                    e.Graphics.DrawString(Path.GetFileName(fileName), font, Brushes.Black, e.MarginBounds.Left, y);
                    foreach (string line in Fields(records[0], records[record]))
                    {
                        y += font.GetHeight(e.Graphics) * 1.5f;
                        e.Graphics.DrawString(line, font, Brushes.Black, e.MarginBounds.Left, y);
                    }
                    record++;
                    e.HasMorePages = record < records.Count;
                };
                document.Print();
            }
            return Result.Success;
        }

        private static IEnumerable<string> Fields(string[] names, string[] values)
        {
            for (int i = 0; i < names.Length && i < values.Length; i++)
            {
                yield return names[i] + ": " + values[i];
            }
        }

        /// <summary>
        /// The text file database: the header, then one row per record.
        /// </summary>
        private List<string[]> ReadRecords()
        {
            List<string[]> records = new List<string[]>();
            TextFile textFile = DatabaseConnections.Count > 0 ? DatabaseConnections[0] as TextFile : null;
            if (textFile == null || !File.Exists(textFile.FileName)) return records;
            using (TextFieldParser parser = new TextFieldParser(textFile.FileName, Encoding.UTF8))
            {
                parser.SetDelimiters(",");
                parser.HasFieldsEnclosedInQuotes = true;
                while (!parser.EndOfData)
                {
                    records.Add(parser.ReadFields());
                }
            }
            return records;
        }
    }
}
