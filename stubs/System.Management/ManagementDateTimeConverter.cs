// Stand-in for the framework's System.Management (WMI), for running this program off Windows.
// CIM types, MOF text, errors and the DMTF date and interval formats.
using System.Globalization;

namespace System.Management
{
    /// <summary>
    /// WMI's numeric codes.
    /// </summary>
    public enum CimType
    {
        None = 0,
        SInt16 = 2,
        SInt32 = 3,
        Real32 = 4,
        Real64 = 5,
        String = 8,
        Boolean = 11,
        Object = 13,
        SInt8 = 16,
        UInt8 = 17,
        UInt16 = 18,
        UInt32 = 19,
        SInt64 = 20,
        UInt64 = 21,
        DateTime = 101,
        Reference = 102,
        Char16 = 103,
    }

    public enum TextFormat
    {
        Mof = 0,
    }

    public class ManagementException : SystemException
    {
        public ManagementException( string message ) : base( message )
        {
        }

        public ManagementException( string message, Exception innerException ) : base( message, innerException )
        {
        }
    }

    public static class ManagementDateTimeConverter
    {
        static int Field( string dmtf, int start, int length, string name )
        {
            int value;
            // A field of asterisks, which DMTF uses for an unspecified value, fails to parse here
            // and throws ArgumentOutOfRangeException, whereas the framework's ToDateTime leaves
            // such fields at their default values.
            if ( !int.TryParse( dmtf.Substring( start, length ), NumberStyles.None, CultureInfo.InvariantCulture, out value ) )
                throw new ArgumentOutOfRangeException( name );
            return value;
        }

        /// <summary>
        /// yyyyMMddHHmmss.ffffff+UUU (UUU the offset from UTC in minutes), given in this
        /// machine's local time.
        /// </summary>
        public static DateTime ToDateTime( string dmtfDate )
        {
            if ( dmtfDate == null || dmtfDate.Length != 25 || dmtfDate[14] != '.' || ( dmtfDate[21] != '+' && dmtfDate[21] != '-' ) )
                throw new ArgumentOutOfRangeException( "dmtfDate" );
            int offset = Field( dmtfDate, 22, 3, "dmtfDate" ) * ( dmtfDate[21] == '-' ? -1 : 1 );
            var utc = new DateTime( Field( dmtfDate, 0, 4, "dmtfDate" ), Field( dmtfDate, 4, 2, "dmtfDate" ), Field( dmtfDate, 6, 2, "dmtfDate" ),
                Field( dmtfDate, 8, 2, "dmtfDate" ), Field( dmtfDate, 10, 2, "dmtfDate" ), Field( dmtfDate, 12, 2, "dmtfDate" ), DateTimeKind.Utc );
            return utc.AddTicks( Field( dmtfDate, 15, 6, "dmtfDate" ) * 10L ).AddMinutes( -offset ).ToLocalTime();
        }

        /// <summary>
        /// ddddddddHHMMSS.mmmmmm:000
        /// </summary>
        public static TimeSpan ToTimeSpan( string dmtfTimespan )
        {
            if ( dmtfTimespan == null || dmtfTimespan.Length != 25 || dmtfTimespan[14] != '.' || !dmtfTimespan.EndsWith( ":000" ) )
                throw new ArgumentOutOfRangeException( "dmtfTimespan" );
            return new TimeSpan( Field( dmtfTimespan, 0, 8, "dmtfTimespan" ), Field( dmtfTimespan, 8, 2, "dmtfTimespan" ),
                Field( dmtfTimespan, 10, 2, "dmtfTimespan" ), Field( dmtfTimespan, 12, 2, "dmtfTimespan" ) )
                + TimeSpan.FromTicks( Field( dmtfTimespan, 15, 6, "dmtfTimespan" ) * 10L );
        }
    }
}
