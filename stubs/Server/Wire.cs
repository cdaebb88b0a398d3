// Stand-in for the product's web server: the wire format that the client's WebCommand, WebReader and MySQLDataAccess
// speak: the request body, the tagged BinaryWriter values of the SQL command service, the XML answer of the data service.
using System.Globalization;
using System.Text;
using System.Xml;
using MySqlConnector;

namespace SyvoRioServer
{
    public static class Wire
    {
        public static readonly UTF8Encoding Utf8 = new UTF8Encoding(false);

        /// <summary>Body = 1 command byte, an optional UTF-8 BOM, then Base64 of Encrypt(text). Returns the decrypted text.</summary>
        public static string ReadBody(byte[] body, out int command)
        {
            if (body.Length < 1) throw new FormatException("empty request body");
            command = body[0];
            int start = 1;
            if (body.Length >= 4 && body[1] == 0xEF && body[2] == 0xBB && body[3] == 0xBF) start = 4;
            return Crypto.Decrypt(Encoding.ASCII.GetString(body, start, body.Length - start));
        }

        /// <summary>Value encoding: tag byte then payload.</summary>
        public static void WriteValue(BinaryWriter w, object v)
        {
            switch (v)
            {
                case null:
                case DBNull:
                    w.Write((byte)0); break;
                case bool b:
                    w.Write((byte)6); w.Write(b); break;
                case long or int or short or sbyte or byte or uint or ushort:
                    w.Write((byte)1); w.Write(Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
                case ulong ul:
                    w.Write((byte)1); w.Write(unchecked((long)ul)); break;
                case double or float:
                    w.Write((byte)2); w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture)); break;
                case decimal m:
                    w.Write((byte)3); w.Write(m); break;
                case string s:
                    w.Write((byte)4); w.Write(s); break;
                case DateTime d:
                    w.Write((byte)5); w.Write(d.Ticks); break;
                case MySqlDateTime md:
                    if (md.IsValidDateTime) { w.Write((byte)5); w.Write(md.GetDateTime().Ticks); }
                    else w.Write((byte)0);
                    break;
                case TimeSpan t:
                    w.Write((byte)8); w.Write(t.Ticks); break;
                case byte[] bytes:
                    w.Write((byte)7); w.Write(bytes.Length); w.Write(bytes); break;
                default: // Guid, char, anything else: its text
                    w.Write((byte)4); w.Write(Convert.ToString(v, CultureInfo.InvariantCulture) ?? ""); break;
            }
        }

        /// <summary>A column value as XML element text (null -> "").</summary>
        public static string XmlText(object v)
        {
            switch (v)
            {
                case null:
                case DBNull:
                    return "";
                case bool b:
                    return b ? "1" : "0";
                case DateTime d:
                    return d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                case MySqlDateTime md:
                    return md.IsValidDateTime ? md.GetDateTime().ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) : "";
                case TimeSpan t:
                    var a = t.Duration();
                    return (t < TimeSpan.Zero ? "-" : "") + ((long)a.TotalHours).ToString("00", CultureInfo.InvariantCulture)
                        + ":" + a.Minutes.ToString("00", CultureInfo.InvariantCulture) + ":" + a.Seconds.ToString("00", CultureInfo.InvariantCulture);
                case byte[] bytes:
                    return Convert.ToBase64String(bytes);
                default:
                    return Convert.ToString(v, CultureInfo.InvariantCulture) ?? "";
            }
        }

        /// <summary>Escapes text for an XML element (drops characters XML cannot hold).</summary>
        public static string XmlEscape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '&') sb.Append("&amp;");
                else if (c == '<') sb.Append("&lt;");
                else if (c == '>') sb.Append("&gt;");
                else if (c == '\r') sb.Append("&#xD;");
                else if (char.IsHighSurrogate(c) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1])) { sb.Append(c).Append(s[++i]); }
                else if (XmlConvert.IsXmlChar(c)) sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>A column label as element name (unchanged when it is a valid XML name).</summary>
        public static string XmlName(string label)
        {
            return XmlConvert.EncodeLocalName(string.IsNullOrEmpty(label) ? "_" : label);
        }

        public static string XmlError(string message)
        {
            return "<root><error>" + XmlEscape(message ?? "") + "</error></root>";
        }
    }
}
