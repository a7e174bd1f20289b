using System;
using System.Collections.Generic;

namespace Oblafen.Utilities
{
    /// <summary>
    /// Contains methods for converting DateTime's to ISO8601 compliant strings.
    /// Supports serialization in UTC format or with a timezone offset from UTC.
    /// </summary>
    public sealed class IsoFormat
    {
        private IsoFormat()
        {
            throw new NotSupportedException(OblafenException.NotSupportedMessage(System.Reflection.MethodBase.GetCurrentMethod()));
        }

        static string[] formats = new string[] { 
        //IsoFormatStyle.Readable
        "yyyy'-'MM'-'dd HH':'mm':'ss zzz",
        //IsoFormatStyle.Standard
        "yyyyMMdd'T'HHmmsszzz",
        //IsoFormatStyle.ReadableMS
        "yyyy'-'MM'-'dd HH':'mm':'ss'.'fff zzz",
        //IsoFormatStyle.StandardMS
        "yyyyMMdd'T'HHmmss'.'fffzzz"};

        /// <summary>Format a UTC DateTime as an ISO8601 string using the current local TimeZone</summary>
        public static string Date(DateTime utcDateTime, IsoFormatStyle format)
        {
            return Date(utcDateTime, System.TimeZone.CurrentTimeZone, format);
        }

        /// <summary>Format a UTC DateTime as an ISO8601 string using a TimeZone</summary>
        public static string Date(DateTime utcDateTime, TimeZone timeZone, IsoFormatStyle format)
        {
            string s = timeZone.ToLocalTime(utcDateTime).ToString(formats[(int)format], System.Globalization.DateTimeFormatInfo.InvariantInfo);
            if (format == IsoFormatStyle.Standard || format == IsoFormatStyle.StandardMS)
            {
                int colon = s.Length - 3;
                if (colon > 0 && s[colon] == ':')
                {
                    s = s.Remove(colon, 1);
                }
            }
            return s;
        }

        /// <summary>Format the current time as an ISO8601 string using the current local TimeZone</summary>
        public static string Date(IsoFormatStyle format)
        {
            return Date(System.DateTime.UtcNow, format);
        }

        /// <summary>Format a UTC DateTime as an IsoFormatStyle.Readable string </summary>
        public static string Date(DateTime utcDateTime)
        {
            return Date(utcDateTime, IsoFormatStyle.Readable);
        }

        /// <summary>Format the current time as an ISO8601 string in IsoFormatStyle.Readable format </summary>
        public static string Date()
        {
            return Date(System.DateTime.UtcNow, IsoFormatStyle.Readable);
        }
    }

    /// <summary>Specifies the ISO8601 format to use when converting a Date to a String.</summary>
    public enum IsoFormatStyle
    {
        /// <summary>U.S. Readable Format</summary>
        Readable = 0,
        /// <summary>ISO8601 Format</summary>
        Standard = 1,
        /// <summary>U.S. Readable Format with milliseconds</summary>
        ReadableMS = 2,
        /// <summary>ISO8601 Format with milliseconds</summary>
        StandardMS = 3,
        /// <summary>U.S. Readable Format</summary>
        Default = Readable,
    }
}
