/*
 * Turns a count of minutes (the drive's event-log time stamp, log_time) into readable text,
 * e.g. 1505 gives "1d 01:05". A value that is not a number gives null.
 */
using System;

namespace Valrolor.DriveManager.Converter
{
    public class MinutesConverter
    {
        public object Convert(object value)
        {
            if (value == null)
                return null;
            long minutes;
            try
            {
                minutes = System.Convert.ToInt64(value);
            }
            catch (Exception)
            {
                return null;
            }
            TimeSpan time = TimeSpan.FromMinutes(minutes);
            return String.Format("{0}d {1:00}:{2:00}", (long)time.TotalDays, time.Hours, time.Minutes);
        }
    }
}
