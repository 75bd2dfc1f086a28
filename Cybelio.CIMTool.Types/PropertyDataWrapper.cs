/*
 * Captures one management property at construction: its name, origin, type, array and local flags,
 * qualifiers and raw value are read in, and ProcessPropertyQualifiers turns well-known qualifiers
 * into flags. Later reads of IsInterval, Required, PropertyClassName and the value-map and bitmap
 * getters query the wrapped qualifier collection. Value hands back the stored object through
 * ManagementBaseObjectWrapper.Create, and its setter unwraps IObjectWrapper instances, so the
 * field keeps raw library objects. AssignTo flattens all of this into a data-layer PropertyData
 * and turns the value into text.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using System.ComponentModel;
using Cybelio.CIMTool.Data;


namespace Cybelio.CIMTool.Types
{
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    public class PropertyDataWrapper : MemberDataWrapper
    {
        CimType type;
        bool isArray;
        bool isLocal;
        QualifierDataCollectionWrapper qualifiers;
        long nullEnumValue = 0;
        object value;
  
        /// <summary>
        /// Defaults for the qualifier-derived flags. Readable, writable and nullable are reset
        /// again at the start of ProcessPropertyQualifiers; the others keep these values unless a
        /// matching qualifier sets them.
        /// </summary>
        bool isReadable = true;
        bool isWritable = false;
        bool isStatic = false;
        bool isAggregate = false;
        bool isAlias = false;
        bool isGauge = false;
        bool isLazy = false;
        bool isNullable = true;
        bool isKey = false;
        string description;
        /// <summary>
        /// Stays null unless an ArrayType qualifier with a non-null value is present.
        /// </summary>
        string arrayType = null;

        /// <summary>
        /// Raw DisplayName qualifier text; the DisplayName property falls back to Name when this is
        /// null or blank.
        /// </summary>
        string displayName;



        /// <summary>
        /// Name and Origin are set on inherited members. qualifiers stays null when the source
        /// reports no qualifier collection. ProcessPropertyQualifiers runs last and reads the
        /// library's own qualifiers, not the wrapped collection.
        /// </summary>
        public PropertyDataWrapper( System.Management.PropertyData theObject )
        {
            Name = theObject.Name;
            Origin = theObject.Origin;
            // A numeric cast that keeps its meaning because both enums share the same codes; for
            // example, String is 8 in each.
            type = (CimType)theObject.Type;
            isArray = theObject.IsArray;
            isLocal = theObject.IsLocal;
            if ( theObject.Qualifiers != null )
                qualifiers = new QualifierDataCollectionWrapper( theObject.Qualifiers );
            value = theObject.Value;
            ProcessPropertyQualifiers( theObject );
        }

        /// <summary>
        /// Type goes through a numeric cast into the data layer's CimType, and qualifiers are
        /// appended through the collection's AssignTo. A null value becomes an empty string;
        /// otherwise the text is ToString of whatever Value returns after
        /// ManagementBaseObjectWrapper.Create.
        /// </summary>
        public virtual void AssignTo( Cybelio.CIMTool.Data.PropertyData data )
        {
            data.Name = Name;
            data.Type = (Cybelio.CIMTool.Data.CimType)Type;
            data.IsArray = IsArray;
            data.IsLocal = IsLocal;
            data.Origin = Origin;
            Qualifiers.AssignTo( data.Qualifiers );
            if ( Value != null )
                data.Value = Value.ToString( );
            else
                data.Value = string.Empty;
        }

        /// <summary>
        /// True for the eight signed and unsigned integer CIM types; Real32, Real64, Char16 and
        /// every other code give false.
        /// </summary>
        static bool isTypeInt( CimType cimType )
        {
            switch ( cimType )
            {
                case CimType.SInt16:
                case CimType.SInt32:
                case CimType.SInt8:
                case CimType.UInt8:
                case CimType.UInt16:
                case CimType.UInt32:
                case CimType.SInt64:
                case CimType.UInt64:
                    return true;                
            }
            return false;
        }

        /// <summary>
        /// Matches qualifier names without regard to case, and each name hits at most one branch;
        /// unknown names are ignored. Branches for key, Not_Null and the other markers only ever
        /// set a flag, so a later qualifier cannot undo them, while read and write take the
        /// qualifier's own boolean.
        /// </summary>
        void ProcessPropertyQualifiers( System.Management.PropertyData prop )
        {
            // Resets the three flags that qualifiers can move either way, so they reflect only
            // this property's qualifiers.
            isNullable = true;
            isReadable = true;
            isWritable = false;
            foreach ( System.Management.QualifierData qualifier in prop.Qualifiers )
            {
                // Needs a non-null description value for ToString, whereas the ArrayType and
                // DisplayName branches skip null values.
                if ( String.Compare( qualifier.Name, "description", StringComparison.OrdinalIgnoreCase ) == 0 )
                    description = qualifier.Value.ToString( );
                else if ( String.Compare( qualifier.Name, "Not_Null", StringComparison.OrdinalIgnoreCase ) == 0 )
                {
                    isNullable = false;
                }
                else if ( String.Compare( qualifier.Name, "key", StringComparison.OrdinalIgnoreCase ) == 0 )
                {
                    // A key is never nullable.
                    isKey = true;
                    isNullable = false;
                }
                else if ( String.Compare( qualifier.Name, "static", StringComparison.OrdinalIgnoreCase ) == 0 )
                    isStatic = true;
                else if ( String.Compare( qualifier.Name, "aggregate", StringComparison.OrdinalIgnoreCase ) == 0 )
                    isAggregate = true;
                else if ( String.Compare( qualifier.Name, "alias", StringComparison.OrdinalIgnoreCase ) == 0 )
                    isAlias = true;
                else if ( String.Compare( qualifier.Name, "Gauge", StringComparison.OrdinalIgnoreCase ) == 0 )
                    isGauge = true;
                else if ( String.Compare( qualifier.Name, "Lazy", StringComparison.OrdinalIgnoreCase ) == 0 )
                    isLazy = true;
                else if ( String.Compare( qualifier.Name, "ArrayType", StringComparison.OrdinalIgnoreCase ) == 0 )
                {
                    if ( qualifier.Value != null )
                    {
                        arrayType = qualifier.Value.ToString( );
                    }
                }
                else if ( String.Compare( qualifier.Name, "DisplayName", StringComparison.OrdinalIgnoreCase ) == 0 )
                {
                    if ( qualifier.Value != null )
                    {
                        displayName = qualifier.Value.ToString( );
                    }
                }
                else if ( String.Compare( qualifier.Name, "read", StringComparison.OrdinalIgnoreCase ) == 0 )
                {
                    // The value is unboxed as Boolean, so a read qualifier must carry a boolean;
                    // false makes the property unreadable.
                    if ( ( (Boolean)qualifier.Value ) != true )
                        isReadable = false;
                    else
                        isReadable = true;
                }
                else if ( String.Compare( qualifier.Name, "write", StringComparison.OrdinalIgnoreCase ) == 0 )
                {
                    // Same boolean rule as read: only an explicit true makes the property
                    // writable, and it otherwise stays false.
                    if ( ( (Boolean)qualifier.Value ) == true )
                        isWritable = true;
                    else
                        isWritable = false;
                }
            }
        }

        public long NullEnumValue
        {
            get
            {
                return nullEnumValue;

            }
            set
            {
                // The equality check only skips a redundant assignment; nothing else happens on
                // change.
                if ( nullEnumValue == value )
                    return;
                nullEnumValue = value;
            }
        }

        /// <summary>
        /// True only for DateTime properties whose SubType qualifier, found without regard to case,
        /// reads "interval" in any case. Other types, or a missing SubType, give false.
        /// </summary>
        public bool IsInterval
        {
            get
            {
                if ( Type == CimType.DateTime )
                {
                    QualifierDataWrapper subType = Qualifiers["SubType"];
                    if ( subType != null )
                    {
                        if ( String.Compare( subType.Value.ToString( ), "interval", StringComparison.OrdinalIgnoreCase )
                            == 0 )
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool IsArray
        {
            get
            {
                return isArray;
            }
        }

        public bool IsLocal
        {
            get
            {
                return isLocal;
            }
        }

        public QualifierDataCollectionWrapper Qualifiers
        {
            get
            {
                return qualifiers;
            }
        }

        [Browsable( true )]
        public CimType Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// Embedded objects report a wrapper type chosen by the value's runtime class. Everything
        /// else, including an Object property with a null value, is mapped from the CIM type and
        /// array flag by ManagementBaseObjectWrapper.GetTypeFor.
        /// </summary>
        public Type GetDotNetType( )
        {
            if ( Type == CimType.Object && value is ManagementBaseObject )
            {
                // ManagementClass is tested before ManagementObject because it derives from it; in
                // the other order, classes would get the object wrapper.
                if ( value is ManagementClass )
                    return typeof( ManagementClassWrapper );
                else if ( value is ManagementObject )
                    return typeof( ManagementObjectWrapper );

                return typeof( ManagementBaseObjectWrapper );
            }
            return ManagementBaseObjectWrapper.GetTypeFor( Type, isArray );
        }

        public object Value
        {
            get
            {
                // Create runs on every read, so each call may hand back a new wrapper around the
                // same stored object.
                return ManagementBaseObjectWrapper.Create(value);
            }
            set
            {
                // Unwrapping keeps the field in the same raw form that the constructor stored,
                // whether the caller passes a wrapper or a raw object.
                if ( value is IObjectWrapper )
                    this.value = ( (IObjectWrapper)value ).InnerObject;
                else
                    this.value = value;
            }
        }

        [Browsable( true )]
        public Boolean Read
        {
            get
            {
                return isReadable;
            }
        }

        [Browsable( true )]
        public Boolean Write
        {
            get
            {
                return isWritable;
            }
        }

        [Browsable( true )]
        public bool IsKey
        {
            get
            {
                return isKey;
            }
        }

        public bool IsStatic
        {
            get
            {
                return isStatic;
            }
        }
        public bool IsAggregate
        {
            get
            {
                return isAggregate;
            }
        }
        public bool IsAlias
        {
            get
            {
                return isAlias;
            }
        }
        public bool IsGauge
        {
            get
            {
                return isGauge;
            }
        }
        public bool IsLazy
        {
            get
            {
                return isLazy;
            }
        }
        public bool IsNullable
        {
            get
            {
                return isNullable;
            }
        }
        public string Description
        {
            get
            {
                return description;
            }
        }
        public string ArrayType
        {
            get
            {
                return arrayType;
            }
        }

        public string DisplayName
        {
            get
            {
                // Blank or whitespace-only qualifier text counts as absent; for example, "  "
                // yields Name.
                if (String.IsNullOrWhiteSpace(displayName))
                    return Name;
                return displayName;
            }
        }

        [Browsable( true )]
        public Boolean Required
        {
            get
            {
                QualifierDataWrapper required = Qualifiers.Find("Required");
                // True only when a Required qualifier exists with a non-null value that
                // Convert.ToBoolean reads as true; a false value or no qualifier gives false.
                return required != null && required.Value != null && Convert.ToBoolean(required.Value);

            }
        }

        /// <summary>
        /// Extracts a class name from the CIMTYPE qualifier with case-sensitive prefixes:
        /// "ref:Disk" gives "Disk" after skipping four characters, and "object:Disk" gives "Disk"
        /// after skipping seven. Any other text, or no qualifier, gives an empty string.
        /// </summary>
        [Browsable( true )]
        public string PropertyClassName
        {
            get
            {
                string cimTypeQualifier;
                string className = "";

                var cimPropertyType = Qualifiers.Find("CIMTYPE");
                if ( cimPropertyType!=null && cimPropertyType.Value != null )
                {
                    cimTypeQualifier = cimPropertyType.Value.ToString( );
                    if ( cimTypeQualifier.StartsWith( "ref:" ) )
                        className = cimTypeQualifier.Substring( 4 );
                    if ( cimTypeQualifier.StartsWith( "object:" ) )
                        className = cimTypeQualifier.Substring( 7 );

                }
                return className;
            }
        }

        /// <summary>
        /// Joins items as quoted, comma-separated text; for example, items 1 and 2 become "1","2"
        /// once TrimEnd removes the single trailing comma. A null or empty list gives an empty
        /// string.
        /// </summary>
        static string ToString( List<string> strings )
        {
            if ( strings != null && strings.Count > 0 )
            {
                var sb = new StringBuilder( );
                foreach ( var item in strings )
                {
                    sb.AppendFormat( "\"{0}\",", item );
                }

                return sb.ToString( ).TrimEnd( new char[] { ',' } );
            }
            return string.Empty;
        }

        /// <summary>
        /// First tries a direct string-array cast. If that throws, it converts each element of any
        /// array with ToString, so numeric arrays also work. A missing qualifier, or both attempts
        /// throwing, yields an empty list.
        /// </summary>
        public List<string> GetValueMap()
        {
            QualifierDataWrapper valueMap = Qualifiers.Find( "ValueMap" );
            if ( valueMap != null && valueMap.Value != null )
            {
                try
                {
                    return new List<string>((string[])valueMap.Value);
                }
                catch
                { }
                try
                {
                    var result = new List<string>();
                    Array arr = (Array)valueMap.Value;
                    foreach ( var item in arr )
                    {
                        result.Add( item.ToString( ) );
                    }
                    return result;
                }
                catch
                { }
            }
            return new List<string>();
        }

      
        
        [Browsable( true )]
        public string ValueMap
        {
            get
            {
                // Display text for the property grid, built from GetValueMap through the quoting
                // helper above.
                return ToString( GetValueMap( ) );
            }
        }

        /// <summary>
        /// Unlike GetValueMap there is no fallback: the qualifier value must be a string array, or
        /// the cast throws to the caller.
        /// </summary>
        public List<string> GetValues( )
        {
            QualifierDataWrapper values = Qualifiers.Find( "Values" );
            if ( values != null && values.Value != null )
                return new List<string>((string[])values.Value);
            return new List<string>();
        }

        [Browsable( true )]
        public string Values
        {
            get
            {
                return ToString( GetValues( ) );
            }
        }

        /// <summary>
        /// Same string-array rule as GetValues; an absent or null BitMap qualifier gives an empty
        /// list.
        /// </summary>
        public List<string> GetBitMap( )
        {
            QualifierDataWrapper bitmap = Qualifiers.Find( "BitMap" );
            if ( bitmap != null && bitmap.Value != null )
                return new List<string>( (string[])bitmap.Value );
            return new List<string>( );
        }

        [Browsable( true )]
        public string BitMap
        {
            get
            {
                return ToString( GetBitMap( ) );
            }
        }

        /// <summary>
        /// Same string-array rule again; BitValues text is rendered by the BitValues property
        /// below.
        /// </summary>
        public List<string> GetBitValues( )
        {
            QualifierDataWrapper bitValues = Qualifiers.Find( "BitValues" );
            if ( bitValues != null && bitValues.Value != null )
            {
                return new List<string>( (string[])bitValues.Value );
            }
            return new List<string>( );
        }

        [Browsable( true )]
        public string BitValues
        {
            get
            {
                return ToString( GetBitValues( ) );
            }
        }

    }
}
