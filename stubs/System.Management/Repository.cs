// Stand-in for the framework's System.Management (WMI), for running this program off Windows.
// The repository: namespaces, classes and instances compiled from MOF files into memory, read
// from the file or folder in the WMI_REPOSITORY environment variable, else from the folder
// "repository" that the build copies beside this assembly, in the program's folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace System.Management
{
    internal class QualifierDecl
    {
        public string Name;
        public object Value;
        public bool ToSubclass;
        public bool ToInstance;
        public bool Amended;
        public bool DisableOverride;
    }

    internal class PropertyDecl
    {
        public string Name;
        public CimType Type;
        public bool IsArray;
        public string ClassName;
        public object Value;
        public List<QualifierDecl> Qualifiers = new List<QualifierDecl>();
    }

    internal class MethodDecl
    {
        public string Name;
        public CimType ReturnType;
        public string ClassName;
        public List<PropertyDecl> Parameters = new List<PropertyDecl>();
        public List<QualifierDecl> Qualifiers = new List<QualifierDecl>();
    }

    internal class ClassDecl
    {
        public string Name;
        public string SuperClass;
        public NamespaceDecl Namespace;
        public List<QualifierDecl> Qualifiers = new List<QualifierDecl>();
        public List<PropertyDecl> Properties = new List<PropertyDecl>();
        public List<MethodDecl> Methods = new List<MethodDecl>();

        /// <summary>
        /// This class first, then its ancestors, nearest first.
        /// </summary>
        public List<ClassDecl> Chain()
        {
            var result = new List<ClassDecl>();
            for ( ClassDecl c = this; c != null; c = c.SuperClass == null ? null : Namespace.FindClass( c.SuperClass ) )
                result.Add( c );
            return result;
        }

        public bool DescendsFrom( ClassDecl other )
        {
            return Chain().Contains( other );
        }
    }

    internal class InstanceDecl
    {
        public ClassDecl Class;
        public Dictionary<string, object> Values = new Dictionary<string, object>( StringComparer.OrdinalIgnoreCase );
    }

    internal class NamespaceDecl
    {
        public string Path;
        public List<ClassDecl> Classes = new List<ClassDecl>();
        public List<InstanceDecl> Instances = new List<InstanceDecl>();

        public ClassDecl FindClass( string name )
        {
            return Classes.FirstOrDefault( c => string.Equals( c.Name, name, StringComparison.OrdinalIgnoreCase ) );
        }
    }

    internal class Repository
    {
        static Repository current;
        static readonly object sync = new object();
        readonly Dictionary<string, NamespaceDecl> namespaces = new Dictionary<string, NamespaceDecl>( StringComparer.OrdinalIgnoreCase );

        /// <summary>
        /// Loaded on first use, once per process.
        /// </summary>
        public static Repository Current
        {
            get
            {
                lock ( sync )
                {
                    if ( current == null )
                        current = Load( Location() );
                    return current;
                }
            }
        }

        static string Location()
        {
            string setting = Environment.GetEnvironmentVariable( "WMI_REPOSITORY" );
            if ( !string.IsNullOrEmpty( setting ) )
                return setting;
            return System.IO.Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "repository" );
        }

        public static Repository Load( string location )
        {
            var repository = new Repository();
            repository.GetOrCreate( "ROOT" );
            string[] files;
            if ( Directory.Exists( location ) )
            {
                files = Directory.GetFiles( location, "*.mof" );
                Array.Sort( files, StringComparer.Ordinal );
            }
            else if ( File.Exists( location ) )
                files = new[] { location };
            else
                throw new FileNotFoundException( "The WMI repository (WMI_REPOSITORY) was not found: " + location, location );
            foreach ( string file in files )
                new MofCompiler( repository, File.ReadAllText( file ), System.IO.Path.GetFileName( file ) ).Compile();
            return repository;
        }

        public NamespaceDecl Find( string path )
        {
            NamespaceDecl result;
            namespaces.TryGetValue( Normalize( path ), out result );
            return result;
        }

        static string Normalize( string path )
        {
            return string.Join( "\\", path.Split( new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries ) );
        }

        /// <summary>
        /// Creates the namespace and its parents; each namespace holds the class __NAMESPACE, whose
        /// instances in the parent name its children.
        /// </summary>
        public NamespaceDecl GetOrCreate( string path )
        {
            string[] parts = Normalize( path ).Split( '\\' );
            NamespaceDecl parent = null;
            for ( int i = 1; i <= parts.Length; i++ )
            {
                string name = string.Join( "\\", parts, 0, i );
                NamespaceDecl ns = Find( name );
                if ( ns == null )
                {
                    ns = new NamespaceDecl { Path = name };
                    var nsClass = new ClassDecl { Name = "__NAMESPACE", Namespace = ns };
                    var key = new PropertyDecl { Name = "Name", Type = CimType.String };
                    key.Qualifiers.Add( new QualifierDecl { Name = "key", Value = true, ToSubclass = true, ToInstance = true } );
                    nsClass.Properties.Add( key );
                    ns.Classes.Add( nsClass );
                    namespaces.Add( name, ns );
                    if ( parent != null )
                    {
                        var instance = new InstanceDecl { Class = parent.FindClass( "__NAMESPACE" ) };
                        instance.Values["Name"] = parts[i - 1];
                        parent.Instances.Add( instance );
                    }
                }
                parent = ns;
            }
            return parent;
        }
    }

    /// <summary>
    /// Compiles the MOF subset this program's repositories use: #pragma namespace, qualifier lists
    /// with flavors, class declarations with properties, refs, embedded objects and methods, and
    /// instance declarations.
    /// </summary>
    internal class MofCompiler
    {
        enum Kind { Word, String, Number, Char, Symbol, End }

        class Token
        {
            public Kind Kind;
            public string Text;
            public int Line;
        }

        readonly Repository repository;
        readonly string file;
        readonly List<Token> tokens;
        int pos;
        NamespaceDecl ns;

        public MofCompiler( Repository repository, string text, string file )
        {
            this.repository = repository;
            this.file = file;
            tokens = Tokenize( text );
        }

        Exception Error( string message )
        {
            return new FormatException( string.Format( "{0}({1}): {2}", file, tokens[pos].Line, message ) );
        }

        List<Token> Tokenize( string text )
        {
            var result = new List<Token>();
            int line = 1, i = 0;
            while ( true )
            {
                while ( i < text.Length )
                {
                    if ( text[i] == '\n' )
                        line++;
                    if ( char.IsWhiteSpace( text[i] ) )
                        i++;
                    else if ( string.CompareOrdinal( text, i, "//", 0, 2 ) == 0 )
                        while ( i < text.Length && text[i] != '\n' ) i++;
                    else if ( string.CompareOrdinal( text, i, "/*", 0, 2 ) == 0 )
                    {
                        int end = text.IndexOf( "*/", i + 2, StringComparison.Ordinal );
                        end = end < 0 ? text.Length : end + 2;
                        line += text.Substring( i, end - i ).Count( c => c == '\n' );
                        i = end;
                    }
                    else
                        break;
                }
                if ( i >= text.Length )
                {
                    result.Add( new Token { Kind = Kind.End, Text = "", Line = line } );
                    return result;
                }
                char ch = text[i];
                var token = new Token { Line = line };
                if ( ch == '"' || ch == '\'' )
                {
                    var sb = new StringBuilder();
                    for ( i++; i < text.Length && text[i] != ch; i++ )
                    {
                        if ( text[i] == '\\' && i + 1 < text.Length )
                        {
                            // MOF also defines \b, \f and \x hex escapes, but here each gives its
                            // bare letter, so "\x41" yields the text x41.
                            char e = text[++i];
                            sb.Append( e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == '0' ? '\0' : e );
                        }
                        else
                            sb.Append( text[i] );
                    }
                    if ( i >= text.Length )
                        throw new FormatException( string.Format( "{0}({1}): unterminated literal", file, line ) );
                    i++;
                    token.Kind = ch == '"' ? Kind.String : Kind.Char;
                    token.Text = sb.ToString();
                }
                else if ( char.IsLetter( ch ) || ch == '_' || ch == '$' )
                {
                    int start = i;
                    while ( i < text.Length && ( char.IsLetterOrDigit( text[i] ) || text[i] == '_' || text[i] == '$' ) ) i++;
                    token.Kind = Kind.Word;
                    token.Text = text.Substring( start, i - start );
                }
                else if ( char.IsDigit( ch ) || ( ch == '.' && i + 1 < text.Length && char.IsDigit( text[i + 1] ) ) )
                {
                    int start = i;
                    while ( i < text.Length && ( char.IsLetterOrDigit( text[i] ) || text[i] == '.'
                        || ( ( text[i] == '+' || text[i] == '-' ) && ( text[i - 1] == 'e' || text[i - 1] == 'E' ) ) ) ) i++;
                    token.Kind = Kind.Number;
                    token.Text = text.Substring( start, i - start );
                }
                else
                {
                    token.Kind = Kind.Symbol;
                    token.Text = ch.ToString();
                    i++;
                }
                result.Add( token );
            }
        }

        Token Peek { get { return tokens[pos]; } }

        bool IsSymbol( string symbol )
        {
            return Peek.Kind == Kind.Symbol && Peek.Text == symbol;
        }

        bool IsWord( string word )
        {
            return Peek.Kind == Kind.Word && string.Equals( Peek.Text, word, StringComparison.OrdinalIgnoreCase );
        }

        bool Accept( string symbol )
        {
            if ( !IsSymbol( symbol ) )
                return false;
            pos++;
            return true;
        }

        void Expect( string symbol )
        {
            if ( !Accept( symbol ) )
                throw Error( "'" + symbol + "' expected, found '" + Peek.Text + "'" );
        }

        string Word()
        {
            if ( Peek.Kind != Kind.Word )
                throw Error( "name expected, found '" + Peek.Text + "'" );
            return tokens[pos++].Text;
        }

        public void Compile()
        {
            ns = repository.GetOrCreate( @"ROOT\DEFAULT" );
            while ( Peek.Kind != Kind.End )
            {
                if ( Accept( "#" ) )
                {
                    Word();
                    string name = Word();
                    Expect( "(" );
                    object argument = Value();
                    Expect( ")" );
                    if ( string.Equals( name, "namespace", StringComparison.OrdinalIgnoreCase ) )
                        ns = repository.GetOrCreate( NamespacePath( (string)argument ) );
                    continue;
                }
                List<QualifierDecl> qualifiers = Qualifiers();
                if ( IsWord( "class" ) )
                    Class( qualifiers );
                else if ( IsWord( "instance" ) )
                    Instance();
                else if ( IsWord( "qualifier" ) )
                {
                    for ( ; !Accept( ";" ); pos++ )
                        if ( Peek.Kind == Kind.End )
                            throw Error( "';' expected" );
                }
                else
                    throw Error( "class or instance expected, found '" + Peek.Text + "'" );
            }
        }

        /// <summary>
        /// \\server\ROOT\X and ROOT\X name a namespace from the root; any other name is taken
        /// below the current namespace.
        /// </summary>
        string NamespacePath( string argument )
        {
            string path = argument.Replace( '/', '\\' );
            // The server part of \\server\ROOT\X is dropped, so the namespace is made in this
            // process's in-memory repository, where mofcomp would compile it on that server.
            if ( path.StartsWith( @"\\" ) )
            {
                int index = path.IndexOf( '\\', 2 );
                path = index < 0 ? "" : path.Substring( index + 1 );
            }
            string first = path.Split( '\\' )[0];
            if ( string.Equals( first, "root", StringComparison.OrdinalIgnoreCase ) )
                return path;
            return ns.Path + "\\" + path;
        }

        List<QualifierDecl> Qualifiers()
        {
            var result = new List<QualifierDecl>();
            if ( !Accept( "[" ) )
                return result;
            do
            {
                var qualifier = new QualifierDecl { Name = Word(), Value = true };
                if ( Accept( "(" ) )
                {
                    qualifier.Value = QualifierValue( Value() );
                    Expect( ")" );
                }
                else if ( IsSymbol( "{" ) )
                    qualifier.Value = QualifierValue( Value() );
                if ( Accept( ":" ) )
                {
                    while ( Peek.Kind == Kind.Word )
                    {
                        string flavor = Word().ToLowerInvariant();
                        if ( flavor == "tosubclass" ) qualifier.ToSubclass = true;
                        else if ( flavor == "toinstance" ) qualifier.ToInstance = true;
                        else if ( flavor == "amended" ) qualifier.Amended = true;
                        else if ( flavor == "disableoverride" ) qualifier.DisableOverride = true;
                        else if ( flavor == "restricted" ) qualifier.ToSubclass = qualifier.ToInstance = false;
                        else if ( flavor != "enableoverride" && flavor != "translatable" )
                            throw Error( "unknown flavor " + flavor );
                    }
                }
                result.Add( qualifier );
            }
            while ( Accept( "," ) );
            Expect( "]" );
            return result;
        }

        /// <summary>
        /// Qualifier values keep their literal's type: sint32, real64, string, boolean, or an
        /// array of one of them.
        /// </summary>
        static object QualifierValue( object value )
        {
            var list = value as List<object>;
            if ( list == null )
                return value is long || value is ulong ? System.Convert.ToInt32( value ) : value;
            if ( list.All( v => v is string ) )
                return list.Cast<string>().ToArray();
            if ( list.All( v => v is long ) )
                return list.Select( v => System.Convert.ToInt32( v ) ).ToArray();
            if ( list.All( v => v is bool ) )
                return list.Cast<bool>().ToArray();
            return list.Select( v => System.Convert.ToDouble( v, CultureInfo.InvariantCulture ) ).ToArray();
        }

        /// <summary>
        /// A literal: adjacent strings joined, a char, an integer or real (with sign), TRUE, FALSE,
        /// NULL, or {...} of them.
        /// </summary>
        object Value()
        {
            Token token = Peek;
            if ( token.Kind == Kind.String )
            {
                var sb = new StringBuilder();
                while ( Peek.Kind == Kind.String )
                    sb.Append( tokens[pos++].Text );
                return sb.ToString();
            }
            pos++;
            if ( token.Kind == Kind.Char )
                return token.Text.Length == 1 ? (object)token.Text[0] : token.Text;
            if ( token.Kind == Kind.Symbol && token.Text == "{" )
            {
                var list = new List<object>();
                if ( !Accept( "}" ) )
                {
                    do list.Add( Value() ); while ( Accept( "," ) );
                    Expect( "}" );
                }
                return list;
            }
            if ( token.Kind == Kind.Symbol && ( token.Text == "-" || token.Text == "+" ) && Peek.Kind == Kind.Number )
                return Number( token.Text + tokens[pos++].Text );
            if ( token.Kind == Kind.Number )
                return Number( token.Text );
            if ( token.Kind == Kind.Word )
            {
                switch ( token.Text.ToUpperInvariant() )
                {
                    case "TRUE": return true;
                    case "FALSE": return false;
                    case "NULL": return null;
                }
            }
            pos--;
            throw Error( "value expected, found '" + token.Text + "'" );
        }

        object Number( string text )
        {
            string digits = text.TrimStart( '+' );
            bool negative = digits.StartsWith( "-" );
            if ( negative )
                digits = digits.Substring( 1 );
            ulong number;
            // MOF reads a leading 0 as octal and a trailing b as binary, but here 010 parses as
            // decimal 10, and 101b fails both parses and throws "bad number".
            if ( digits.StartsWith( "0x", StringComparison.OrdinalIgnoreCase )
                ? ulong.TryParse( digits.Substring( 2 ), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number )
                : ulong.TryParse( digits, NumberStyles.None, CultureInfo.InvariantCulture, out number ) )
            {
                if ( !negative && number > long.MaxValue )
                    return number;
                return negative ? -(long)number : (long)number;
            }
            double real;
            if ( double.TryParse( text, NumberStyles.Float, CultureInfo.InvariantCulture, out real ) )
                return real;
            throw Error( "bad number " + text );
        }

        /// <summary>
        /// A CIM type keyword, or a class name: with "ref" after it a reference, else an
        /// embedded object of that class.
        /// </summary>
        PropertyDecl TypedName()
        {
            var result = new PropertyDecl();
            string type = Word();
            if ( !Cim.TryParseType( type, out result.Type ) )
            {
                result.ClassName = type;
                result.Type = CimType.Object;
                if ( IsWord( "ref" ) )
                {
                    pos++;
                    result.Type = CimType.Reference;
                }
            }
            else if ( result.Type == CimType.Object && IsWord( "ref" ) )
            {
                pos++;
                result.Type = CimType.Reference;
            }
            result.Name = Word();
            if ( Accept( "[" ) )
            {
                result.IsArray = true;
                if ( Peek.Kind == Kind.Number )
                    pos++;
                Expect( "]" );
            }
            return result;
        }

        void Class( List<QualifierDecl> qualifiers )
        {
            pos++;
            var decl = new ClassDecl { Name = Word(), Namespace = ns, Qualifiers = qualifiers };
            // A class already in the namespace throws here, so a later MOF file cannot redefine
            // it, whereas mofcomp by default updates an existing class in place.
            if ( ns.FindClass( decl.Name ) != null )
                throw Error( "class " + decl.Name + " is already defined" );
            if ( Accept( ":" ) )
            {
                decl.SuperClass = Word();
                if ( ns.FindClass( decl.SuperClass ) == null )
                    throw Error( "superclass " + decl.SuperClass + " is not defined" );
            }
            Expect( "{" );
            while ( !Accept( "}" ) )
            {
                List<QualifierDecl> memberQualifiers = Qualifiers();
                PropertyDecl member = TypedName();
                member.Qualifiers = memberQualifiers;
                if ( Accept( "(" ) )
                {
                    var method = new MethodDecl { Name = member.Name, ReturnType = member.Type, ClassName = member.ClassName, Qualifiers = memberQualifiers };
                    if ( !Accept( ")" ) )
                    {
                        do
                        {
                            List<QualifierDecl> parameterQualifiers = Qualifiers();
                            PropertyDecl parameter = TypedName();
                            parameter.Qualifiers = parameterQualifiers;
                            method.Parameters.Add( parameter );
                        }
                        while ( Accept( "," ) );
                        Expect( ")" );
                    }
                    decl.Methods.Add( method );
                }
                else
                {
                    if ( Accept( "=" ) )
                        member.Value = Convert( Value(), member );
                    decl.Properties.Add( member );
                }
                Expect( ";" );
            }
            Expect( ";" );
            ns.Classes.Add( decl );
        }

        void Instance()
        {
            pos++;
            if ( !IsWord( "of" ) )
                throw Error( "'of' expected" );
            pos++;
            string className = Word();
            var instance = new InstanceDecl { Class = ns.FindClass( className ) };
            if ( instance.Class == null )
                throw Error( "class " + className + " is not defined" );
            var properties = instance.Class.Chain().SelectMany( c => c.Properties ).ToList();
            Expect( "{" );
            while ( !Accept( "}" ) )
            {
                string name = Word();
                PropertyDecl property = properties.FirstOrDefault( p => string.Equals( p.Name, name, StringComparison.OrdinalIgnoreCase ) );
                if ( property == null )
                    throw Error( className + " has no property " + name );
                Expect( "=" );
                instance.Values[property.Name] = Convert( Value(), property );
                Expect( ";" );
            }
            // Key values are not compared, so an instance whose keys match an earlier one is added
            // beside it, where WMI would replace the earlier instance.
            Expect( ";" );
            // An instance of __NAMESPACE makes the namespace, which holds its one instance.
            if ( string.Equals( instance.Class.Name, "__NAMESPACE", StringComparison.OrdinalIgnoreCase ) )
            {
                object name;
                if ( !instance.Values.TryGetValue( "Name", out name ) || name == null )
                    throw Error( "__NAMESPACE instance without a Name" );
                repository.GetOrCreate( ns.Path + "\\" + name );
            }
            else
                ns.Instances.Add( instance );
        }

        object Convert( object value, PropertyDecl property )
        {
            try
            {
                return Cim.ToCim( value, property.Type, property.IsArray );
            }
            catch ( Exception e )
            {
                pos--;
                throw Error( "value of " + property.Name + " does not fit its type: " + e.Message );
            }
        }
    }

    /// <summary>
    /// CIM types: their MOF names and the .NET values that hold them.
    /// </summary>
    internal static class Cim
    {
        static readonly Dictionary<string, CimType> types = new Dictionary<string, CimType>( StringComparer.OrdinalIgnoreCase )
        {
            { "boolean", CimType.Boolean }, { "string", CimType.String }, { "char16", CimType.Char16 },
            { "datetime", CimType.DateTime }, { "sint8", CimType.SInt8 }, { "uint8", CimType.UInt8 },
            { "sint16", CimType.SInt16 }, { "uint16", CimType.UInt16 }, { "sint32", CimType.SInt32 },
            { "uint32", CimType.UInt32 }, { "sint64", CimType.SInt64 }, { "uint64", CimType.UInt64 },
            { "real32", CimType.Real32 }, { "real64", CimType.Real64 }, { "object", CimType.Object },
            { "void", CimType.None },
        };

        public static bool TryParseType( string name, out CimType type )
        {
            return types.TryGetValue( name, out type );
        }

        /// <summary>
        /// The CIMTYPE qualifier's value, such as "uint32", "ref:Win32_Service" or "object:Class".
        /// </summary>
        public static string TypeName( CimType type, string className )
        {
            if ( type == CimType.Reference )
                return className == null ? "ref" : "ref:" + className;
            string name = types.First( t => t.Value == type ).Key;
            return type == CimType.Object && className != null ? name + ":" + className : name;
        }

        static Type ElementType( CimType type )
        {
            switch ( type )
            {
                case CimType.SInt8: return typeof( sbyte );
                case CimType.UInt8: return typeof( byte );
                case CimType.SInt16: return typeof( short );
                case CimType.UInt16: return typeof( ushort );
                case CimType.SInt32: return typeof( int );
                case CimType.UInt32: return typeof( uint );
                case CimType.SInt64: return typeof( long );
                case CimType.UInt64: return typeof( ulong );
                case CimType.Real32: return typeof( float );
                case CimType.Real64: return typeof( double );
                case CimType.Boolean: return typeof( bool );
                case CimType.Char16: return typeof( char );
                case CimType.Object: return typeof( ManagementBaseObject );
                default: return typeof( string );
            }
        }

        /// <summary>
        /// The value as WMI holds a property of this type: uint32 as UInt32, datetime and refs as
        /// strings, arrays as typed arrays.
        /// </summary>
        public static object ToCim( object value, CimType type, bool isArray )
        {
            if ( value == null )
                return null;
            Type element = ElementType( type );
            if ( isArray )
            {
                var items = value as System.Collections.IEnumerable;
                if ( items == null || value is string )
                    throw new InvalidCastException( "an array is expected" );
                object[] converted = items.Cast<object>().Select( v => ToCim( v, type, false ) ).ToArray();
                Array result = Array.CreateInstance( element, converted.Length );
                Array.Copy( converted, result, converted.Length );
                return result;
            }
            if ( type == CimType.Object )
                return (ManagementBaseObject)value;
            if ( type == CimType.Char16 && value is string && ( (string)value ).Length == 1 )
                return ( (string)value )[0];
            if ( element == typeof( string ) && !( value is string ) )
                throw new InvalidCastException( "a string is expected" );
            return System.Convert.ChangeType( value, element, CultureInfo.InvariantCulture );
        }

        /// <summary>
        /// A value as MOF writes it: strings quoted with escapes, TRUE/FALSE, {a, b} for arrays.
        /// </summary>
        public static string Format( object value )
        {
            if ( value == null )
                return "NULL";
            if ( value is string )
                return "\"" + ( (string)value ).Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" ) + "\"";
            if ( value is char )
                return "'" + value + "'";
            if ( value is bool )
                return (bool)value ? "TRUE" : "FALSE";
            if ( value is Array )
                return "{" + string.Join( ", ", ( (Array)value ).Cast<object>().Select( Format ) ) + "}";
            return System.Convert.ToString( value, CultureInfo.InvariantCulture );
        }
    }
}
