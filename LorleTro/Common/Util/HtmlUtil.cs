using System.Text.RegularExpressions;

namespace LorleTro.Common.Util
{
    public static class HtmlUtil
    {
        private static readonly Regex ProtocolRelativeSrc = new Regex(@"(<img\b[^>]*?\bsrc\s*=\s*[""']?)//", RegexOptions.IgnoreCase);

        /// <summary>
        /// Mail clients open a message without a page address, so image sources written
        /// protocol-relative ("//host/a.png") are given "http:" to load at all.
        /// </summary>
        public static string FixImages(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }
            return ProtocolRelativeSrc.Replace(html, "$1http://");
        }
    }
}
