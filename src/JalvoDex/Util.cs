/*
 * Converts a UTC timestamp string in the form year-month-dayThour:minute:secondZ into a DateTime
 * with UTC kind.
 */
using System;
using LitJson;
using JalvoDex.JsonSchema.Response;

namespace JalvoDex
{
    public static class Util
    {
        public static DateTime ToDateTime(string dt)
        {
            if (dt == null)throw new Exception("dt is null");
            if (dt.Length <= 0)throw new Exception("dt.Length <= 0");
            // Only a trailing Z is accepted, so offsets such as +09:00 throw here.
            if (dt[dt.Length-1] != 'Z')throw new Exception();
            var parts = dt.Split('T');
            if (parts.Length != 2)throw new Exception();
            var date = parts[0].Split('-');
            if (date.Length != 3)throw new Exception();
            // The Z is removed before splitting, so exactly three colon parts must remain.
            var time = parts[1].Replace("Z", string.Empty).Split(':');
            if (time.Length != 3)throw new Exception();
            // time は UTC としてパースさせる。
            return new DateTime(int.Parse(date[0]), int.Parse(date[1]), int.Parse(date[2]),
                                int.Parse(time[0]), int.Parse(time[1]), int.Parse(time[2]), DateTimeKind.Utc);
    }
}
}
