/*
 * Collects static helpers for hashing, converting between DBNull, null and CLR values, checking
 * numeric strings, building a timestamped random code, writing script to the page and formatting
 * dates. The DBNullTo* methods read values from query results, and the *ToDBNull methods turn
 * empty values into DBNull.Value for SQL parameters. As a result DateTime.MinValue and
 * DBNull.Value map onto each other in both directions.
 */
using System;
using System.Web.Security;
using System.Web;

namespace SysCore
{
    /// <summary>
    /// 工具类
    /// </summary>
    public class XTools
    {
        
        /// <summary>
        /// 密码SHA1加密
        /// </summary>
        /// <param name="str">字符串</param>
        public static string Encrypt(string str)
        {
            // Returns the SHA1 hash as an uppercase hex string; equal input always gives an equal
            // string, so a stored value is checked by hashing the candidate again.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "SHA1");
        }

        /// <summary>
        /// 判断DBNULL
        /// </summary>
        /// <param name="obj">查询类中对象</param>
        public static DateTime DBNullToTime(object obj)
        {
            if (obj == DBNull.Value)
            {
                // DBNull becomes DateTime.MinValue, the value that DateTimeToDBNull turns back
                // into DBNull; a plain null also ends up as MinValue through Convert.ToDateTime.
                return Convert.ToDateTime(DateTime.MinValue);
            }
            else
            {
                return Convert.ToDateTime(obj);
            }
        }
        /// <summary>
        /// 判断DBNULL
        /// </summary>
        /// <param name="obj">查询类中对象</param>
        public static int? DBNullToInt(object obj)
        {
            // Only DBNull gives null; a plain null reaches Convert.ToInt32 and yields 0.
            if (obj == DBNull.Value)
            {
                return null;
            }
            else
            {
                return Convert.ToInt32(obj);
            }
        }
        /// <summary>
        /// 判断DBNULL
        /// </summary>
        /// <param name="obj">查询类中对象</param>
        public static decimal? DBNullToDecimal(object obj)
        {
            // As with DBNullToInt, only DBNull gives null, and a plain null converts to 0.
            if (obj == DBNull.Value)
            {
                return null;
            }
            else
            {
                return Convert.ToDecimal(obj);
            }
        }

        /// <summary>
        /// 转换成DBNULL值
        /// </summary>
        /// <param name="obj">int</param>
        public static object IntToDBNull(int? obj)
        {
            // A value is returned boxed as an int; only null becomes DBNull.Value.
            if (obj == null)
                return DBNull.Value;
            return obj;
        }
        /// <summary>
        /// 转换成DBNULL值
        /// </summary>
        /// <param name="obj">string</param>
        public static object StringToDBNull(string obj)
        {
            // Empty strings are also stored as NULL, so reading them back gives DBNull rather than
            // an empty string.
            if (obj == null || obj.Equals(""))
                return DBNull.Value;
            return obj;
        }
        /// <summary>
        /// 转换成DBNULL值
        /// </summary>
        /// <param name="obj">DateTime</param>
        public static object DateTimeToDBNull(DateTime? obj)
        {
            // MinValue counts as empty, which matches the value that DBNullToTime returns for
            // DBNull.
            if (obj == null || obj.Equals(DateTime.MinValue))
                return DBNull.Value;
            return obj;
        }
        /// <summary>
        /// 转换成DBNULL值
        /// </summary>
        /// <param name="obj">decimal</param>
        public static object DecimalToDBNull(decimal? obj)
        {
            if (obj == null)
                return DBNull.Value;
            return obj;
        }


        /// <summary>
        /// 可空对象执行整型转换
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>int</returns>
        public static int? ObjectNullToInt(object obj)
        {
            // Null and the empty string both give null; any other text that is not a number makes
            // Convert.ToInt32 throw FormatException.
            if (obj == null || obj.Equals(""))
                return null;
            return Convert.ToInt32(obj);
        }
        /// <summary>
        /// 可空对象执行decimal转换
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>decimal</returns>
        public static decimal? ObjectNullToDecimal(object obj)
        {
            // Same rule as ObjectNullToInt: null or empty string gives null, and non-numeric text
            // throws.
            if (obj == null || obj.Equals(""))
                return null;
            return Convert.ToDecimal(obj);
        }
        /// <summary>
        /// 可空对象执行日期转换
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>DateTime</returns>
        public static DateTime? ObjectNullToDateTime(object obj)
        {
            // Text that is not a date makes Convert.ToDateTime throw.
            if (obj == null || obj.Equals(""))
                return null;
            return Convert.ToDateTime(obj);
        }
        /// <summary>
        /// 可空对象执行String转换
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>String</returns>
        public static String ObjectNullToString(object obj)
        {
            // An empty string comes back as null rather than staying empty.
            if (obj == null || obj.Equals(""))
                return null;
            return Convert.ToString(obj);
        }

        /// <summary>
        /// 可空对象转换,空值返回0
        /// </summary>
        /// <param name="obj">decimal</param>
        /// <returns>decimal</returns>
        public static decimal DecimalNullToZero(decimal? obj)
        {
            // Null maps to 0; any other value passes through unchanged.
            if (obj == null)
                return new decimal(0);
            return Convert.ToDecimal(obj);
        }

        /// <summary>
        /// 可空对象转换,空值返回0
        /// </summary>
        /// <param name="obj">int</param>
        /// <returns>int</returns>
        public static int IntNullToZero(int? obj)
        {
            if (obj == null)
                return 0;
            return Convert.ToInt32(obj);
        }



        /// <summary>
        /// 判断是否为数字
        /// </summary>
        public static bool IsInt(string obj)
        {
            try
            {
                // int.Parse throws on null, on non-numeric text and on values outside the int
                // range such as "2147483648", and each of these cases returns false.
                int int_value = int.Parse(obj);
                return true;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// 是否大于零
        /// </summary>
        public static bool IsPositiveInt(string obj)
        {
            try
            {
                int int_value = int.Parse(obj);
                // Zero and negative numbers return false: "0" gives false and "7" gives true.
                if (int_value > 0)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// 创建销售单编码
        /// </summary>
        public static string GetRandom(int ran_size)
        {
            DateTime nowTime = System.DateTime.Now;
            string month = nowTime.Month.ToString();
            string day = nowTime.Day.ToString();
            string hour = nowTime.Hour.ToString() ;
            // Month, day and hour are padded to two digits so the timestamp has a fixed width.
            if(month.Length==1)month="0"+month;
            if(day.Length==1) day="0"+day;
            if(hour.Length==1) hour="0"+hour;
            // For four-digit years timestr has ten characters: year, month, day and hour.
            string timestr=nowTime.Year+month+day+hour;//年月日时

            // Seeding from a new GUID's hash keeps Random instances created within the same clock
            // tick from producing the same sequence.
            Random random = new Random(Guid.NewGuid().GetHashCode());
            // The upper bound of Next is exclusive, so the number has exactly ran_size digits:
            // ran_size 4 gives 1000 to 9999, and ran_size 1 gives 1 to 9.
            int randomValue = random.Next((int)Math.Pow(10, ran_size - 1), (int)Math.Pow(10, ran_size));
            return timestr+"_"+randomValue.ToString();
        }

        /// <summary>
        /// 输出JAVASCRIPT脚本
        /// </summary>
        public static void ExcuteJavaScript(string script)
        {
            // The script is inserted unchanged between the tags and written straight into the
            // current response at the point of the call.
            string str_javascript = "<script type='text/javascript'>\n" + script + "\n</script>";
            HttpContext.Current.Response.Write(str_javascript);
        }

        /// <summary>
        /// 时间格式转换为类似2013-08-14
        /// </summary>
        /// <param name="dt">时间</param>
        public static string DateTimeToStandard(DateTime dt)
        {
            string year = dt.Year.ToString();
            string month = dt.Month.ToString();
            string day = dt.Day.ToString();
            // Month and day are zero-padded, so month 8 and day 4 become 08 and 04; the year is
            // not padded.
            if (month.Length == 1) month = "0" + month;
            if (day.Length == 1) day = "0" + day;
            return year + "-" + month + "-" + day;
        }

    }//class
}//name space
