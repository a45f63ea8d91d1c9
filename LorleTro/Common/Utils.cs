/*
 * Static helpers for display formatting and request building. Phone numbers are reduced to their
 * last ten digits and shown as "(NNN) NNN-NNNN", non-negative numbers get group separators, and
 * UTC timestamps are converted to device local time. BuildDashboardDate turns a DASHBOARD_DATES
 * choice into a local whole-day range, converts both ends to UTC and writes them as a start/end
 * query fragment, using GetFirstDayOfWeek for the week case. ConvertVersionText turns dotted
 * version strings into integers padded to equal digit counts, so that integer comparison lines up
 * their digits.
 */
using System;
using System.Collections.Generic;

using LorleTro.Enums;


namespace LorleTro.Common
{
    public static class Utils
    {
        static Utils()
        {
        }

        #region string methods

        /// <summary>
        /// The ?? operator turns null into an empty string, so the result is never null.
        /// </summary>
        public static string TrimNull(string s)
        {
            return (s ?? string.Empty).Trim();
        }

        /// <summary>
        /// Null or empty input gives an empty string; anything else goes through StripFormat first.
        /// For example, "1-555-123-4567" becomes "5551234567" and is shown as "(555) 123-4567". Any
        /// other digit count, such as "5551234", comes back as bare digits.
        /// </summary>
        public static string FormatPhone(string number)
        {
            if (String.IsNullOrEmpty(number))
            {
                return string.Empty;
            }

            // first strip off any extraneous stuff
            string stripped = Utils.StripFormat(number);

            // first check length
            if (stripped.Length != 10)
            {
                return stripped;
            }
            try
            {
                return "(" + stripped.Substring(0, 3) + ") " + stripped.Substring(3, 3) + "-" + stripped.Substring(6, 4);
            }
            catch (Exception)
            {
                return stripped;
            }
        }

        /// <summary>
        /// Negative values mean "no value" and return nullValue. "n0" uses the current culture's
        /// group separator and no decimals, so 12345 gives "12,345" under en-US.
        /// </summary>
        public static string FormatInt(int value, string nullValue = "")
        {
            return (value < 0) ? nullValue : string.Format("{0:n0}", value);
        }

        public static string FormatIntAsPrice(int value, string nullValue)
        {
            // Same rule with a leading dollar sign: 25000 gives "$25,000", and -1 returns
            // nullValue.
            return (value < 0) ? nullValue : string.Format("${0:n0}", value);
        }

        public static string FormatFloat(float value, string nullValue)
        {
            // For floats, "n0" rounds to a whole number, so 1234.6 shows as "1,235". Any negative
            // value, even -0.5, returns nullValue.
            return (value < 0) ? nullValue : string.Format("{0:n0}", value);
        }

        public static string FormatFloatAsPrice(float value, string nullValue = "")
        {
            return (value < 0) ? nullValue : string.Format("${0:n0}", value);
        }

        /// <summary>
        /// Null or empty returns null. Other text is parsed with the current culture, relabeled as
        /// UTC regardless of the kind Parse produced, then converted to local time. Unparseable
        /// text, including whitespace only, throws FormatException.
        /// </summary>
        public static DateTime? ParseUTC(string date)
        {
            if (date == null || date == string.Empty)
            {
                return null;
            }
            else
            {
                //convert to utcDate and then local time
                return DateTime.SpecifyKind(DateTime.Parse(date), DateTimeKind.Utc).ToLocalTime();
            }
        }

        public static DateTime? FromUtc(DateTime? d)
        {
            if (d != null)
            {
                // Applies the same relabel-then-convert step as ParseUTC to an already parsed
                // value; null passes through unchanged.
                return DateTime.SpecifyKind(d.Value, DateTimeKind.Utc).ToLocalTime();
            }
            else 
            { 
                return null; 
            }
        }

        /// <summary>
        /// Each case sets local start and end dates at midnight; the shared tail then moves end to
        /// 23:59:59, converts both to UTC and formats them. For example, DB_LAST7 on the 15th
        /// covers the 9th at 00:00 through the 15th at 23:59:59 local time.
        /// </summary>
        public static string BuildDashboardDate(DASHBOARD_DATES date)
        {
            DateTime start = DateTime.Now; 
            DateTime end = DateTime.Now;

            switch (date)
            {
                #region DB_TODAY
                case DASHBOARD_DATES.DB_TODAY:
                    // Round-tripping through ToShortDateString and Parse drops the time of day,
                    // leaving midnight of the current date.
                    start = end = DateTime.Parse(DateTime.Now.ToShortDateString());
                    break;
                #endregion DB_TODAY
                #region DB_YESTERDAY
                case DASHBOARD_DATES.DB_YESTERDAY:
                    end = start = DateTime.Parse(DateTime.Now.AddDays(-1).ToShortDateString());
                    break;
                #endregion DB_YESTERDAY
                #region DB_LAST7
                case DASHBOARD_DATES.DB_LAST7:
                    // The offset is -6 rather than -7 because today counts as one of the seven
                    // days.
                    start = DateTime.Parse(DateTime.Now.AddDays(-6).ToShortDateString());
                    end = DateTime.Parse(DateTime.Now.ToShortDateString());
                    break;
                #endregion DB_LAST7
                #region DB_WEEK_TO_DAY
                case DASHBOARD_DATES.DB_WEEK_TO_DAY:
                    // The week start comes from the device culture, for example Sunday under
                    // en-US.
                    start = DateTime.Parse(Utils.GetFirstDayOfWeek(DateTime.Now).ToShortDateString());
                    end = DateTime.Parse(DateTime.Now.ToShortDateString());
                    break;
                #endregion DB_WEEK_TO_DAY
                #region DB_MONTH_TODATE
                case DASHBOARD_DATES.DB_MONTH_TODATE:
                    start = DateTime.Now;

                    //if day is greater than 1, decrement start
                    if (start.Day > 1)
                        start = start.AddDays(-start.Day + 1);

                    // On the 15th, the step above applied AddDays(-14) to reach the 1st; this
                    // parse then drops the time of day.
                    start = DateTime.Parse(start.ToShortDateString());
                    end = DateTime.Parse(DateTime.Now.ToShortDateString());
                    break;
                #endregion DB_MONTH_TODATE
                #region DB_LAST_MONTH
                case DASHBOARD_DATES.DB_LAST_MONTH:

                    // AddMonths clamps the day, so from March 31 this gives the last day of
                    // February, which is still inside the previous month.
                    start = DateTime.Now.AddMonths(-1);

                    start = DateTime.Parse(start.ToShortDateString());
                    // For a non-leap February this is 28. Moving start to the 1st below keeps the
                    // same month, so the value stays valid.
                    int lastday = DateTime.DaysInMonth(start.Year, start.Month); 
                    // get last day of month

                    // if day is greater than 1, decrement start
                    if (start.Day > 1)
                        start = start.AddDays(-start.Day + 1); // change the date to month's 1st day.
                    // From February 1, adding 27 days gives February 28.
                    end = start.AddDays(lastday - 1); // the last day of the month.
                    break;
                #endregion DB_LAST_MONTH
                #region DB_LAST_YEAR
                case DASHBOARD_DATES.DB_LAST_YEAR:
                    start = new DateTime(DateTime.Now.Year - 1, 1, 1);
                    end = new DateTime(DateTime.Now.Year - 1, 12, 31);
                    break;
                #endregion DB_LAST_YEAR
                // Values not listed keep start and end at the current moment, so the range runs
                // from now to now plus 23:59:59.
                default:
                    break;
            }

            // Makes the end bound inclusive, up to the last second of its day.
            end = end.AddHours(23).AddMinutes(59).AddSeconds(59);

            // Both ends are treated as device local time and shifted to UTC, so the query carries
            // UTC bounds.
            start = DateTime.SpecifyKind(start, DateTimeKind.Local).ToUniversalTime();
            end = DateTime.SpecifyKind(end, DateTimeKind.Local).ToUniversalTime();

            // "HH" is a 24-hour clock; in a custom format, "/" becomes the culture's date
            // separator.
            string s = start.ToString("MM/dd/yyyy HH:mm:ss");
            string e = end.ToString("MM/dd/yyyy HH:mm:ss");

            return string.Format("start={0}&end={1}", s, e);
        }

        public static DateTime GetFirstDayOfWeek(DateTime dayInWeek)
        {
            System.Globalization.CultureInfo defaultCultureInfo =
                System.Globalization.CultureInfo.CurrentCulture;
            return GetFirstDayOfWeek(dayInWeek, defaultCultureInfo);
        }

        /// <summary>
        /// Walks back one day at a time from the date part until it reaches the culture's
        /// FirstDayOfWeek, taking at most six steps. A Wednesday under en-US steps back three days
        /// to Sunday. A date already on the first day returns itself at midnight.
        /// </summary>
        public static DateTime GetFirstDayOfWeek(DateTime dayInWeek,
                                           System.Globalization.CultureInfo cultureInfo)
        {
            DayOfWeek firstDay = cultureInfo.DateTimeFormat.FirstDayOfWeek;
            DateTime firstDayInWeek = dayInWeek.Date;
            while (firstDayInWeek.DayOfWeek != firstDay)
                firstDayInWeek = firstDayInWeek.AddDays(-1);
            return firstDayInWeek;
        }

        public static string ReadUserKey(string key)
        {
                return string.Empty;
        }

        public static bool ReadUserKeyBool(string key)
        {
                return false;
        }

        /// <summary>
        /// This is an extension method on string. Null or empty input is rejected. IsMatch looks
        /// for the pattern anywhere in the text, because it is not anchored, and a match that runs
        /// past one second is treated as invalid.
        /// </summary>
        public static bool ValidateEmail(this string email)
        {
            if (String.IsNullOrEmpty(email))
            {
                return false;
            }

            try
            {
                return System.Text.RegularExpressions.Regex.IsMatch(email, @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*", System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(1000));
            }
            catch (System.Text.RegularExpressions.RegexMatchTimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes every non-digit, and when more than ten digits remain keeps only the last ten.
        /// For example, "+1 (555) 123-4567" becomes "5551234567". Null stays null, and input with
        /// no digits gives an empty string.
        /// </summary>
        public static string StripFormat(string s)
        {
            if (null == s)
            {
                return null;
            }
            var re = new System.Text.RegularExpressions.Regex(@"\D");
            String number = re.Replace(s, string.Empty);
            if (number.Length > 10)
            {
                return number.Remove(0, (number.Length - 10));
            }	
            return number;
        }

        /// <summary>
        /// Splits at the first whitespace after trimming. A single word goes wholly to firstname,
        /// leaving lastname empty. For "Mary Ann Smith", firstname is "Mary" and lastname holds
        /// the rest, "Ann Smith".
        /// </summary>
        public static void Splitname(string name, out string firstname, out string lastname)
        {
            if (string.IsNullOrEmpty(name))
            {
                firstname = lastname = string.Empty;
                return;
            }
            // Whitespace-only input trims to an empty string here, so both outputs come back
            // empty.
            name = name.Trim();
            int i;
            // The loop has an empty body. It stops at the first whitespace index, or at
            // name.Length when there is none, which leaves lastname empty.
            for (i = 0; (i < name.Length) && !Char.IsWhiteSpace(name[i]); i++) ;
            firstname = name.Substring(0, i).TrimEnd();
            // TrimStart removes the whole run of spaces between words, so "Mary   Smith" gives
            // lastname "Smith".
            lastname = name.Substring(i).TrimStart();
        }

        #endregion string methods

        /// <summary>
        /// Dots are removed and each remaining digit string is read as one integer; a string that
        /// fails to parse leaves its value at 0. A null argument throws from Replace. For example,
        /// "2.4" and "2.4.1" become 24 and 241, and the shorter one is padded to 240 before
        /// comparison.
        /// </summary>
        public static void ConvertVersionText(string currentVersionStr, string requiredVersionStr, ref int currentVersion, ref int requiredVersion)
        {
            currentVersion = 0;
            requiredVersion = 0;

            string cVer = currentVersionStr.Replace(".", string.Empty);
            string rVer = requiredVersionStr.Replace(".", string.Empty);

            bool result = true;
            result = Int32.TryParse(cVer, out currentVersion);
            result = Int32.TryParse(rVer, out requiredVersion);

            //if string parse was successful, check representative lengths
            if (result)
            {
                if (rVer.Length > cVer.Length)
                {
                    currentVersion = PadVersionNumber(rVer.Length - cVer.Length, currentVersion);
                }
                else if (cVer.Length > rVer.Length)
                {
                    requiredVersion = PadVersionNumber(cVer.Length - rVer.Length, requiredVersion);
                }
            }           
        }

        /// <summary>
        /// Appends one zero digit per unit of lengthDiff, so a lengthDiff of 2 turns 24 into 2400.
        /// </summary>
        private static int PadVersionNumber(int lengthDiff, int version)
        {
            for (int i = 0; i < lengthDiff; i++)
            {
                version = version * 10;
            }

            return version;
        }
    }
}
