using System;
using System.Globalization;

namespace SyvoRio.Helpers
{
    /// <summary>
    /// Dates kept as text in the compact form yyyyMMdd; an empty text is no date.
    /// </summary>
    public class DateConverter
    {
        public static string ConvertDateToString(DateTime date)
        {
            return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        public static DateTime ConvertStringToDate(string date)
        {
            return ConvertStringToDateNull(date) ?? DateTime.MinValue;
        }

        public static DateTime? ConvertStringToDateNull(string date)
        {
            DateTime d;
            if (string.IsNullOrEmpty(date) || !DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return null;
            return d;
        }
    }
}
