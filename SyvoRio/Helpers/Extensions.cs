/*
 * Extension helpers shared across the client. They turn values into MySQL literals for command
 * texts, run simple checks on strings, numbers and nullable dates, format phone numbers, map
 * numbers to day names and round decimals. ToSql routes text through ToMySqlEscapeString. It turns
 * Guid, char and TimeSpan values into strings first so that they come out quoted and escaped as
 * well.
 */
using System;
using System.Globalization;
using System.Linq;

namespace SyvoRio.Helpers
{
    /// <summary>
    /// Within this namespace, MidpointRounding means this enum, which is why Round writes
    /// System.MidpointRounding in full.
    /// </summary>
    public enum MidpointRounding
    {
        ToEven, AwayFromZero
    }

    public static class Extensions
    {
        static readonly string[] Jours = { "Dimanche", "Lundi", "Mardi", "Mercredi", "Jeudi", "Vendredi", "Samedi" };

        /// <summary>
        /// A value written as a MySQL literal: NULL, a number, 1/0 for a bool, or a quoted text
        /// (dates as 'yyyy-MM-dd HH:mm:ss') whose quotes and backslashes are escaped.
        /// </summary>
        public static string ToSql<T>(this T value)
        {
            object v = value;
            if (v == null) return "NULL";
            if (v is string) return "'" + ((string)v).ToMySqlEscapeString() + "'";
            if (v is bool) return (bool)v ? "1" : "0";
            if (v is DateTime) return "'" + ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            // The value goes through ToString and back into ToSql as a string, so a Guid becomes a
            // quoted literal.
            if (v is Guid || v is char || v is TimeSpan) return ToSql(v.ToString());
            // An enum value becomes its number, so a member whose value is 3 gives 3.
            if (v is Enum) return Convert.ToInt32(v).ToString(CultureInfo.InvariantCulture);
            // Numbers use invariant formatting, so 1.5m gives 1.5 whatever decimal separator the
            // user's culture uses.
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public static string ToMySqlEscapeString(this string value)
        {
            if (value == null) return null;
            // Backslashes are doubled first; escaping quotes first would have those new
            // backslashes doubled again. For example, it's becomes it\'s.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\0", "\\0");
        }

        public static bool IsDefined(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        public static bool IsDefined(this int value)
        {
            // Zero and negative numbers count as not defined.
            return value > 0;
        }

        public static bool IsNotNull(this object value, object unused = null)
        {
            return value != null;
        }

        public static bool IsNull(this DateTime? value)
        {
            return !value.HasValue;
        }

        public static bool IsNumber(this string value)
        {
            // char.IsDigit also accepts digits from other Unicode scripts. An empty or null string
            // is not a number.
            return !string.IsNullOrEmpty(value) && value.All(char.IsDigit);
        }

        public static int ToInt(string value, int defaultValue)
        {
            int result;
            // NumberStyles.Integer allows a leading sign and surrounding whitespace. Text that
            // cannot be parsed, or that overflows an int, returns defaultValue.
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Ten digits as (514) 555-1234, seven as 555-1234; anything else as it is.
        /// </summary>
        public static string FormatTel(this string value)
        {
            // Digits are gathered from anywhere in the text, so 514.555.1234 yields ten digits and
            // becomes (514) 555-1234.
            var d = new string((value ?? "").Where(char.IsDigit).ToArray());
            if (d.Length == 10) return "(" + d.Substring(0, 3) + ") " + d.Substring(3, 3) + "-" + d.Substring(6);
            if (d.Length == 7) return d.Substring(0, 3) + "-" + d.Substring(3);
            return value;
        }

        public static string GetDay(this int day)
        {
            // The double modulo keeps negative numbers in range. For -1: -1 % 7 is -1, adding 7
            // gives 6, 6 % 7 is 6, so the result is Samedi.
            return Jours[((day % 7) + 7) % 7];
        }

        public static decimal Round(this decimal value, int decimals, MidpointRounding mode)
        {
            return Math.Round(value, decimals, mode == MidpointRounding.AwayFromZero ? System.MidpointRounding.AwayFromZero : System.MidpointRounding.ToEven);
        }
    }
}
