using System;
using System.Globalization;

namespace JalraNix.Utilities
{
    public static class DateTimeUtils
    {
        public enum TimeIntervals
        {
            MILLISECONDS,
            SECONDS,
            MINUTES,
            HOURS,
            DAYS
        };

        /**
         * Get the difference between 2 dates
         * @param DateTime baseDate: the base date
         * @param DateTime laterDate: the later date
         * @param TimeIntervals timeInterval: the time interval MILLISECONDS|SECONDS|MINUTES|HOURS|DAYS
         * @return long: the time difference
         */
        public static long GetTimeDiff(DateTime baseDate, DateTime laterDate, TimeIntervals timeInterval)
        {
            long diffValue = 0;

            // The difference is cast to long before each division, and integer division truncates
            // toward zero. So 90,061,000 ms gives 1 day or 25 hours, and -1500 ms gives -1 second.
            double diffMs = laterDate.Subtract(baseDate).TotalMilliseconds;

            switch (timeInterval)
            {
                case TimeIntervals.MILLISECONDS:
                    diffValue = (long)diffMs;
                    break;
                case TimeIntervals.SECONDS:
                    diffValue = (long)diffMs / 1000;
                    break;
                case TimeIntervals.MINUTES:
                    diffValue = (long)diffMs / 1000 / 60;
                    break;
                case TimeIntervals.HOURS:
                    diffValue = (long)diffMs / 1000 / 60 / 60;
                    break;
                case TimeIntervals.DAYS:
                    diffValue = (long)diffMs / 1000 / 60 / 60 / 24;
                    break;
            }

            return diffValue;
        }

        /**
         * Add/subtract date by specified value
         * @param DateTime baseDate: the base date
         * @param Int interval: interval that added to the base date
         * @param TimeIntervals timeInterval: the time interval MILLISECONDS|SECONDS|MINUTES|HOURS|DAYS
         * @return DateTime: the time difference
         */
        public static DateTime GetTimeAdd(DateTime baseDate, int interval, TimeIntervals timeInterval)
        {
            switch (timeInterval)
            {
                case TimeIntervals.MILLISECONDS:
                    return baseDate.AddMilliseconds(interval);
                case TimeIntervals.SECONDS:
                    return baseDate.AddSeconds(interval);
                case TimeIntervals.MINUTES:
                    return baseDate.AddMinutes(interval);
                case TimeIntervals.HOURS:
                    return baseDate.AddHours(interval);
                case TimeIntervals.DAYS:
                    return baseDate.AddDays(interval);
            }

            // An enum value outside the cases returns baseDate unchanged.
            return baseDate;
        }

        /**
         * Get current day of week
         * @param bool useMondayAsFirstDay: will turn on the option to declare the start day of a week
         * @return Int: the day of week
         */
        public static int GetDayOfWeek(bool useMondayAsFirstDay = true)
        {
            // With Monday first, Monday to Sunday map to 1 to 7; otherwise Sunday is 0 and
            // Saturday is 6.
            return (DateTime.Now.DayOfWeek == DayOfWeek.Sunday && useMondayAsFirstDay) ? 7 : (int)DateTime.Now.DayOfWeek;
        }

        /**
         * Get current year
         * @return Int: the current year
         */
        public static int GetCurrentYear()
        {
            return DateTime.Now.Year;
        }

        /**
         * Get number of days in a specified month and year
         * @param int month: the month
         * @param int year: the year
         * @return Int: the number of days in the month
         */
        public static int GetCalendarDays(int month, int year)
        {
            // Counts down from 31 and stops at the first date that parses: February 2024 gives 29
            // and February 2023 gives 28. A month that never parses, such as 13, ends the loop
            // with 0.
            int days = 31;
            bool isValid = false;

            while (!isValid && days >= 1)
            {
                String strDate = year.ToString() + "-" + StringUtils.NormalizeDigits(month, 2) + "-" + StringUtils.NormalizeDigits(days, 2);
                isValid = IsValidDateTime(strDate, "yyyy-MM-dd");

                if (!isValid)
                    days--;
            }

            return days;
        }

        /**
         * Convert a string to DateTime
         * @param string strDate: the string date to be converted
         * @return DateTime: the result datetime
         */
        public static DateTime StrToDate(string strDate)
        {
            // Parses with the current culture and throws FormatException on text it cannot read.
            return DateTime.Parse(strDate);
        }

        /**
         * Convert a DateTime object to string
         * @param DateTime date: the date to be converted
         * @param string dateFormat: date format
         * @return String: the result string date
         */
        public static string DateToStr(this DateTime date, string dateFormat = "yyyy-MM-dd HH:mm:ss")
        {
            // dateFormat is spliced into a composite format string, so braces in it break the
            // call. It formats with the current culture.
            return string.Format("{0:" + dateFormat + "}", date);
        }

        /**
         * Check if the given DateTime string matches the given format
         * @param string dateTime: the DateTime string
         * @param string format: the format
         * @return Boolean: the result. True if the date is valid, False otherwise
         */
        public static Boolean IsValidDateTime(string dateTime, string format = "yyyy-MMM-dd")
        {
            DateTime parsedDate;
            String[] formats = { format };

            // The text must match the format exactly, with en-US month names. The default
            // "yyyy-MMM-dd" expects an abbreviated name such as "Jan".
            return DateTime.TryParseExact(dateTime, formats, new CultureInfo("en-US"), DateTimeStyles.None, out parsedDate);
        }

        /**
         * Format remaining time from string to human-readable format (something like 6D 22H, 23H 8M 16S,...)
         * @param remainingSecs: the total seconds need to be formatted
         * @param daySign: the string that displayed after day number, default "D"
         * @param hourSign: the string that displayed after hour number, default "H"
         * @param minuteSign: the string that displayed after minute number, default "M"
         * @param secondSign: the string that displayed after second number, default "S"
         * @return: the formatted string
         */
        public static string FormatRemainingTime(long remainingSecs, string daySign = "D", string hourSign = "H", string minuteSign = "M", string secondSign = "S")
        {
            string strResult = string.Empty;
            // The sign is dropped, so -90 and 90 both give "1M 30S".
            long remaining = Math.Abs(remainingSecs);

            TimeSpan t = TimeSpan.FromSeconds(remaining);

            // Only the largest units are shown. 90061 seconds gives "1D 1H", with minutes and
            // seconds dropped, while 3661 gives "1H 1M 1S". D1 pads nothing.
            if (remaining >= 86400)
            {
                strResult = string.Format("{0:D1}" + daySign + " {1:D1}" + hourSign, t.Days, t.Hours);
            }
            else if (remaining >= 3600)
            {
                strResult = string.Format("{0:D1}" + hourSign + " {1:D1}" + minuteSign + " {2:D1}" + secondSign, t.Hours, t.Minutes, t.Seconds);
            }
            else if (remaining >= 60)
            {
                strResult = string.Format("{0:D1}" + minuteSign + " {1:D1}" + secondSign, t.Minutes, t.Seconds);
            }
            else
            {
                strResult = string.Format("{0:D1}" + secondSign, t.Seconds);
            }

            return strResult;
        }
    }
}
