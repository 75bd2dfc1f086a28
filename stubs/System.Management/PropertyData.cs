// Stand-in for the framework's System.Management (WMI), for running this program off Windows.
// Properties, qualifiers and methods of a management object, and their collections.
using System.Collections.Generic;

namespace System.Management
{
    public class PropertyData
    {
        object value;

        internal PropertyData( string name, string origin, CimType type, bool isArray, bool isLocal, object value, QualifierDataCollection qualifiers )
        {
            Name = name;
            Origin = origin;
            Type = type;
            IsArray = isArray;
            IsLocal = isLocal;
            this.value = value;
            Qualifiers = qualifiers;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The class that first declares the property.
        /// </summary>
        public string Origin { get; private set; }

        public CimType Type { get; private set; }

        public bool IsArray { get; private set; }

        public bool IsLocal { get; private set; }

        public QualifierDataCollection Qualifiers { get; private set; }

        /// <summary>
        /// A value set here is converted to the property's type, as WMI does.
        /// </summary>
        public object Value
        {
            get { return value; }
            set
            {
                try
                {
                    this.value = Cim.ToCim( value, Type, IsArray );
                }
                catch ( Exception e )
                {
                    throw new ManagementException( "Type mismatch ", e );
                }
            }
        }

        /// <summary>
        /// The class a reference or embedded object names.
        /// </summary>
        internal string ClassName;
    }

    /// <summary>
    /// Unlike the System.Management class, which implements ICollection and IEnumerable with Count,
    /// CopyTo, Add and Remove, this stub has only the name indexer and a GetEnumerator for foreach,
    /// so LINQ cannot query it and its enumerator has no Reset.
    /// </summary>
    public class PropertyDataCollection
    {
        internal readonly List<PropertyData> items = new List<PropertyData>();


        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData result = Find( propertyName );
                if ( result == null )
                    throw new ManagementException( "Not found " );
                return result;
            }
        }

        internal PropertyData Find( string name )
        {
            return items.Find( p => string.Equals( p.Name, name, StringComparison.OrdinalIgnoreCase ) );
        }

        public PropertyDataEnumerator GetEnumerator()
        {
            return new PropertyDataEnumerator( items );
        }

        public class PropertyDataEnumerator
        {
            readonly List<PropertyData> items;
            int index = -1;

            internal PropertyDataEnumerator( List<PropertyData> items )
            {
                this.items = items;
            }

            public PropertyData Current { get { return items[index]; } }

            public bool MoveNext()
            {
                return ++index < items.Count;
            }
        }
    }

    public class QualifierData
    {
        internal QualifierData( string name, object value, bool isLocal, QualifierDecl flavors )
        {
            Name = name;
            Value = value;
            IsLocal = isLocal;
            IsAmended = flavors.Amended;
            IsOverridable = !flavors.DisableOverride;
            PropagatesToInstance = flavors.ToInstance;
            PropagatesToSubclass = flavors.ToSubclass;
        }

        public string Name { get; private set; }

        public object Value { get; set; }

        public bool IsAmended { get; private set; }

        public bool IsLocal { get; private set; }

        public bool IsOverridable { get; private set; }

        public bool PropagatesToInstance { get; private set; }

        public bool PropagatesToSubclass { get; private set; }
    }

    /// <summary>
    /// This stub also lacks the Count, Add and Remove members and the ICollection and IEnumerable
    /// interfaces of the System.Management qualifier collection.
    /// </summary>
    public class QualifierDataCollection
    {
        internal readonly List<QualifierData> items = new List<QualifierData>();


        public QualifierData this[string qualifierName]
        {
            get
            {
                QualifierData result = Find( qualifierName );
                if ( result == null )
                    throw new ManagementException( "Not found " );
                return result;
            }
        }

        internal QualifierData Find( string name )
        {
            return items.Find( q => string.Equals( q.Name, name, StringComparison.OrdinalIgnoreCase ) );
        }

        /// <summary>
        /// Sets a qualifier's value, adding it as a local one that propagates when it is new.
        /// </summary>
        internal void Set( string name, object value )
        {
            QualifierData qualifier = Find( name );
            if ( qualifier == null )
                items.Add( new QualifierData( name, value, true, new QualifierDecl { ToInstance = true, ToSubclass = true } ) );
            else
                qualifier.Value = value;
        }

        public QualifierDataEnumerator GetEnumerator()
        {
            return new QualifierDataEnumerator( items );
        }

        public class QualifierDataEnumerator
        {
            readonly List<QualifierData> items;
            int index = -1;

            internal QualifierDataEnumerator( List<QualifierData> items )
            {
                this.items = items;
            }

            public QualifierData Current { get { return items[index]; } }

            public bool MoveNext()
            {
                return ++index < items.Count;
            }
        }
    }

    public class MethodData
    {
        internal MethodDecl Decl;

        public string Name { get; internal set; }

        public string Origin { get; internal set; }

        /// <summary>
        /// The [in] parameters as properties; null when the method takes none.
        /// </summary>
        public ManagementBaseObject InParameters { get; internal set; }

        /// <summary>
        /// The [out] parameters and ReturnValue as properties; null when there are none.
        /// </summary>
        public ManagementBaseObject OutParameters { get; internal set; }

        public QualifierDataCollection Qualifiers { get; internal set; }
    }

    /// <summary>
    /// The System.Management method collection has a method-name indexer, Count, Add and Remove,
    /// but this stub has none of them, so a method is found only by enumerating.
    /// </summary>
    public class MethodDataCollection
    {
        internal readonly List<MethodData> items = new List<MethodData>();


        public MethodDataEnumerator GetEnumerator()
        {
            return new MethodDataEnumerator( items );
        }

        public class MethodDataEnumerator
        {
            readonly List<MethodData> items;
            int index = -1;

            internal MethodDataEnumerator( List<MethodData> items )
            {
                this.items = items;
            }

            public MethodData Current { get { return items[index]; } }

            public bool MoveNext()
            {
                return ++index < items.Count;
            }
        }
    }
}
