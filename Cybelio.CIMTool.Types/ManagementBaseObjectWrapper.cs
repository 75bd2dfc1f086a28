/*
 * Wraps a System.Management base object so a property grid can show its properties as rows and
 * callers can read values without handling exceptions. The constructor stores the inner object,
 * and Initialize builds wrapper collections for the system properties, qualifiers, properties and
 * class path. GetProperties turns the property wrappers into descriptors through the virtual
 * GetPropertyDescriptor hook and caches the result until Initialize runs again. Values read
 * through the indexer or the Get...Value methods pass through Create, which swaps management types
 * for their wrappers, while the setters unwrap any IObjectWrapper back to its raw object before
 * writing. The typed getters all read through the indexer and turn a null value or a conversion
 * failure into a default or null.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Cybelio.CIMTool.Data;
using Mgmt = System.Management;

namespace Cybelio.CIMTool.Types
{
    /// <summary>
    /// Wraps a management object for the property grid, exposes its properties as rows and offers
    /// forgiving typed getters.
    /// </summary>
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    public class ManagementBaseObjectWrapper : BaseElement, IDisposable, IObjectWrapper, ICustomTypeDescriptor
    {
        /// <summary>
        /// Set from the constructor's second argument; it stays false for the parameterless
        /// constructor, so Dispose then only drops the reference and leaves the inner object alive.
        /// </summary>
        private bool disposeInnerObject;
        /// <summary>
        /// Protected so subclasses can assign it after the base constructor has run; it is null
        /// when built without an object and after Dispose(true).
        /// </summary>
        protected Mgmt.ManagementBaseObject innerObject;

        /// <summary>
        /// These four wrappers are replaced together on each Initialize call, and the getters below
        /// hand them out directly.
        /// </summary>
        private PropertyDataCollectionWrapper systemProperties;
        private QualifierDataCollectionWrapper qualifiers;
        private PropertyDataCollectionWrapper properties;
        private ManagementPathWrapper classPath;
        private Dictionary<string, MemberDataWrapper> members;
        /// <summary>
        /// Cache for GetProperties; null means "rebuild on next request", and Initialize resets it
        /// so descriptors follow the newly built property wrappers.
        /// </summary>
        private PropertyDescriptorCollection propertyDescriptorCollection = null;


        /// <summary>
        /// Initialize runs before disposeInnerObject is set, so an override must not depend on that
        /// flag.
        /// </summary>
        public ManagementBaseObjectWrapper( Mgmt.ManagementBaseObject theObject, bool disposeInnerObject = false )
        {
            // The inner object must be stored before Initialize runs, because Initialize reads it
            // to build the wrappers; with the order swapped every collection would come out empty.
            this.innerObject = theObject;
            Initialize();
            this.disposeInnerObject = disposeInnerObject;
        }

        /// <summary>
        /// With no inner object, Initialize builds only empty wrappers; subclasses that assign
        /// innerObject afterwards need another Initialize call before the collections reflect it.
        /// </summary>
        public ManagementBaseObjectWrapper()
        {
            Initialize();
        }

        /// <summary>
        /// Dispose(true) releases the owned inner object, then SuppressFinalize stops the finalizer
        /// from later running Dispose(false) on an already disposed wrapper.
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// The inner object is disposed only when this wrapper was told it owns it; the finalizer
        /// path only skips everything.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            // Because innerObject is set to null below, a second Dispose call finds null and does
            // nothing.
            if ( disposing && ( innerObject != null ) )
            {
                if ( disposeInnerObject )
                {
                    innerObject.Dispose();
                }
                // The reference is dropped whether or not this wrapper disposed it, so a
                // non-owning wrapper simply lets go of an object someone else still owns.
                innerObject = null;
            }
        }

        /// <summary>
        /// Runs Dispose(false), which does nothing in this class; an override of Dispose(bool)
        /// receives false here and must not touch other managed objects.
        /// </summary>
        ~ManagementBaseObjectWrapper()
        {
            Dispose( false );
        }

        /// <summary>
        /// Every collection and the class path is always non-null afterwards, falling back to empty
        /// wrappers when the inner object or its parts are missing.
        /// </summary>
        protected virtual void Initialize()
        {
            // Members is created fresh on every call, so a second Initialize discards earlier
            // entries.
            members = new Dictionary<string, MemberDataWrapper>();
            // Clearing the cache makes the next GetProperties rebuild descriptors from the
            // property wrappers created below rather than from the previous set.
            propertyDescriptorCollection = null;
            if ( innerObject != null )
            {
                // Each of the four parts follows the same rule: wrap the part when present,
                // otherwise use an empty wrapper, so callers never need a null check.
                var sp = innerObject.SystemProperties;
                if ( sp != null )
                {
                    systemProperties = new PropertyDataCollectionWrapper( sp );
                }
                else
                {
                    systemProperties = new PropertyDataCollectionWrapper();
                }
                var q = innerObject.Qualifiers;
                if ( q != null )
                {
                    qualifiers = new QualifierDataCollectionWrapper( q );
                }
                else
                {
                    qualifiers = new QualifierDataCollectionWrapper();
                }
                var ps = innerObject.Properties;
                if ( ps != null )
                {
                    properties = new PropertyDataCollectionWrapper( ps );
                }
                else
                {
                    properties = new PropertyDataCollectionWrapper();
                }
                var cp = innerObject.ClassPath;
                if ( cp != null )
                {
                    classPath = new ManagementPathWrapper( cp );
                }
                else
                {
                    classPath = new ManagementPathWrapper();
                }
            }
            else
            {
                // Without an inner object all four parts are empty wrappers, which gives a grid
                // with no rows rather than an error.
                systemProperties = new PropertyDataCollectionWrapper();
                qualifiers = new QualifierDataCollectionWrapper();
                properties = new PropertyDataCollectionWrapper();
                classPath = new ManagementPathWrapper();
            }
        }

        /// <summary>
        /// Wraps known management types in their matching wrapper; anything else is returned
        /// unchanged and null stays null.
        /// </summary>
        public static object Create( object theObject )
        {
            // Create is the single entry point through which every read on this wrapper turns raw
            // values into wrapped ones.
            if ( theObject != null )
            {
                // The checks go from most to least derived: ManagementClass before
                // ManagementObject before ManagementBaseObject, or a subclass would get the wrong
                // wrapper.
                if ( theObject is Mgmt.ManagementClass )
                {
                    return new ManagementClassWrapper( (Mgmt.ManagementClass)theObject );
                }
                if ( theObject is Mgmt.ManagementObject )
                {
                    return new ManagementObjectWrapper( (Mgmt.ManagementObject)theObject );
                }
                if ( theObject is Mgmt.ManagementBaseObject )
                {
                    // The false argument means the new wrapper never disposes the embedded object;
                    // ownership stays with whatever produced it.
                    return new ManagementBaseObjectWrapper( (Mgmt.ManagementBaseObject)theObject, false );
                }
                if ( theObject is Mgmt.PropertyData )
                {
                    return new PropertyDataWrapper( (Mgmt.PropertyData)theObject );
                }
                if ( theObject is Mgmt.PropertyDataCollection )
                {
                    return new PropertyDataCollectionWrapper( (Mgmt.PropertyDataCollection)theObject );
                }
                if ( theObject is Mgmt.QualifierData )
                {
                    return new QualifierDataWrapper( (Mgmt.QualifierData)theObject );
                }
                if ( theObject is Mgmt.QualifierDataCollection )
                {
                    return new QualifierDataCollectionWrapper( (Mgmt.QualifierDataCollection)theObject );
                }
                if ( theObject is Mgmt.MethodData )
                {
                    return new MethodDataWrapper( (Mgmt.MethodData)theObject );
                }
                if ( theObject is Mgmt.MethodDataCollection )
                {
                    return new MethodDataCollectionWrapper( (Mgmt.MethodDataCollection)theObject );
                }
                // Primitives, strings, arrays and any other type fall through unchanged; for
                // example a boxed int 5 comes back as the same boxed 5.
                return theObject;
            }
            return null;
        }

        /// <summary>
        /// Maps a CIM type to the .NET type for a value or array of it; Reference and Object give
        /// object even for arrays, and None or unknown gives null.
        /// </summary>
        public static Type GetTypeFor( CimType cimType, bool isArray )
        {
            // Example: SInt16 with isArray false gives short, and UInt32 with isArray true gives
            // UInt32[]; each case picks the array or element type from the same flag.
            switch ( cimType )
            {
                case CimType.SInt8:
                    {
                        if ( isArray )
                            return typeof( sbyte[] );
                        else
                            return typeof( sbyte );
                    }
                case CimType.UInt8:
                    {
                        if ( isArray )
                            return typeof( byte[] );
                        else
                            return typeof( byte );
                    }
                case CimType.SInt16:
                    {
                        if ( isArray )
                            return typeof( short[] );
                        else
                            return typeof( short );
                    }
                case CimType.UInt16:
                    {
                        if ( isArray )
                            return typeof( UInt16[] );
                        else
                            return typeof( UInt16 );
                    }
                case CimType.SInt32:
                    {
                        if ( isArray )
                            return typeof( int[] );
                        else
                            return typeof( int );
                    }
                case CimType.UInt32:
                    {
                        if ( isArray )
                            return typeof( UInt32[] );
                        else
                            return typeof( UInt32 );
                    }
                case CimType.SInt64:
                    {
                        if ( isArray )
                            return typeof( Int64[] );
                        else
                            return typeof( Int64 );
                    }
                case CimType.UInt64:
                    {
                        if ( isArray )
                            return typeof( UInt64[] );
                        else
                            return typeof( UInt64 );
                    }
                case CimType.Real32:
                    {
                        if ( isArray )
                            return typeof( float[] );
                        else
                            return typeof( float );
                    }
                case CimType.Real64:
                    {
                        if ( isArray )
                            return typeof( Double[] );
                        else
                            return typeof( Double );
                    }
                case CimType.Boolean:
                    {
                        if ( isArray )
                            return typeof( Boolean[] );
                        else
                            return typeof( Boolean );
                    }
                case CimType.String:
                    {
                        if ( isArray )
                            return typeof( String[] );
                        else
                            return typeof( String );
                    }
                // DateTime maps to DateTime here although the getters below parse values from
                // their string form.
                case CimType.DateTime:
                    {
                        if ( isArray )
                            return typeof( DateTime[] );
                        else
                            return typeof( DateTime );
                    }
                case CimType.Reference:
                    {
                        return typeof( object );
                    }
                case CimType.Char16:
                    {
                        if ( isArray )
                            return typeof( Char[] );
                        else
                            return typeof( Char );
                    }
                case CimType.Object:
                    {
                        return typeof( object );
                    }
                case CimType.None:
                    {
                        return null;
                    }
            }
            return null;
        }

        /// <summary>
        /// Copies only the regular properties; subclasses add their own fields after calling this.
        /// </summary>
        public virtual void AssignTo( ManagementBaseObjectData data )
        {
            // Delegates to the property collection wrapper; a null data argument throws here
            // because its Properties member is read.
            this.Properties.AssignTo( data.Properties );
        }

        /// <summary>
        /// These getters return whatever the last Initialize built; a caller holding an older
        /// reference keeps the old wrapper after Initialize replaces it.
        /// </summary>
        public ManagementPathWrapper ClassPath
        {
            get
            {
                return classPath;
            }
        }

        public PropertyDataCollectionWrapper Properties
        {
            get
            {
                return properties;
            }
        }


        /// <summary>
        /// Qualifiers and SystemProperties are virtual so a subclass can supply its own
        /// collections, while Properties and ClassPath always return the fields set by Initialize.
        /// </summary>
        public virtual QualifierDataCollectionWrapper Qualifiers
        {
            get
            {
                return qualifiers;
            }
        }

        public virtual PropertyDataCollectionWrapper SystemProperties
        {
            get
            {
                return systemProperties;
            }
        }

        /// <summary>
        /// Get wraps the raw value through Create; set unwraps IObjectWrapper values so the inner
        /// object always receives raw management objects.
        /// </summary>
        public object this[ string propertyName ]
        {
            get
            {
                // Example: a property holding an embedded ManagementBaseObject comes back as a
                // non-owning ManagementBaseObjectWrapper, while a string or number comes back
                // unchanged.
                return Create( innerObject[ propertyName ] );
            }
            set
            {
                // Because wrappers are unwrapped here, a value taken from the getter above can be
                // written straight back without the caller unwrapping it.
                if ( value is IObjectWrapper )
                {
                    IObjectWrapper wrapper = (IObjectWrapper)value;
                    innerObject[ propertyName ] = wrapper.InnerObject;
                }
                else
                {
                    innerObject[ propertyName ] = value;
                }
            }
        }

        /// <summary>
        /// Result goes through Create, so qualifier values of management types come back wrapped.
        /// </summary>
        public object GetPropertyQualifierValue( string propertyName, string qualifierName )
        {
            return Create( innerObject.GetPropertyQualifierValue( propertyName, qualifierName ) );
        }

        /// <summary>
        /// Same result as the indexer getter but read through GetPropertyValue; both routes pass
        /// the raw value through Create.
        /// </summary>
        public object GetPropertyValue( string propertyName )
        {
            return Create( innerObject.GetPropertyValue( propertyName ) );
        }

        public object GetQualifierValue( string qualifierName )
        {
            return Create( innerObject.GetQualifierValue( qualifierName ) );
        }

        /// <summary>
        /// Returns the inner object's text in the requested format directly, with no wrapping step.
        /// </summary>
        public string GetText( Mgmt.TextFormat format )
        {
            return innerObject.GetText( format );
        }

        /// <summary>
        /// Wrappers are unwrapped first so the management layer never receives a wrapper object.
        /// </summary>
        public void SetPropertyQualifierValue( string propertyName, string qualifierName, object qualifierValue )
        {
            if ( qualifierValue is IObjectWrapper )
            {
                IObjectWrapper wrapper = (IObjectWrapper)qualifierValue;
                innerObject.SetPropertyQualifierValue( propertyName, qualifierName, wrapper.InnerObject );
            }
            else
            {
                innerObject.SetPropertyQualifierValue( propertyName, qualifierName, qualifierValue );
            }
        }

        /// <summary>
        /// Mirrors the indexer setter: a wrapper is replaced by its InnerObject, any other value is
        /// passed through as given.
        /// </summary>
        public void SetPropertyValue( string propertyName, object propertyValue )
        {
            if ( propertyValue is IObjectWrapper )
            {
                IObjectWrapper wrapper = (IObjectWrapper)propertyValue;
                innerObject.SetPropertyValue( propertyName, wrapper.InnerObject );
            }
            else
            {
                innerObject.SetPropertyValue( propertyName, propertyValue );
            }
        }

        /// <summary>
        /// Object-level qualifiers get the same unwrapping as property qualifiers and property
        /// values.
        /// </summary>
        public void SetQualifierValue( string qualifierName, object qualifierValue )
        {
            if ( qualifierValue is IObjectWrapper )
            {
                IObjectWrapper wrapper = (IObjectWrapper)qualifierValue;
                innerObject.SetQualifierValue( qualifierName, wrapper.InnerObject );
            }
            else
            {
                innerObject.SetQualifierValue( qualifierName, qualifierValue );
            }
        }

        /// <summary>
        /// Gets the inner Mgmt.ManagementBaseObject instance
        /// </summary>
        object IObjectWrapper.InnerObject
        {
            // Explicit implementation so the setters can unwrap any IObjectWrapper uniformly; it
            // returns null after Dispose.
            get
            {
                return innerObject;
            }
        }

        /// <summary>
        /// Returns null for a missing value or a ToString failure instead of throwing.
        /// </summary>
        public string GetString( string fieldName )
        {
            // The value comes through the indexer, so for a management object value ToString is
            // called on the wrapper produced by Create, not on the raw object.
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return v.ToString();
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Typed getters return the default or null when the value is null or Convert fails, for
        /// example 300 does not fit a byte and gives the default.
        /// </summary>
        public byte GetByte( string fieldName, byte defaultValue = 0 )
        {
            // Convert.ToByte accepts numbers and numeric strings, so "12" gives 12; a non-numeric
            // string such as "abc" or a value that cannot be converted, such as a wrapper object,
            // gives the default.
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToByte( v );
                }
                catch ( Exception )
                {
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// The nullable variants use the same conversion but return null on a missing or
        /// unconvertible value, so a real 0 can be told apart from a failure.
        /// </summary>
        public byte? GetNullableByte( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToByte( v );
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Example: a byte value of 200 exceeds sbyte's maximum of 127, Convert throws an overflow,
        /// and the default comes back.
        /// </summary>
        public sbyte GetSByte( string fieldName, sbyte defaultValue = 0 )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToSByte( v );
                }
                catch ( Exception )
                {
                }
            }
            return defaultValue;
        }

        public sbyte? GetNullableSByte( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToSByte( v );
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Example: a UInt32 value of 40000 is above short's maximum of 32767, so the conversion
        /// fails and the default is returned.
        /// </summary>
        public short GetInt16( string fieldName, short defaultValue = 0 )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToInt16( v );
                }
                catch ( Exception )
                {
                }
            }
            return defaultValue;
        }

        public short? GetNullableInt16( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToInt16( v );
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Negative values cannot become ushort; for example -1 overflows and gives the default.
        /// </summary>
        public ushort GetUInt16( string fieldName, ushort defaultValue = 0 )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToUInt16( v );
                }
                catch ( Exception )
                {
                }
            }
            return defaultValue;
        }

        public ushort? GetNullableUInt16( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToUInt16( v );
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Floating-point values are rounded by Convert to the nearest integer, halves going to the
        /// even number: 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public int GetInt32( string fieldName, int defaultValue = 0 )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToInt32( v );
                }
                catch ( Exception )
                {
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns null instead of a default, for example when the property holds null or a string
        /// such as "n/a".
        /// </summary>
        public int? GetNullableInt32( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToInt32( v );
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Example: an SInt32 value of -5 cannot be represented as uint, so the overflow is caught
        /// and the default returned.
        /// </summary>
        public uint GetUInt32( string fieldName, uint defaultValue = 0 )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToUInt32( v );
                }
                catch ( Exception )
                {
                }
            }
            return defaultValue;
        }

        public uint? GetNullableUInt32( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToUInt32( v );
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }

        /// <summary>
        /// A UInt64 value above long.MaxValue overflows here and yields the default.
        /// </summary>
        public long GetInt64( string fieldName, long defaultValue = 0 )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToInt64( v );
                }
                catch ( Exception )
                {
                }
            }
            return defaultValue;
        }

        public long? GetNullableInt64( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToInt64( v );
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Negative signed values overflow on conversion to ulong and yield the default.
        /// </summary>
        public ulong GetUInt64( string fieldName, ulong defaultValue = 0 )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToUInt64( v );
                }
                catch ( Exception )
                {
                }
            }
            return defaultValue;
        }

        public ulong? GetNullableUInt64( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToUInt64( v );
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }

        /// <summary>
        /// The value's string form is parsed as a management datetime; null or an unparsable string
        /// gives DateTime.MinValue.
        /// </summary>
        public DateTime GetDateTime( string fieldName )
        {
            // Because the value is passed as text, only strings in the management datetime format
            // parse; a number such as 5 becomes "5", fails, and gives DateTime.MinValue.
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Mgmt.ManagementDateTimeConverter.ToDateTime( v.ToString() );
                }
                catch ( Exception )
                {
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Same parse as above but lets the caller pick the value returned on failure.
        /// </summary>
        public DateTime GetDateTime( string fieldName, DateTime defaultValue )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Mgmt.ManagementDateTimeConverter.ToDateTime( v.ToString() );
                }
                catch ( Exception )
                {
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns null on a missing or unparsable value, so DateTime.MinValue cannot be confused
        /// with a failure.
        /// </summary>
        public DateTime? GetNullableDateTime( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Mgmt.ManagementDateTimeConverter.ToDateTime( v.ToString() );
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Parsed as a management interval string; failure gives a zero TimeSpan.
        /// </summary>
        public TimeSpan GetTimeSpan( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Mgmt.ManagementDateTimeConverter.ToTimeSpan( v.ToString() );
                }
                catch ( Exception )
                {
                }
            }
            // new TimeSpan() equals TimeSpan.Zero, so a failed parse cannot be told apart from a
            // genuine zero interval; the nullable overload keeps them apart.
            return new TimeSpan();
        }

        /// <summary>
        /// Same interval parse, returning the caller's value instead of zero when the value is null
        /// or does not parse.
        /// </summary>
        public TimeSpan GetTimeSpan( string fieldName, TimeSpan defaultValue )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Mgmt.ManagementDateTimeConverter.ToTimeSpan( v.ToString() );
                }
                catch ( Exception )
                {
                }
            }
            return defaultValue;
        }

        public TimeSpan? GetNullableTimeSpan( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Mgmt.ManagementDateTimeConverter.ToTimeSpan( v.ToString() );
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Convert.ToBoolean takes numbers and "True"/"False" strings; any other string falls back
        /// to the default.
        /// </summary>
        public bool GetBoolean( string fieldName, bool defaultValue = false )
        {
            // Numbers map by zero test: 0 gives false and any other value, such as 2, gives true;
            // a string like "yes" throws inside Convert and falls back to the default.
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToBoolean( v );
                }
                catch ( Exception )
                {
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns null where GetBoolean would return its default, so a stored false can be told
        /// apart from a missing value.
        /// </summary>
        public bool? GetNullableBoolean( string fieldName )
        {
            object v = this[ fieldName ];
            if ( v != null )
            {
                try
                {
                    return Convert.ToBoolean( v );
                }
                catch ( Exception )
                {
                }
            }
            return null;
        }


        /// <summary>
        /// Everything except properties defers to the standard descriptor with custom lookup
        /// disabled, avoiding recursion back into this object.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return TypeDescriptor.GetAttributes( this, true );
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            return TypeDescriptor.GetClassName( this, true );
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return TypeDescriptor.GetComponentName( this, true );
        }

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            // With custom lookup disabled the converter comes from the class attribute, an
            // ExpandableObjectConverter, which lets a grid expand this object into its property
            // rows.
            return TypeDescriptor.GetConverter( this, true );
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent( this, true );
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty( this, true );
        }

        object ICustomTypeDescriptor.GetEditor( Type editorBaseType )
        {
            return TypeDescriptor.GetEditor( this, editorBaseType, true );
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents( Attribute[] attributes )
        {
            return TypeDescriptor.GetEvents( this, attributes, true );
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents( this, true );
        }

        /// <summary>
        /// The attribute filter is ignored; every property row is always returned.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties( Attribute[] attributes )
        {
            return GetProperties();
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return GetProperties();
        }

        /// <summary>
        /// Called once per distinct property name while GetProperties builds the cache; a subclass
        /// can override it to return its own descriptor type.
        /// </summary>
        protected virtual PropertyDescriptor GetPropertyDescriptor( PropertyDataWrapper property )
        {
            return new ManagementBaseObjectPropertyDescriptor( this, property );
        }

        /// <summary>
        /// Built once and cached; later changes to the property set are not reflected.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            // The cache is null after construction and after every Initialize call, so the first
            // request after either one rebuilds it.
            if ( propertyDescriptorCollection == null )
            {
                // Passing null creates an empty collection that still accepts Add, which the loop
                // below relies on.
                propertyDescriptorCollection = new PropertyDescriptorCollection( null );
                for ( int i = 0; i < Properties.Count; i++ )
                {
                    PropertyDataWrapper property = Properties[ i ];
                    // A later property whose name matches an existing row, ignoring case, is
                    // skipped, so the first one wins.
                    PropertyDescriptor existingProperty = propertyDescriptorCollection.Find( property.Name, true );
                    // Example: with properties Caption, caption and Name in that order, the grid
                    // ends with two rows, Caption and Name.
                    if ( existingProperty == null )
                    {
                        PropertyDescriptor pd = GetPropertyDescriptor( property );
                        propertyDescriptorCollection.Add( pd );
                    }
                }
            }
            return propertyDescriptorCollection;
        }

        // Called to get the object that owns the properties
        // in this class.  This method is required by the 
        // ICustomTypeDescriptor interface.
        object ICustomTypeDescriptor.GetPropertyOwner( PropertyDescriptor pd )
        {
            return this;
        }

    }
}
