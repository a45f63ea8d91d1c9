using System.Globalization;
using System.Text;

namespace LorleTro.Common.Customers
{
    /// <summary>
    /// Turns the upper-case text of a scanned licence into the case a person would type.
    /// </summary>
    public static class CustomerUtil
    {
        /// <summary>
        /// Each word gets an upper-case first letter and lower-case rest: "123 MAIN ST" gives
        /// "123 Main St". Null stays null.
        /// </summary>
        public static string CapitalizeSimple(string text)
        {
            return Capitalize(text, " ");
        }

        /// <summary>
        /// Like CapitalizeSimple, and the parts of hyphenated or apostrophe names and a "Mc"
        /// prefix are capitalized too: "O'BRIEN-MCDONALD" gives "O'Brien-McDonald".
        /// </summary>
        public static string CapitalizeName(string name)
        {
            var result = Capitalize(name, " -'");
            if (result == null)
            {
                return null;
            }
            var sb = new StringBuilder(result);
            for (int i = 0; i + 2 < sb.Length; i++)
            {
                if (sb[i] == 'M' && sb[i + 1] == 'c' && (i == 0 || " -'".IndexOf(sb[i - 1]) >= 0))
                {
                    sb[i + 2] = char.ToUpper(sb[i + 2], CultureInfo.InvariantCulture);
                }
            }
            return sb.ToString();
        }

        private static string Capitalize(string text, string separators)
        {
            if (text == null)
            {
                return null;
            }
            var sb = new StringBuilder(text.Trim().ToLower(CultureInfo.InvariantCulture));
            for (int i = 0; i < sb.Length; i++)
            {
                if (i == 0 || separators.IndexOf(sb[i - 1]) >= 0)
                {
                    sb[i] = char.ToUpper(sb[i], CultureInfo.InvariantCulture);
                }
            }
            return sb.ToString();
        }
    }
}
