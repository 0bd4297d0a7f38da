/*
 * Turns text into a Code 128 bitmap in three stages. Encode builds the symbol values, GetModules
 * expands each through PATTERNS into bar and space modules, and GetImage paints each bar module as
 * an equal-width column. Unless a set is forced, Encode chooses sets A, B or C as it walks the
 * data, using DigitRun, ChooseSet and Fits. Unencodable data or a too-narrow image throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dalreza.BradenexBarcode
{
    /// <summary>
    /// Code 128 编码器。codeSet 为 "A"、"B"、"C" 时强制使用该字符集，为 "" 时按字符段自动选择；
    /// GS1 在起始符后加 FNC1，数据中的每个 GS（\x1D）也编码为 FNC1。
    /// </summary>
    public static class Code128
    {
        /// <summary>
        /// A symbol value is also its index into PATTERNS.
        /// </summary>
        private const int START_A = 103;
        private const int START_B = 104;
        private const int START_C = 105;
        private const int CODE_A = 101;
        private const int CODE_B = 100;
        private const int CODE_C = 99;
        private const int FNC1 = 102;
        private const char GS = '\x1D';

        /// <summary>
        /// 每个符号的条、空宽度（模块数），最后一项为终止符
        /// </summary>
        private static readonly string[] PATTERNS = new string[] {
            "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
            "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
            "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
            "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
            "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
            "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
            "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
            "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
            "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
            "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
            "114131", "311141", "411131", "211412", "211214", "211232", "2331112"
        };

        public static Bitmap GetImage(string value, string codeSet, bool isGS1, int width, int height, Color fore, Color back, string align, int minUnitWidthPx)
        {
            string modules = GetModules(Encode(value, codeSet, isGS1));

            // With no fixed unit, each module gets the widest whole pixel count that fits: width
            // 300 with 90 modules gives 3 pixels and 270 pixels of bars.
            int unitWidth = minUnitWidthPx > 0 ? minUnitWidthPx : width / modules.Length;
            if (unitWidth < 1 || modules.Length * unitWidth > width)
                throw new Exception("The bar code area is too small");

            // Any align other than left or right centres the bars; in the example above, left is
            // (300 - 270) / 2 = 15.
            int left;
            if ("left".Equals(align, StringComparison.OrdinalIgnoreCase)) left = 0;
            else if ("right".Equals(align, StringComparison.OrdinalIgnoreCase)) left = width - modules.Length * unitWidth;
            else left = (width - modules.Length * unitWidth) / 2;

            // A height below 1 is raised to 1 so the Bitmap can still be created.
            Bitmap image = new Bitmap(width, Math.Max(height, 1));
            using (Graphics g = Graphics.FromImage(image))
            using (SolidBrush brush = new SolidBrush(fore))
            {
                g.Clear(back);
                for (int i = 0; i < modules.Length; i++)
                {
                    if (modules[i] == '1') g.FillRectangle(brush, left + i * unitWidth, 0, unitWidth, image.Height);
                }
            }
            return image;
        }

        /// <summary>
        /// 符号值：起始符、数据、校验位（模 103）、终止符
        /// </summary>
        private static List<int> Encode(string value, string codeSet, bool isGS1)
        {
            string data = value ?? "";
            // For GS1, a leading GS would otherwise add a second FNC1 right after the one that
            // follows the start symbol.
            if (isGS1 && data.Length > 0 && data[0] == GS) data = data.Substring(1);
            string forced = (codeSet ?? "").ToUpperInvariant();

            List<int> symbols = new List<int>();
            // Only the first letter of a forced set counts, in any case, so "c" forces set C.
            char set = forced.Length > 0 ? forced[0] : ChooseSet(data, 0, false);
            if (set != 'A' && set != 'B' && set != 'C') throw new Exception("Unknown code set " + codeSet);
            symbols.Add(set == 'A' ? START_A : set == 'B' ? START_B : START_C);
            if (isGS1) symbols.Add(FNC1);

            int i = 0;
            while (i < data.Length)
            {
                if (isGS1 && data[i] == GS)
                {
                    symbols.Add(FNC1);
                    i++;
                    continue;
                }
                if (forced.Length == 0)
                {
                    char next;
                    // In set C, two more digits keep it in C; otherwise the digit rule is skipped
                    // and only A or B can be chosen.
                    if (set == 'C') next = DigitRun(data, i) >= 2 ? 'C' : ChooseSet(data, i, true);
                    else next = ChooseSet(data, i, false);
                    // A switch happens into or out of C, or between A and B only when the current
                    // character does not fit the current set. So a lookahead preference alone
                    // never switches between A and B.
                    if (next != set && (next == 'C' || set == 'C' || !Fits(data[i], set)))
                    {
                        symbols.Add(next == 'A' ? CODE_A : next == 'B' ? CODE_B : CODE_C);
                        set = next;
                    }
                }
                if (set == 'C')
                {
                    if (DigitRun(data, i) < 2) throw new Exception("Code set C needs pairs of digits: " + value);
                    symbols.Add((data[i] - '0') * 10 + (data[i + 1] - '0'));
                    i += 2;
                }
                else
                {
                    if (!Fits(data[i], set)) throw new Exception("Character '" + data[i] + "' is not in code set " + set);
                    // A control character maps to its code + 64 (0x01 becomes 65); any other maps
                    // to its code - 32 ('A' becomes 33).
                    symbols.Add(data[i] < 32 ? data[i] + 64 : data[i] - 32);
                    i++;
                }
            }

            // For "12", the symbols are start C 105 and 12, the check is 105 + 1 × 12 = 117, 117
            // mod 103 = 14, and the output is 105, 12, 14, 106.
            int check = symbols[0];
            for (int n = 1; n < symbols.Count; n++)
            {
                check += n * symbols[n];
            }
            symbols.Add(check % 103);
            symbols.Add(106);
            return symbols;
        }

        /// <summary>
        /// 条为 1、空为 0 的模块串
        /// </summary>
        private static string GetModules(List<int> symbols)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (int symbol in symbols)
            {
                string pattern = PATTERNS[symbol];
                for (int n = 0; n < pattern.Length; n++)
                {
                    // Digits alternate bar and space, each repeated by its value, so a pattern
                    // "213" would give 110111.
                    sb.Append(n % 2 == 0 ? '1' : '0', pattern[n] - '0');
                }
            }
            return sb.ToString();
        }

        private static bool Fits(char c, char set)
        {
            // A covers codes 0 to 95, B covers 32 to 127; C is never tested here.
            if (set == 'A') return c < 96;
            return c >= 32 && c < 128;
        }

        private static int DigitRun(string data, int start)
        {
            // The < 128 test limits runs to ASCII 0 to 9, because char.IsDigit also accepts digits
            // of other scripts.
            int n = start;
            while (n < data.Length && char.IsDigit(data[n]) && data[n] < 128) n++;
            return n - start;
        }

        /// <summary>
        /// 连续数字足够长（开头或结尾 4 位、中间 6 位，或全部为数字的偶数位）时用 C；
        /// 否则在小写字母之前先出现控制字符时用 A，其余用 B
        /// </summary>
        private static char ChooseSet(string data, int start, bool ignoreDigits)
        {
            int run = DigitRun(data, start);
            if (!ignoreDigits)
            {
                // Four digits suffice at the start or end of the data, six in the middle. "1234AB"
                // starts in C, encodes 12 and 34, then switches to B for "AB".
                bool edge = start == 0 || start + run == data.Length;
                if (run >= (edge ? 4 : 6) || (run == data.Length && run >= 2 && run % 2 == 0)) return 'C';
            }
            for (int n = start; n < data.Length; n++)
            {
                // Whichever comes first, a control character or a code of 96 or more, decides
                // between A and B; if neither appears, B is used.
                if (data[n] < 32) return 'A';
                if (data[n] >= 96) return 'B';
            }
            return 'B';
        }
    }
}
