/*
 * Turns a reference date and a range name into first and last dates of that day, week, month,
 * quarter or year, returned as strings from XTools.DateTimeToStandard under the keys begin_date
 * and end_date. Any time of day is dropped by the formatting.
 */
using System;
using System.Collections;

namespace SysCore
{
    public class TimeHelper
    {

        //根据range的值返回开始和结束时间
        public static Hashtable GetRang(DateTime today, String range)
        {
            DateTime dtime_1 = new DateTime();
            DateTime dtime_2 = new DateTime();
            Hashtable arr = new Hashtable();
            // An unmatched range leaves both dates at default DateTime, which formats as year 1; a
            // null range throws here.
            if (range.Equals("day"))
            {
                dtime_1 = today;
                dtime_2 = today;
            }
            if (range.Equals("week"))
            {
                // The DayOfWeek number has Sunday as 0, so (n+6)%7 counts the days since Monday:
                // Wednesday 3 gives 2.
                dtime_1 = today.AddDays(-((Convert.ToInt32(today.DayOfWeek.ToString("d")) + 6) % 7)); //start_day: the Monday, also for a Sunday
                dtime_2 = dtime_1.AddDays(6);//end_day
 
            }
            if (range.Equals("month"))
            {
                dtime_1 = today.AddDays(1 - today.Day);   //start_day
                dtime_2 = dtime_1.AddMonths(1).AddDays(-1); //end_day
            }
            if (range.Equals("season"))
            {
                // Example: month 8 gives (8-1)%3=1, so the start is day 1 of month 7 and the end
                // is the last day of month 9.
                dtime_1 = today.AddDays(1 - today.Day).AddMonths(0 - ((today.Month - 1) % 3));
                dtime_2 = dtime_1.AddMonths(3).AddDays(-1);
            }
            if (range.Equals("year"))
            {
                dtime_1 = new DateTime(today.Year, 1, 1);
                dtime_2 = new DateTime(today.Year, 12, 31);
            }
            arr.Add("begin_date", XTools.DateTimeToStandard(dtime_1));
            arr.Add("end_date", XTools.DateTimeToStandard(dtime_2));
            return arr;
        }    

    }//class
}//namespace
