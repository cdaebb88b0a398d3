/*
 * Decodes the binary answers of the SQL command service. A WebReader reads the error text in its
 * constructor and, when that text is empty, the column count. Each call to Read then pulls a row
 * flag and one tagged value per column into a reused buffer, which the typed getters convert.
 * ReadNonQuery handles the other answer shape, an error text followed by an affected-row count,
 * and returns both in a NonQueryResult.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace SyvoRio.Helpers
{
    public class NonQueryResult
    {
        /// <summary>
        /// Empty when the server reported no error; count is filled only in that case.
        /// </summary>
        public string exception;
        public int count;
    }

    /// <summary>
    /// Reads the answer of the SQL command service: an error text ("" when none), then for a
    /// reader the field count and the rows, each value behind a type tag.
    /// </summary>
    public class WebReader : IDisposable
    {
        readonly WebResponse fResponse;
        readonly BinaryReader fReader;
        /// <summary>
        /// Holds the current row. It stays null when the answer carried an error, so Read then
        /// returns false at once.
        /// </summary>
        object[] fValues;

        public WebReader(WebResponse response)
        {
            fResponse = response;
            // BinaryReader.ReadString expects a 7-bit encoded length prefix followed by UTF-8
            // bytes, so the server must write strings in that form.
            fReader = new BinaryReader(response.GetResponseStream(), Encoding.UTF8);
            Exception = ReadException(fReader);
            // The error text comes before the column count in the stream, so the two must be read
            // in this order.
            if (Exception == "") fValues = new object[fReader.ReadInt32()];
        }

        public string Exception { get; private set; }

        public bool Read()
        {
            // Each row is preceded by a bool: true means a row follows and false ends the set.
            // Values are overwritten in place, so the previous row's values are gone after the
            // next Read.
            if (fValues == null || !fReader.ReadBoolean())
                return false;
            for (int i = 0; i < fValues.Length; i++)
                fValues[i] = ReadScalar(fReader);
            return true;
        }

        public bool IsDbNull(int i)
        {
            // Tag 0, or any unknown tag, is read as null, and that is what counts as a database
            // null here.
            return fValues[i] == null;
        }

        public string GetString(int i)
        {
            var v = fValues[i];
            // Dates are returned in the same yyyy-MM-dd HH:mm:ss form that ToSql writes. A null
            // value becomes an empty string through Convert.ToString.
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public string GetString(int i, string defaultValue)
        {
            return IsDbNull(i) ? defaultValue : GetString(i);
        }

        public int GetInt32(int i)
        {
            // Integers arrive as long values. One that is too large for an int throws
            // OverflowException, and a null becomes 0, so use the overload with a default to tell
            // null apart.
            return Convert.ToInt32(fValues[i], CultureInfo.InvariantCulture);
        }

        public int GetInt32(int i, int defaultValue)
        {
            return IsDbNull(i) ? defaultValue : GetInt32(i);
        }

        public long GetInt64(int i)
        {
            return Convert.ToInt64(fValues[i], CultureInfo.InvariantCulture);
        }

        public sbyte GetSByte(int i)
        {
            return Convert.ToSByte(fValues[i], CultureInfo.InvariantCulture);
        }

        public bool GetBoolean(int i)
        {
            var v = fValues[i];
            // A string counts as true only when it is 1 or true in any letter case. For numbers,
            // any non-zero value is true.
            if (v is string) return (string)v == "1" || ((string)v).Equals("true", StringComparison.OrdinalIgnoreCase);
            return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
        }

        public bool GetBool(int i)
        {
            return GetBoolean(i);
        }

        public DateTime GetDateTime(int i)
        {
            var v = fValues[i];
            // A time value (tag 8) becomes that duration after DateTime.MinValue, so 08:30 gives
            // 0001-01-01 08:30.
            if (v is TimeSpan) return DateTime.MinValue.Add((TimeSpan)v);
            return Convert.ToDateTime(v, CultureInfo.InvariantCulture);
        }

        public DateTime GetDateTime(int i, DateTime defaultValue)
        {
            return IsDbNull(i) ? defaultValue : GetDateTime(i);
        }

        public DateTime? GetDateTimeOrNull(int i)
        {
            return IsDbNull(i) ? (DateTime?)null : GetDateTime(i);
        }

        public decimal GetDecimal(int i)
        {
            return Convert.ToDecimal(fValues[i], CultureInfo.InvariantCulture);
        }

        public decimal GetDecimal(int i, decimal defaultValue)
        {
            return IsDbNull(i) ? defaultValue : GetDecimal(i);
        }

        public double GetDouble(int i)
        {
            return Convert.ToDouble(fValues[i], CultureInfo.InvariantCulture);
        }

        public float GetFloat(int i)
        {
            return Convert.ToSingle(fValues[i], CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            fReader.Dispose();
            fResponse.Dispose();
        }

        public static string ReadException(BinaryReader reader)
        {
            return reader.ReadString();
        }

        /// <summary>
        /// One value: a tag (0 null, 1 long, 2 double, 3 decimal, 4 string, 5 date, 6 bool,
        /// 7 bytes, 8 time) and its payload.
        /// </summary>
        public static object ReadScalar(BinaryReader reader)
        {
            switch (reader.ReadByte())
            {
                case 1: return reader.ReadInt64();
                case 2: return reader.ReadDouble();
                case 3: return reader.ReadDecimal();
                case 4: return reader.ReadString();
                // The long holds DateTime ticks, and the resulting date has Kind Unspecified.
                case 5: return new DateTime(reader.ReadInt64());
                case 6: return reader.ReadBoolean();
                // The bytes are preceded by an Int32 count of how many follow.
                case 7: return reader.ReadBytes(reader.ReadInt32());
                case 8: return new TimeSpan(reader.ReadInt64());
                default: return null;
            }
        }

        public static NonQueryResult ReadNonQuery(WebResponse response)
        {
            using (var reader = new BinaryReader(response.GetResponseStream(), Encoding.UTF8))
            {
                var result = new NonQueryResult { exception = ReadException(reader) };
                // The count is present only when no error text came first.
                if (result.exception == "") result.count = reader.ReadInt32();
                return result;
            }
        }
    }
}
