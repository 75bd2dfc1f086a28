// Stand-in for the framework's System.Management (WMI), for running this program off Windows.
// Classes and instances, read from the repository: inherited properties, qualifiers that pass
// down by their flavors, system properties, methods, and the class's relations.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;

namespace System.Management
{
    public class ManagementBaseObject : IDisposable
    {
        internal PropertyDataCollection properties = new PropertyDataCollection();
        internal PropertyDataCollection systemProperties = new PropertyDataCollection();
        internal QualifierDataCollection qualifiers = new QualifierDataCollection();
        internal MethodDataCollection methods = new MethodDataCollection();
        internal ClassDecl classDecl;
        internal bool isClass;

        internal ManagementBaseObject()
        {
        }

        /// <summary>
        /// An object named by a path is read from its scope on first use.
        /// </summary>
        internal virtual void Bind()
        {
        }

        public PropertyDataCollection Properties { get { Bind(); return properties; } }

        public PropertyDataCollection SystemProperties { get { Bind(); return systemProperties; } }

        public QualifierDataCollection Qualifiers { get { Bind(); return qualifiers; } }

        public ManagementPath ClassPath
        {
            get
            {
                var path = new ManagementPath();
                if ( SystemValue( "__NAMESPACE" ) != null )
                    path.NamespacePath = @"\\" + SystemValue( "__SERVER" ) + "\\" + SystemValue( "__NAMESPACE" );
                path.ClassName = (string)SystemValue( "__CLASS" );
                return path;
            }
        }

        internal object SystemValue( string name )
        {
            PropertyData property = SystemProperties.Find( name );
            return property == null ? null : property.Value;
        }

        /// <summary>
        /// Properties and system properties, by name without regard to case.
        /// </summary>
        public object this[string propertyName]
        {
            get { return GetPropertyValue( propertyName ); }
            set { SetPropertyValue( propertyName, value ); }
        }

        public object GetPropertyValue( string propertyName )
        {
            return ( Properties.Find( propertyName ) ?? systemProperties[propertyName] ).Value;
        }

        public void SetPropertyValue( string propertyName, object propertyValue )
        {
            Properties[propertyName].Value = propertyValue;
        }

        public object GetQualifierValue( string qualifierName )
        {
            return Qualifiers[qualifierName].Value;
        }

        public void SetQualifierValue( string qualifierName, object qualifierValue )
        {
            Qualifiers.Set( qualifierName, qualifierValue );
        }

        public object GetPropertyQualifierValue( string propertyName, string qualifierName )
        {
            return Properties[propertyName].Qualifiers[qualifierName].Value;
        }

        public void SetPropertyQualifierValue( string propertyName, string qualifierName, object qualifierValue )
        {
            Properties[propertyName].Qualifiers.Set( qualifierName, qualifierValue );
        }

        /// <summary>
        /// The object as MOF: a class with its own qualifiers, properties and methods, an instance
        /// with its values.
        /// </summary>
        public string GetText( TextFormat format )
        {
            // Only MOF is written here; the framework's GetText also returns the CimDtd20 and
            // WmiDtd20 XML forms.
            if ( format != TextFormat.Mof )
                throw new NotSupportedException( "Only MOF text is written." );
            return Objects.Mof( this );
        }

        /// <summary>
        /// Does nothing in this stub; the framework's Dispose releases the underlying WMI object.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        ManagementPath path;
        ManagementScope scope;
        bool bound;

        public ManagementObject() : this( null, null )
        {
        }

        internal ManagementObject( ManagementScope scope, ManagementPath path )
        {
            this.scope = scope;
            this.path = path ?? new ManagementPath();
        }

        public ManagementPath Path { get { return path; } set { path = value; bound = false; } }

        public ManagementScope Scope
        {
            get { return scope ?? ( scope = new ManagementScope() ); }
            // As in WMI, the object keeps a copy of the scope it is given.
            set { scope = value == null ? null : new ManagementScope( value.Path.Clone(), value.Options ); bound = false; }
        }

        public void Get()
        {
            bound = false;
            Bind();
        }

        /// <summary>
        /// Marks an object built from the repository as read, under its own path.
        /// </summary>
        internal void Loaded( ManagementPath loadedPath )
        {
            path = loadedPath;
            bound = true;
        }

        internal override void Bind()
        {
            if ( bound || path.ClassName.Length == 0 )
                return;
            if ( path.Namespace.Length > 0 )
                scope = new ManagementScope( path.NamespacePath, Scope.Options );
            NamespaceDecl ns = Scope.Namespace;
            ClassDecl cls = ns.FindClass( path.ClassName );
            if ( cls == null )
                throw new ManagementException( "Not found " );
            if ( path.IsInstance )
            {
                ManagementObject instance = Objects.Instances( Scope, cls ).FirstOrDefault( i => Objects.SameKeys( i.path, path ) );
                if ( instance == null )
                    throw new ManagementException( "Not found " );
                Objects.Copy( instance, this );
            }
            else
                Objects.FillClass( this, cls, ns );
            bound = true;
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass() : base( null, null )
        {
        }

        public ManagementClass( ManagementPath path ) : base( null, path )
        {
        }

        public ManagementClass( string path ) : base( null, new ManagementPath( path ) )
        {
        }

        /// <summary>
        /// The ObjectGetOptions argument is dropped by this and the other constructors here that
        /// take one, whereas the framework's ManagementClass keeps it and uses it when the class is
        /// fetched.
        /// </summary>
        public ManagementClass( ManagementPath path, ObjectGetOptions options ) : base( null, path )
        {
        }

        public ManagementClass( string path, ObjectGetOptions options ) : base( null, new ManagementPath( path ) )
        {
        }

        public ManagementClass( ManagementScope scope, ManagementPath path, ObjectGetOptions options ) : base( scope, path )
        {
        }

        public ManagementClass( string scope, string path, ObjectGetOptions options )
            : base( new ManagementScope( scope ), new ManagementPath( path ) )
        {
        }

        /// <summary>
        /// The ancestors, nearest first.
        /// </summary>
        public StringCollection Derivation
        {
            get
            {
                var result = new StringCollection();
                result.AddRange( (string[])SystemValue( "__DERIVATION" ) );
                return result;
            }
        }

        public MethodDataCollection Methods { get { Bind(); return methods; } }

        /// <summary>
        /// A new, unsaved instance holding the class's default values.
        /// </summary>
        public ManagementObject CreateInstance()
        {
            Bind();
            var result = new ManagementObject( Scope, null );
            Objects.FillInstance( result, classDecl, new Dictionary<string, object>(), null );
            return result;
        }

        /// <summary>
        /// A new, unsaved subclass.
        /// </summary>
        public ManagementClass Derive( string newClassName )
        {
            Bind();
            var result = new ManagementClass( Scope, null, null );
            Objects.FillClass( result, new ClassDecl { Name = newClassName, SuperClass = classDecl.Name, Namespace = classDecl.Namespace }, null );
            return result;
        }

        /// <summary>
        /// The instances of this class and of its subclasses.
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            return GetInstances( null );
        }

        /// <summary>
        /// The options are ignored, so every call enumerates as GetInstances() does; the
        /// framework's method passes its EnumerationOptions on to WMI.
        /// </summary>
        public ManagementObjectCollection GetInstances( EnumerationOptions options )
        {
            Bind();
            ClassDecl cls = classDecl;
            ManagementScope scope = Scope;
            return new ManagementObjectCollection( () => Objects.Instances( scope, cls ).Cast<ManagementBaseObject>() );
        }

        /// <summary>
        /// The direct subclasses.
        /// </summary>
        public ManagementObjectCollection GetSubclasses()
        {
            Bind();
            ClassDecl cls = classDecl;
            ManagementScope scope = Scope;
            return new ManagementObjectCollection( () => cls.Namespace.Classes
                .Where( c => string.Equals( c.SuperClass, cls.Name, StringComparison.OrdinalIgnoreCase ) )
                .Select( c => (ManagementBaseObject)Objects.Class( scope, c ) ) );
        }

        /// <summary>
        /// For each association with a ref to this class or an ancestor, the classes its other
        /// refs name.
        /// </summary>
        public ManagementObjectCollection GetRelatedClasses()
        {
            return Relations( true );
        }

        /// <summary>
        /// The associations with a ref to this class or an ancestor.
        /// </summary>
        public ManagementObjectCollection GetRelationshipClasses()
        {
            return Relations( false );
        }

        ManagementObjectCollection Relations( bool related )
        {
            Bind();
            ClassDecl cls = classDecl;
            ManagementScope scope = Scope;
            return new ManagementObjectCollection( () =>
            {
                var self = new HashSet<string>( cls.Chain().Select( c => c.Name ), StringComparer.OrdinalIgnoreCase );
                var result = new List<ClassDecl>();
                foreach ( ClassDecl association in cls.Namespace.Classes )
                {
                    ManagementClass probe = Objects.Class( scope, association );
                    if ( !Objects.Flag( probe.qualifiers, "Association" ) )
                        continue;
                    List<PropertyData> refs = probe.properties.items.Where( p => p.Type == CimType.Reference ).ToList();
                    foreach ( PropertyData end in refs.Where( r => r.ClassName != null && self.Contains( r.ClassName ) ) )
                    {
                        if ( !related )
                            result.Add( association );
                        else
                            result.AddRange( refs.Where( r => r != end && r.ClassName != null )
                                .Select( r => cls.Namespace.FindClass( r.ClassName ) ).Where( c => c != null ) );
                    }
                }
                return result.Distinct().Select( c => (ManagementBaseObject)Objects.Class( scope, c ) );
            } );
        }
    }

    /// <summary>
    /// Builds objects from the repository's declarations.
    /// </summary>
    internal static class Objects
    {
        public static ManagementClass Class( ManagementScope scope, ClassDecl cls )
        {
            var result = new ManagementClass( scope, null, null );
            FillClass( result, cls, cls.Namespace );
            result.Loaded( new ManagementPath( (string)result.SystemValue( "__PATH" ) ) );
            return result;
        }

        public static IEnumerable<ManagementObject> Instances( ManagementScope scope, ClassDecl cls )
        {
            foreach ( InstanceDecl instance in cls.Namespace.Instances.Where( i => i.Class.DescendsFrom( cls ) ).ToList() )
            {
                var result = new ManagementObject( scope, null );
                FillInstance( result, instance.Class, instance.Values, cls.Namespace );
                result.Loaded( new ManagementPath( (string)result.SystemValue( "__PATH" ) ) );
                yield return result;
            }
        }

        public static void Copy( ManagementBaseObject from, ManagementBaseObject to )
        {
            to.properties = from.properties;
            to.systemProperties = from.systemProperties;
            to.qualifiers = from.qualifiers;
            to.methods = from.methods;
            to.classDecl = from.classDecl;
            to.isClass = from.isClass;
        }

        /// <summary>
        /// The same instance: equal key values, or both the singleton.
        /// </summary>
        public static bool SameKeys( ManagementPath found, ManagementPath wanted )
        {
            if ( found.IsSingleton || wanted.IsSingleton )
                return found.IsSingleton && wanted.IsSingleton;
            var keys = found.Keys.ToList();
            var wantedKeys = wanted.Keys.ToList();
            return keys.Count == wantedKeys.Count && wantedKeys.All( w => keys.Any( k =>
                ( w.Key.Length == 0 || string.Equals( k.Key, w.Key, StringComparison.OrdinalIgnoreCase ) )
                && string.Equals( k.Value, w.Value, StringComparison.OrdinalIgnoreCase ) ) );
        }

        public static bool Flag( QualifierDataCollection qualifiers, string name )
        {
            QualifierData qualifier = qualifiers.Find( name );
            return qualifier != null && qualifier.Value is bool && (bool)qualifier.Value;
        }

        /// <summary>
        /// Qualifiers in effect after a chain of declarations, root first, the last one the
        /// object's own: a qualifier passes down from an ancestor only with ToSubclass, to an
        /// instance only with ToInstance, and a nearer declaration replaces it. CIMTYPE comes
        /// first.
        /// </summary>
        static QualifierDataCollection Effective( List<List<QualifierDecl>> levels, bool forInstance, string cimType, bool localType )
        {
            var effective = new List<QualifierDecl>();
            for ( int i = 0; i < levels.Count; i++ )
            {
                if ( i > 0 )
                    effective.RemoveAll( q => !q.ToSubclass );
                foreach ( QualifierDecl q in levels[i] )
                {
                    effective.RemoveAll( e => string.Equals( e.Name, q.Name, StringComparison.OrdinalIgnoreCase ) );
                    effective.Add( q );
                }
            }
            var result = new QualifierDataCollection();
            if ( cimType != null )
                result.items.Add( new QualifierData( "CIMTYPE", cimType, localType && !forInstance, new QualifierDecl { ToInstance = true, ToSubclass = true } ) );
            List<QualifierDecl> own = levels[levels.Count - 1];
            foreach ( QualifierDecl q in effective )
            {
                if ( !forInstance || q.ToInstance )
                    result.items.Add( new QualifierData( q.Name, q.Value, !forInstance && own.Contains( q ), q ) );
            }
            return result;
        }

        /// <summary>
        /// The declarations of a member along the chain, root first, ending with the class's own
        /// (empty where it declares none).
        /// </summary>
        static List<List<QualifierDecl>> Levels<T>( List<ClassDecl> rootFirst, ClassDecl cls, Func<ClassDecl, T> find, Func<T, List<QualifierDecl>> qualifiers ) where T : class
        {
            var levels = rootFirst.Where( c => c != cls ).Select( find ).Where( d => d != null ).Select( qualifiers ).ToList();
            T own = find( cls );
            levels.Add( own == null ? new List<QualifierDecl>() : qualifiers( own ) );
            return levels;
        }

        static T Find<T>( List<T> members, Func<T, string> name, string wanted ) where T : class
        {
            return members.FirstOrDefault( m => string.Equals( name( m ), wanted, StringComparison.OrdinalIgnoreCase ) );
        }

        static void Fill( ManagementBaseObject target, ClassDecl cls, bool isClass, IDictionary<string, object> values, NamespaceDecl savedIn )
        {
            List<ClassDecl> rootFirst = cls.Chain();
            rootFirst.Reverse();
            target.classDecl = cls;
            target.isClass = isClass;
            target.properties = new PropertyDataCollection();
            target.methods = new MethodDataCollection();
            var keys = new List<PropertyData>();
            foreach ( string name in rootFirst.SelectMany( c => c.Properties ).Select( p => p.Name ).Distinct( StringComparer.OrdinalIgnoreCase ) )
            {
                List<PropertyDecl> decls = rootFirst.Select( c => Find( c.Properties, p => p.Name, name ) ).Where( p => p != null ).ToList();
                PropertyDecl last = decls[decls.Count - 1];
                string origin = rootFirst.First( c => Find( c.Properties, p => p.Name, name ) != null ).Name;
                bool isLocal = origin == cls.Name;
                var levels = Levels( rootFirst, cls, c => Find( c.Properties, p => p.Name, name ), p => p.Qualifiers );
                object value = decls.Select( d => d.Value ).LastOrDefault( v => v != null );
                if ( values != null && values.ContainsKey( name ) )
                    value = values[name];
                var property = new PropertyData( decls[0].Name, origin, last.Type, last.IsArray, isLocal && isClass, value,
                    Effective( levels, !isClass, Cim.TypeName( last.Type, last.ClassName ), isLocal ) );
                property.ClassName = last.ClassName;
                target.properties.items.Add( property );
                // A class keeps its ancestors' keys, whatever the flavor of their key qualifier.
                if ( decls.Any( d => true.Equals( ( Find( d.Qualifiers, q => q.Name, "key" ) ?? new QualifierDecl() ).Value ) ) )
                    keys.Add( property );
            }
            target.qualifiers = Effective( rootFirst.Select( c => c.Qualifiers ).ToList(), !isClass, null, false );
            if ( isClass )
            {
                foreach ( string name in rootFirst.SelectMany( c => c.Methods ).Select( m => m.Name ).Distinct( StringComparer.OrdinalIgnoreCase ) )
                {
                    MethodDecl last = rootFirst.Select( c => Find( c.Methods, m => m.Name, name ) ).Last( m => m != null );
                    var levels = Levels( rootFirst, cls, c => Find( c.Methods, m => m.Name, name ), m => m.Qualifiers );
                    var outs = last.Parameters.Where( p => Find( p.Qualifiers, q => q.Name, "out" ) != null ).ToList();
                    if ( last.ReturnType != CimType.None )
                        outs.Add( new PropertyDecl { Name = "ReturnValue", Type = last.ReturnType, Qualifiers = { new QualifierDecl { Name = "out", Value = true } } } );
                    target.methods.items.Add( new MethodData
                    {
                        Decl = last,
                        Name = last.Name,
                        Origin = rootFirst.First( c => Find( c.Methods, m => m.Name, name ) != null ).Name,
                        Qualifiers = Effective( levels, false, null, false ),
                        InParameters = Parameters( last.Parameters.Where( p => Find( p.Qualifiers, q => q.Name, "in" ) != null ) ),
                        OutParameters = Parameters( outs ),
                    } );
                }
            }

            string relativePath = cls.Name;
            if ( !isClass )
            {
                if ( Flag( Effective( rootFirst.Select( c => c.Qualifiers ).ToList(), false, null, false ), "Singleton" ) )
                    relativePath = cls.Name + "=@";
                else if ( keys.Count > 0 && keys.All( k => k.Value != null ) )
                    relativePath = cls.Name + "." + string.Join( ",", keys.OrderBy( k => k.Name, StringComparer.OrdinalIgnoreCase )
                        .Select( k => k.Name + "=" + Cim.Format( k.Value ) ) );
                else
                    relativePath = null;
                if ( savedIn == null )
                    relativePath = null;
            }
            string[] derivation = rootFirst.Select( c => c.Name ).Reverse().Skip( 1 ).ToArray();
            SetSystem( target, isClass ? 1 : 2, cls.Name, cls.SuperClass, rootFirst[0].Name, relativePath, derivation, savedIn );
        }

        static void SetSystem( ManagementBaseObject target, int genus, string className, string superClass, string dynasty, string relativePath, string[] derivation, NamespaceDecl savedIn )
        {
            // __SERVER is always this machine's name, whatever server the scope path names, while
            // the framework's objects report the computer that returned them.
            string server = savedIn == null ? null : Environment.MachineName;
            string path = savedIn == null || relativePath == null ? null : @"\\" + server + "\\" + savedIn.Path + ":" + relativePath;
            var system = new PropertyDataCollection();
            Action<string, CimType, bool, object> add = ( name, type, isArray, value ) =>
                system.items.Add( new PropertyData( name, "___SYSTEM", type, isArray, false, value, new QualifierDataCollection() ) );
            add( "__GENUS", CimType.SInt32, false, genus );
            add( "__CLASS", CimType.String, false, className );
            add( "__SUPERCLASS", CimType.String, false, superClass );
            add( "__DYNASTY", CimType.String, false, dynasty );
            add( "__RELPATH", CimType.String, false, relativePath );
            add( "__PROPERTY_COUNT", CimType.SInt32, false, target.properties.items.Count );
            add( "__DERIVATION", CimType.String, true, derivation );
            add( "__SERVER", CimType.String, false, server );
            add( "__NAMESPACE", CimType.String, false, savedIn == null ? null : savedIn.Path );
            add( "__PATH", CimType.String, false, path );
            target.systemProperties = system;
        }

        static ManagementBaseObject Parameters( IEnumerable<PropertyDecl> parameters )
        {
            var result = new ManagementBaseObject { isClass = true };
            foreach ( PropertyDecl p in parameters )
            {
                var property = new PropertyData( p.Name, "__PARAMETERS", p.Type, p.IsArray, true, p.Value,
                    Effective( new List<List<QualifierDecl>> { p.Qualifiers }, false, Cim.TypeName( p.Type, p.ClassName ), true ) );
                property.ClassName = p.ClassName;
                result.properties.items.Add( property );
            }
            if ( result.properties.items.Count == 0 )
                return null;
            SetSystem( result, 1, "__PARAMETERS", null, "__PARAMETERS", "__PARAMETERS", new string[0], null );
            return result;
        }

        public static void FillClass( ManagementBaseObject target, ClassDecl cls, NamespaceDecl savedIn )
        {
            Fill( target, cls, true, null, savedIn );
        }

        public static void FillInstance( ManagementBaseObject target, ClassDecl cls, IDictionary<string, object> values, NamespaceDecl savedIn )
        {
            Fill( target, cls, false, values, savedIn );
        }

        static string Qualifiers( IEnumerable<QualifierData> qualifiers )
        {
            var text = qualifiers.Where( q => q.IsLocal && q.Name != "CIMTYPE" ).Select( q =>
            {
                string flavors = ( q.PropagatesToSubclass ? " ToSubclass" : "" ) + ( q.PropagatesToInstance ? " ToInstance" : "" )
                    + ( q.IsOverridable ? "" : " DisableOverride" ) + ( q.IsAmended ? " Amended" : "" );
                string value = true.Equals( q.Value ) ? "" : q.Value is Array ? Cim.Format( q.Value ) : "(" + Cim.Format( q.Value ) + ")";
                return q.Name + value + ( flavors.Length > 0 ? " :" + flavors : "" );
            } ).ToList();
            return text.Count == 0 ? "" : "[" + string.Join( ", ", text ) + "] ";
        }

        static string Type( CimType type, string className )
        {
            if ( type == CimType.Reference )
                return className + " ref";
            return type == CimType.Object && className != null ? className : Cim.TypeName( type, null );
        }

        public static string Mof( ManagementBaseObject target )
        {
            var sb = new StringBuilder();
            string className = (string)target.SystemValue( "__CLASS" );
            if ( !target.isClass )
            {
                sb.Append( "instance of " + className + "\n{\n" );
                foreach ( PropertyData p in target.properties.items.Where( p => p.Value != null ) )
                    sb.Append( "\t" + p.Name + " = " + Cim.Format( p.Value ) + ";\n" );
                return sb.Append( "};\n" ).ToString();
            }
            string superClass = (string)target.SystemValue( "__SUPERCLASS" );
            sb.Append( Qualifiers( target.qualifiers.items ).TrimEnd() );
            sb.Append( ( sb.Length > 0 ? "\n" : "" ) + "class " + className + ( superClass != null ? " : " + superClass : "" ) + "\n{\n" );
            foreach ( PropertyData p in target.properties.items.Where( p => p.IsLocal ) )
                sb.Append( "\t" + Qualifiers( p.Qualifiers.items ) + Type( p.Type, p.ClassName ) + " " + p.Name + ( p.IsArray ? "[]" : "" )
                    + ( p.Value != null ? " = " + Cim.Format( p.Value ) : "" ) + ";\n" );
            foreach ( MethodData m in target.methods.items.Where( m => m.Origin == className ) )
            {
                var parameters = m.Decl.Parameters.Select( p => Qualifiers( Effective( new List<List<QualifierDecl>> { p.Qualifiers }, false, null, true ).items )
                    + Type( p.Type, p.ClassName ) + " " + p.Name + ( p.IsArray ? "[]" : "" ) );
                sb.Append( "\t" + Qualifiers( m.Qualifiers.items ) + Type( m.Decl.ReturnType, m.Decl.ClassName ) + " " + m.Name
                    + "(" + string.Join( ", ", parameters ) + ");\n" );
            }
            return sb.Append( "};\n" ).ToString();
        }
    }
}
