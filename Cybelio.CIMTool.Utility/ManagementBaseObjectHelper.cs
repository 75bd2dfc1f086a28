/*
 * Extension methods that read one named property from a WMI management object and turn it into a
 * string, an integer type, a boolean, a DateTime or a TimeSpan. Every method takes the same steps:
 * it fetches the value through the object's indexer, converts it inside a try block, and falls
 * back when the value is null or the conversion throws any exception. The plain variants fall back
 * to a default: the caller's, or else zero, false, DateTime.MinValue or a zero-length span. The
 * nullable variants return null instead, so a caller cannot tell a missing value from one that
 * failed to convert. No state is kept between calls.
 */
namespace Cybelio.CIMTool.Utility
{
    using System;
    using System.Management;

    public static class ManagementBaseObjectHelper
    {
        public static string GetString(this ManagementBaseObject mo, string fieldName)
        {
            // The indexer lookup sits outside the try block, so anything it throws reaches the
            // caller instead of being turned into null.
            var value = mo[fieldName];
            if (value != null)
            {
                // An array-valued property is not joined. Object.ToString on an array gives its
                // type name, so a string[] yields "System.String[]".
                try { return value.ToString(); }
                catch (Exception) { }
            }
            return null;

        }

        public static byte GetByte(this ManagementBaseObject mo, string fieldName, byte defaultValue = 0)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // Convert.ToByte checks the range. A value of 300 throws OverflowException, which
                // is caught, so defaultValue comes back. A string such as "42" is parsed to 42.
                try { return Convert.ToByte(value); }
                catch (Exception) { }
            }
            // Reached both when the property is null and when conversion failed, so the caller
            // sees the same result for either case.
            return defaultValue;
        }

        public static byte? GetNullableByte(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // Same conversion as GetByte, but with null as the fallback. A value of 300 gives
                // null rather than a wrapped number.
                try { return Convert.ToByte(value); }
                catch (Exception) { }
            }
            return null;
        }

        public static sbyte GetSByte(this ManagementBaseObject mo, string fieldName, sbyte defaultValue = 0)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // The sbyte range is -128 to 127, so a byte value of 200 overflows and yields
                // defaultValue.
                try { return Convert.ToSByte(value); }
                catch (Exception) { }
            }
            return defaultValue;
        }

        public static sbyte? GetNullableSByte(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                try { return Convert.ToSByte(value); }
                catch (Exception) { }
            }
            return null;
        }

        public static Int16 GetInt16(this ManagementBaseObject mo, string fieldName, Int16 defaultValue = 0)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                try { return Convert.ToInt16(value); }
                catch (Exception) { }
            }
            return defaultValue;
        }

        public static Int16? GetNullableInt16(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                try { return Convert.ToInt16(value); }
                catch (Exception) { }
            }
            return null;
        }

        public static UInt16 GetUInt16(this ManagementBaseObject mo, string fieldName, UInt16 defaultValue = 0)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // Negative inputs overflow here. A value of -1 is caught and gives defaultValue,
                // not 65535.
                try { return Convert.ToUInt16(value); }
                catch (Exception) { }
            }
            return defaultValue;
        }

        public static UInt16? GetNullableUInt16(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                try { return Convert.ToUInt16(value); }
                catch (Exception) { }
            }
            return null;
        }

        public static Int32 GetInt32(this ManagementBaseObject mo, string fieldName, Int32 defaultValue = 0)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // A floating-point value is rounded half to even, not truncated. 2.5 becomes 2 and
                // 3.5 becomes 4.
                try { return Convert.ToInt32(value); }
                catch (Exception) { }
            }
            return defaultValue;
        }

        public static Int32? GetNullableInt32(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                try { return Convert.ToInt32(value); }
                catch (Exception) { }
            }
            return null;
        }

        public static UInt32 GetUInt32(this ManagementBaseObject mo, string fieldName, UInt32 defaultValue = 0)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // A signed input below zero, such as -5, overflows and gives defaultValue rather
                // than wrapping around.
                try { return Convert.ToUInt32(value); }
                catch (Exception) { }
            }
            return defaultValue;
        }

        public static UInt32? GetNullableUInt32(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                try { return Convert.ToUInt32(value); }
                catch (Exception) { }
            }
            return null;
        }

        public static Int64 GetInt64(this ManagementBaseObject mo, string fieldName, Int64 defaultValue = 0)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // A string value is parsed with the current culture. Text that does not parse
                // throws FormatException, which gives defaultValue.
                try { return Convert.ToInt64(value); }
                catch (Exception) { }
            }
            return defaultValue;
        }

        public static Int64? GetNullableInt64(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                try { return Convert.ToInt64(value); }
                catch (Exception) { }
            }
            return null;
        }

        public static UInt64 GetUInt64(this ManagementBaseObject mo, string fieldName, UInt64 defaultValue = 0)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                try { return Convert.ToUInt64(value); }
                catch (Exception) { }
            }
            return defaultValue;
        }

        public static UInt64? GetNullableUInt64(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                try { return Convert.ToUInt64(value); }
                catch (Exception) { }
            }
            return null;
        }

        public static DateTime GetDateTime(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // The value is read as a DMTF datetime string (yyyymmddHHMMSS.mmmmmm followed by a
                // sign and a UTC offset in minutes). A string in any other form throws and lands
                // on the fallback.
                try { return ManagementDateTimeConverter.ToDateTime(value.ToString()); }
                catch (Exception) { }
            }
            // DateTime.MinValue serves as the "no value" marker. Callers must compare against it,
            // because this overload cannot signal absence any other way.
            return DateTime.MinValue;
        }

        public static DateTime GetDateTime(this ManagementBaseObject mo, string fieldName, DateTime defaultValue)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // Same parsing as the overload above. Only the fallback value differs.
                try { return ManagementDateTimeConverter.ToDateTime(value.ToString()); }
                catch (Exception) { }
            }
            return defaultValue;
        }

        public static DateTime? GetNullableDateTime(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                try { return ManagementDateTimeConverter.ToDateTime(value.ToString()); }
                catch (Exception) { }
            }
            return null;
        }

        public static TimeSpan GetTimeSpan(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // The value is read as a DMTF interval string, ddddddddHHMMSS.mmmmmm:000. For
                // example, "00000001020304.000000:000" gives 1 day, 2 hours, 3 minutes and 4
                // seconds.
                try { return ManagementDateTimeConverter.ToTimeSpan(value.ToString()); }
                catch (Exception) { }
            }
            // Zero ticks equals TimeSpan.Zero, so a missing or malformed value looks the same as a
            // real zero-length interval.
            return new TimeSpan(0);
        }

        public static TimeSpan GetTimeSpan(this ManagementBaseObject mo, string fieldName, TimeSpan defaultValue)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                try { return ManagementDateTimeConverter.ToTimeSpan(value.ToString()); }
                catch (Exception) { }
            }
            return defaultValue;
        }

        public static TimeSpan? GetNullableTimeSpan(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // Returns null where the other overloads return a fallback span, which lets
                // callers tell an absent or unparsable interval from a zero one.
                try { return ManagementDateTimeConverter.ToTimeSpan(value.ToString()); }
                catch (Exception) { }
            }
            return null;
        }

        public static bool GetBoolean(this ManagementBaseObject mo, string fieldName, bool defaultValue = false)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // Numeric values convert as nonzero to true and zero to false. A string must read
                // "True" or "False" (any case). Text like "1" throws FormatException and yields
                // defaultValue.
                try { return Convert.ToBoolean(value); }
                catch (Exception) { }
            }
            return defaultValue;
        }

        public static bool? GetNullableBoolean(this ManagementBaseObject mo, string fieldName)
        {
            var value = mo[fieldName];
            if (value != null)
            {
                // Uses the same rules as GetBoolean, so the string "1" gives null here rather than
                // true.
                try { return Convert.ToBoolean(value); }
                catch (Exception) { }
            }
            return null;
        }

    }
}
