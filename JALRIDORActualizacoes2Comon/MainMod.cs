/*
 * Static helpers shared by the update server programs. They cover lenient conversion of database
 * values to int and DateTime, string padding, Enter-key navigation in forms, SQL Server connection
 * strings, reading of licence identifiers, Blowfish encryption of stored passwords, file icon and
 * assembly checks, and factories for the three web service clients. The methods keep no state.
 * Each client factory reads its URL from the application settings every time it is called.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace JALRIDORActualizacoes2Comon
{
    /// <summary>
    /// Funções comuns: conversões de valores, texto, ligações aos SQL Server e aos serviços web,
    /// encriptação das passwords guardadas e leitura de ficheiros.
    /// </summary>
    public static class MainMod
    {
        /// <summary>A chave com que se encriptam as passwords guardadas.</summary>
        public const string benc = "Actualizacoes2Comon.benc";

        /// <summary>
        /// drdatetime tries these exact formats before the culture-dependent parses. The last one
        /// is the format DateTimeToString writes, so a written value parses back exactly.
        /// </summary>
        static readonly string[] FormatosData = { "yyyy-MM-ddTHH:mm", "yyyy-MM-ddTHH:mm:ss.ff", "yyyy-MM-dd HH:mm:ss" };

        /// <summary>
        /// Converts any value to int without throwing. Null and DBNull give 0 and numeric types go
        /// through Convert. Text is parsed first as an integer and then as a decimal truncated
        /// toward zero. Anything else, or a number outside the int range, gives 0.
        /// </summary>
        public static int drint(this object value)
        {
            if (value == null || value is DBNull)
            {
                return 0;
            }
            // Strings, dates and chars also implement IConvertible, but they take the text path.
            // Convert.ToInt32 would throw on a DateTime and would return the character code of a
            // char.
            if (value is IConvertible && !(value is string) && !(value is DateTime) && !(value is char))
            {
                try
                {
                    // Convert rounds fractions to the nearest even integer, so a double 2.5 gives
                    // 2. Values beyond the int range throw and land in the catch.
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            string s = value.ToString().Trim();
            int i;
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
            {
                return i;
            }
            decimal d;
            // Example: "12.7" fails the integer parse, parses as decimal 12.7 and is cast to 12.
            // "1,000" also gives 1000 here, because NumberStyles.Number accepts thousands
            // separators. The range check keeps the cast from overflowing.
            if (decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d) && d >= int.MinValue && d <= int.MaxValue)
            {
                return (int)d;
            }
            return 0;
        }

        /// <summary>
        /// DateTime values pass through unchanged, and null or DBNull gives DateTime.MinValue. Text
        /// is tried against the exact formats, then the current culture, then the invariant
        /// culture. Text none of them accepts also gives DateTime.MinValue.
        /// </summary>
        public static DateTime drdatetime(this object value)
        {
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            if (value == null || value is DBNull)
            {
                return DateTime.MinValue;
            }
            string s = value.ToString().Trim();
            DateTime dt;
            if (DateTime.TryParseExact(s, FormatosData, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)
                || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                return dt;
            }
            return DateTime.MinValue;
        }

        public static bool IntToBool(this int value)
        {
            return value != 0;
        }

        public static int BoolToInt(this bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>Completa o texto à esquerda com c até ter length caracteres.</summary>
        public static string Zerar(this string s, int length, string c)
        {
            // Example: "7".Zerar(3, "0") gives "007". A longer c is prepended whole, so the result
            // can pass length. Text already at or over length is returned unchanged.
            while (s.Length < length)
            {
                s = c + s;
            }
            return s;
        }

        /// <summary>Completa o texto à direita com c até ter length caracteres.</summary>
        public static string ZerarDta(this string s, int length, string c)
        {
            while (s.Length < length)
            {
                s = s + c;
            }
            return s;
        }

        /// <summary>Enter passa ao controlo seguinte e fica tratado; as outras teclas seguem.</summary>
        public static bool ControlEnter(Form form, ref char key)
        {
            // Only the Enter character is handled. Any other key returns false and leaves key
            // untouched.
            if (key != (char)Keys.Enter)
            {
                return false;
            }
            // Moves focus forward in tab order, stopping only at tab-stop controls, entering
            // nested containers and wrapping from the last control to the first.
            form.SelectNextControl(form.ActiveControl, true, true, true, true);
            // Clearing the character, together with the true result that callers assign to
            // Handled, stops the focused control from processing the Enter.
            key = '\0';
            return true;
        }

        /// <summary>
        /// Builds a SQL-authentication connection string. The builder quotes values that contain
        /// separators such as semicolons, so each part stays one keyword value.
        /// </summary>
        public static string ConnStrManual(string server, string database, string login, string password)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
            sb.DataSource = server;
            sb.InitialCatalog = database;
            sb.UserID = login;
            sb.Password = password;
            return sb.ConnectionString;
        }

        public static void Espera(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        public static string DateTimeToString(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null or empty text gives an empty string, and BlowfishDecrypt maps that back to empty,
        /// so an unset password round-trips as empty.
        /// </summary>
        public static string BlowfishEncrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            return Convert.ToBase64String(Blowfish(true, Encoding.UTF8.GetBytes(text), key));
        }

        public static string BlowfishDecrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            // Expects Base64 produced by BlowfishEncrypt with the same key. Text that is not
            // Base64, or bytes whose padding does not check out, throw.
            return Encoding.UTF8.GetString(Blowfish(false, Convert.FromBase64String(text), key));
        }

        /// <summary>
        /// Blowfish works on 8-byte blocks with PKCS#7 padding, so the output is always a multiple
        /// of 8: 5 bytes of text become 8, and exactly 8 become 16. The key is the UTF-8 bytes of
        /// key, and a fresh cipher is built on every call.
        /// </summary>
        static byte[] Blowfish(bool encrypt, byte[] data, string key)
        {
            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new EcbBlockCipher(new BlowfishEngine()), new Pkcs7Padding());
            cipher.Init(encrypt, new KeyParameter(Encoding.UTF8.GetBytes(key)));
            return cipher.DoFinal(data);
        }

        /// <summary>O ícone do ficheiro em size x size; em branco quando o ficheiro não tem.</summary>
        public static Bitmap getIcon(string path, int size)
        {
            try
            {
                // The icon is the file's own or the one associated with its type, scaled to size
                // by size.
                using (Icon icon = Icon.ExtractAssociatedIcon(path))
                {
                    return new Bitmap(icon.ToBitmap(), size, size);
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing file, yields a blank transparent bitmap of the
                // requested size, so callers always receive an image.
                return new Bitmap(size, size);
            }
        }

        public static bool isFileDotNet(string path)
        {
            try
            {
                // Reading an assembly name only succeeds for a managed assembly. Native
                // executables and missing or unreadable files throw, which gives false.
                AssemblyName.GetAssemblyName(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static List<string> GetLicID(string server, string login, string password, string database)
        {
            return GetLicID(server, login, password, database, true, true);
        }

        /// <summary>
        /// Os LicID da tabela Licenca da base de dados (lics) e os LicGUID da tabela Licenca de cada
        /// base de dados Verba% do servidor (verba).
        /// </summary>
        public static List<string> GetLicID(string server, string login, string password, string database, bool lics, bool verba)
        {
            // The list keeps duplicates and this order: the LicID values of the named database
            // come first. Then, for each server database whose name starts with Verba, taken in
            // name order, come that database's LicGUID values.
            List<string> ids = new List<string>();
            if (lics)
            {
                ids.AddRange(ReadColumn(ConnStrManual(server, database, login, password), "Select LicID from Licenca"));
            }
            if (verba)
            {
                // The database names are read through master, and each listed database then gets
                // its own connection. Any failing connection throws out of the method, and the
                // values gathered so far are lost.
                foreach (string db in ReadColumn(ConnStrManual(server, "master", login, password), "Select name from sysdatabases where name like 'Verba%' Order By name"))
                {
                    ids.AddRange(ReadColumn(ConnStrManual(server, db, login, password), "Select LicGUID from Licenca"));
                }
            }
            return ids;
        }

        /// <summary>
        /// Opens a new connection on each call and returns the first column of every row as text. A
        /// DBNull value becomes an empty string.
        /// </summary>
        static List<string> ReadColumn(string connectionString, string sql)
        {
            List<string> values = new List<string>();
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                using (SqlDataReader rd = new SqlCommand(sql, conn).ExecuteReader())
                {
                    while (rd.Read())
                    {
                        values.Add(rd[0].ToString());
                    }
                }
            }
            return values;
        }

        public static wsActualizacoes.ActualizacoesSoapClient BuildWsJalridorActualizacoesClient()
        {
            // Each call builds a new client. A missing appSettings key leaves its Url null.
            return new wsActualizacoes.ActualizacoesSoapClient(ConfigurationManager.AppSettings["wsActualizacoesURL"]);
        }

        public static wsLicencas.wsLicencasSoapClient BuildWsJalridorLicencasClient()
        {
            return new wsLicencas.wsLicencasSoapClient(ConfigurationManager.AppSettings["wsLicencasURL"]);
        }

        public static wsVerbaService.VerbaServiceSoapClient BuildVerbaServiceClient()
        {
            return new wsVerbaService.VerbaServiceSoapClient(ConfigurationManager.AppSettings["wsVerbaServiceURL"]);
        }
    }
}
