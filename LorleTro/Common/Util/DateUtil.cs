/*
 * Converts an optional date string to a UTC-labeled DateTime, returning null for null or
 * unparseable input instead of throwing.
 */
using System;

namespace LorleTro.Common.Util
{
    public static class DateUtil
    {
        public static DateTime? ParseUtc(string str)
        {
            if (str == null)
            {
                return null;
            }
            try
            {
                // SpecifyKind only relabels the kind; the clock value produced by Parse is kept
                // unchanged.
                return DateTime.SpecifyKind(DateTime.Parse(str), DateTimeKind.Utc);
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
