/*
 * Converts between byte counts and readable size strings. ToString uses this class's own
 * 1024-based constants and formatting patterns, while GetFriendlyFormat, GetFriendlySize and
 * GetBytes use the unit names and multipliers from Globals, so both halves agree only if those
 * values match.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using static zenlavio.Constants.Globals;

namespace zenlavio.Utility {
    public static class ByteFormatter {
        const long KB = 1024;
        const long MB = KB * 1024;
        const long GB = MB * 1024;

        const string BFormatPattern = "{0} b";
        const string KBFormatPattern = "{0:0} KB";
        const string MBFormatPattern = "{0:#,##0} MB";
        const string GBFormatPattern = "{0:#,##0} GB";

        /// <summary>
        /// Negative sizes fall into the byte branch. Output follows the current culture; for
        /// example 1536 is 1.5 KB, which the "0" pattern rounds to "2 KB".
        /// </summary>
        public static string ToString(long size) {
            if (size < KB) {
                return string.Format(BFormatPattern, size);
            } else if (size >= KB && size < MB) {
                return string.Format(KBFormatPattern, size / (float)KB);
            } else if (size >= MB && size < GB) {
                return string.Format(MBFormatPattern, size / (float)MB);
            } else {
                return string.Format(GBFormatPattern, size / (float)GB);
            }
        }

        public static double GetBytes(string sizeWithUnit) {
            // Plain bytes are one to four digits followed by B, such as "512B", which gives 512.
            Regex b = new Regex("^[0-9]{1,4}B$");

            if (b.Match(sizeWithUnit).Success) {
                return double.Parse(sizeWithUnit.Substring(0, sizeWithUnit.Length - 1), CultureInfo.InvariantCulture);
            }

            // Any other input has its last two characters cut off as the unit; a string shorter
            // than two characters makes Substring throw, and a non-numeric rest makes double.Parse
            // throw.
            string actualSize = sizeWithUnit.Substring(0, sizeWithUnit.Length - 2);

            if (sizeWithUnit.EndsWith(KILO_BYTES_UNIT)) {
                return double.Parse(actualSize, CultureInfo.InvariantCulture) * BYTES_IN_KB;
            } else if (sizeWithUnit.EndsWith(MEGA_BYTES_UNIT)) {
                return double.Parse(actualSize, CultureInfo.InvariantCulture) * BYTES_IN_MB;
            } else if (sizeWithUnit.EndsWith(GIGA_BYTES_UNIT)) {
                return double.Parse(actualSize, CultureInfo.InvariantCulture) * BYTES_IN_GB;
            } else if (sizeWithUnit.EndsWith(TERA_BYTES_UNIT)) {
                return double.Parse(actualSize, CultureInfo.InvariantCulture) * BYTES_IN_TB;
            } else {
                // An unknown unit shows a message box and returns 0 instead of throwing.
                MessageBox.Show("不支持该数据单位！");
                return 0;
            }
        }

        /// <summary>
        /// Picks the largest unit not above the value and rounds: whole numbers for bytes and KB,
        /// one decimal for MB, two for GB and TB; for example 2.5 × BYTES_IN_MB gives (2.5,
        /// MEGA_BYTES_UNIT).
        /// </summary>
        public static (double, string) GetFriendlyFormat(double size) {
            if (size < BYTES_IN_KB) {
                return (Math.Round(size), BYTES_UNIT);
            } else if (size < BYTES_IN_MB) {
                return (Math.Round(size / BYTES_IN_KB), KILO_BYTES_UNIT);
            } else if (size < BYTES_IN_GB) {
                return (Math.Round(size / BYTES_IN_MB, 1), MEGA_BYTES_UNIT);
            } else if (size < BYTES_IN_TB) {
                return (Math.Round(size / BYTES_IN_GB, 2), GIGA_BYTES_UNIT);
            } else {
                return (Math.Round(size / BYTES_IN_TB, 2), TERA_BYTES_UNIT);
            }
        }

        public static string GetFriendlySize(double size) {
            var (s, u) = GetFriendlyFormat(size);
            // Uses the invariant culture and puts no space before the unit, the same shape that
            // GetBytes parses.
            return string.Concat(s.ToString(CultureInfo.InvariantCulture), u);
        }
    }
}
