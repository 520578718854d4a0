// Stand-in for Microsoft.International.Converters.PinYinConverter (ChnCharInfo, not obtainable),
// written from its callers (ContactControl.cs: grouping and filtering contacts by pinyin initial).
// It holds no pinyin table: a reading is only the initial letter, found from the GB2312 code of the
// character, whose level-1 characters (B0A1-D7F9) are ordered by pinyin; any other Chinese
// character answers its own text as its reading.
using System.Collections.ObjectModel;
using System.Text;

namespace Microsoft.International.Converters.PinYinConverter
{
    public class ChineseChar
    {
        // First GB2312 code of each initial letter (i, u, v begin no syllable); the last entry ends level 1.
        private static readonly int[] starts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        private const string letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public ChineseChar(char ch)
        {
            this.Pinyins = new ReadOnlyCollection<string>(new[] { Initial(ch) ?? ch.ToString() });
        }

        /// <summary>
        /// Readings of the character (here: the upper-case initial letter).
        /// </summary>
        public ReadOnlyCollection<string> Pinyins { get; }

        /// <summary>
        /// True for a character of the CJK Unified Ideographs block.
        /// </summary>
        public static bool IsValidChar(char ch) => ch >= '\u4E00' && ch <= '\u9FFF';

        private static string Initial(char ch)
        {
            byte[] bytes;
            try
            {
                bytes = Encoding.GetEncoding(936).GetBytes(new[] { ch });
            }
            catch (System.Exception)
            {
                return null;
            }
            if (bytes.Length != 2)
                return null;
            int code = bytes[0] << 8 | bytes[1];
            for (int i = 0; i < letters.Length; i++)
                if (code >= starts[i] && code < starts[i + 1])
                    return letters[i].ToString();
            return null;
        }
    }
}
