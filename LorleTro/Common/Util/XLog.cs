using System;

namespace LorleTro.Common.Util
{
    /// <summary>
    /// Log lines go to standard error, tagged like the Android log.
    /// </summary>
    public static class XLog
    {
        private const string Tag = "LorleTro";

        public static void D(string message)
        {
            Console.Error.WriteLine("D/{0}: {1}", Tag, message);
        }

        public static void E(string message, Exception ex)
        {
            Console.Error.WriteLine("E/{0}: {1}{2}{3}", Tag, message, Environment.NewLine, ex);
        }
    }
}
