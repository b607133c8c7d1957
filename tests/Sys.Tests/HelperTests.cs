/*
 * Checks static helpers: TimeHelper.GetRang, which turns a day and a range name into begin and end
 * date strings, and XTools. XTools hashes passwords, tests number strings, makes random names and
 * converts between CLR values, nullable values and DBNull. Only the last check runs inside
 * web.Run; the other helpers are called directly.
 */
using System;
using System.Collections;
using SysCore;
using Xunit;

namespace Sys.Tests
{
    [Collection("web")]
    public class HelperTests
    {
        readonly Web web;

        public HelperTests(Web web)
        {
            this.web = web;
        }

        /// <summary>
        /// Each row gives a day, a range name and the expected begin and end. The week rows show
        /// that weeks run Monday to Sunday, so a Sunday closes its own week. A leap-year February
        /// ends on the 29th, and season means calendar quarter.
        /// </summary>
        [Theory]
        [InlineData("2026-12-09", "day", "2026-12-09", "2026-12-09")]
        [InlineData("2026-12-07", "week", "2026-12-07", "2026-12-13")]
        [InlineData("2026-12-13", "week", "2026-12-07", "2026-12-13")]
        [InlineData("2028-02-10", "month", "2028-02-01", "2028-02-29")]
        [InlineData("2026-12-31", "season", "2026-10-01", "2026-12-31")]
        [InlineData("2026-05-05", "year", "2026-01-01", "2026-12-31")]
        public void GetRang_gives_the_range_that_holds_the_day(string today, string range, string begin, string end)
        {
            // The range comes back as yyyy-MM-dd strings under the begin_date and end_date keys.
            Hashtable rang = TimeHelper.GetRang(DateTime.Parse(today), range);
            Assert.Equal(begin, rang["begin_date"]);
            Assert.Equal(end, rang["end_date"]);
        }

        [Fact]
        public void XTools_hashes_passwords_checks_numbers_and_converts_between_values_and_database_nulls()
        {
            // Encrypt gives a fixed uppercase hex digest. Member passwords are stored as this
            // value, so a change in its output would stop stored passwords from matching.
            Assert.Equal("D033E22AE348AEB5660FC2140AEC35850C4DA997", XTools.Encrypt("admin"));
            // IsInt accepts a sign but not a decimal point, and IsPositiveInt rejects zero and
            // text.
            Assert.True(XTools.IsInt("-12"));
            Assert.False(XTools.IsInt("1.5"));
            Assert.True(XTools.IsPositiveInt("3"));
            Assert.False(XTools.IsPositiveInt("0"));
            Assert.False(XTools.IsPositiveInt("x"));
            // Only the date part is kept.
            Assert.Equal("2026-03-04", XTools.DateTimeToStandard(new DateTime(2026, 3, 4, 23, 59, 0)));
            // GetRandom gives ten digits, an underscore, then as many digits as asked for.
            Assert.Matches(@"^\d{10}_\d{6}$", XTools.GetRandom(6));
            Assert.Matches(@"^\d{10}_\d{4}$", XTools.GetRandom(4));

            // DateTime.MinValue stands for a missing date in both directions: DBNull reads as
            // MinValue, and MinValue writes as DBNull.
            Assert.Equal(DateTime.MinValue, XTools.DBNullToTime(DBNull.Value));
            Assert.Equal(new DateTime(2026, 1, 2), XTools.DBNullToTime("2026-01-02"));
            Assert.Null(XTools.DBNullToInt(DBNull.Value));
            // Numbers of other types, a long here and a double below, are converted rather than
            // rejected.
            Assert.Equal(5, XTools.DBNullToInt(5L));
            Assert.Null(XTools.DBNullToDecimal(DBNull.Value));
            Assert.Equal(1.5m, XTools.DBNullToDecimal(1.5));
            Assert.Equal(DBNull.Value, XTools.IntToDBNull(null));
            Assert.Equal(3, XTools.IntToDBNull(3));
            Assert.Equal(DBNull.Value, XTools.StringToDBNull(""));
            Assert.Equal("a", XTools.StringToDBNull("a"));
            Assert.Equal(DBNull.Value, XTools.DateTimeToDBNull(DateTime.MinValue));
            Assert.Equal(DBNull.Value, XTools.DecimalToDBNull(null));
            // An empty string counts as null in the ObjectNull conversions.
            Assert.Null(XTools.ObjectNullToInt(""));
            Assert.Equal(7, XTools.ObjectNullToInt("7"));
            Assert.Null(XTools.ObjectNullToDecimal(null));
            Assert.Equal(new DateTime(2026, 5, 6), XTools.ObjectNullToDateTime("2026-05-06"));
            Assert.Null(XTools.ObjectNullToString(""));
            // The NullToZero helpers turn null into zero.
            Assert.Equal(0m, XTools.DecimalNullToZero(null));
            Assert.Equal(0, XTools.IntNullToZero(null));
            Assert.Equal(4, XTools.IntNullToZero(4));

            Assert.Equal("<script type='text/javascript'>\nalert(1);\n</script>", web.Run(() => XTools.ExcuteJavaScript("alert(1);")));
        }
    }
}
