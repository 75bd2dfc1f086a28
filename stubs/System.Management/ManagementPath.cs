// Stand-in for the framework's System.Management (WMI), for running this program off Windows.
// Object paths and scopes: \\server\namespace:Class.Key="value", and the connection to a
// namespace of the repository.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System.Management
{
    public class ManagementPath
    {
        static ManagementPath defaultPath = new ManagementPath( @"\\.\root\cimv2" );
        string server;
        string nameSpace = "";
        string className = "";
        bool singleton;
        readonly List<KeyValuePair<string, string>> keys = new List<KeyValuePair<string, string>>();

        public ManagementPath()
        {
        }

        public ManagementPath( string path )
        {
            Path = path;
        }

        public static ManagementPath DefaultPath { get { return defaultPath; } set { defaultPath = value; } }

        public string Server { get { return server ?? ""; } set { server = string.IsNullOrEmpty( value ) ? null : value; } }

        /// <summary>
        /// With the server when the path names one: \\.\ROOT\CIMV2.
        /// </summary>
        public string NamespacePath
        {
            get
            {
                if ( server == null )
                    return nameSpace;
                return @"\\" + server + ( nameSpace.Length > 0 ? "\\" + nameSpace : "" );
            }
            set
            {
                string text = ( value ?? "" ).Replace( '/', '\\' );
                server = null;
                if ( text.StartsWith( @"\\" ) )
                {
                    int index = text.IndexOf( '\\', 2 );
                    server = index < 0 ? text.Substring( 2 ) : text.Substring( 2, index - 2 );
                    text = index < 0 ? "" : text.Substring( index + 1 );
                }
                nameSpace = text.Trim( '\\' );
            }
        }

        public string ClassName { get { return className; } set { className = value ?? ""; } }

        /// <summary>
        /// Class, Class.Key="v",K2=1, Class="v" (one unnamed key) or Class=@ (singleton).
        /// </summary>
        public string RelativePath
        {
            get
            {
                if ( singleton )
                    return className + "=@";
                if ( keys.Count == 1 && keys[0].Key.Length == 0 )
                    return className + "=" + keys[0].Value;
                if ( keys.Count == 0 )
                    return className;
                return className + "." + string.Join( ",", keys.Select( k => k.Key + "=" + k.Value ) );
            }
            set
            {
                string text = value ?? "";
                keys.Clear();
                singleton = text.EndsWith( "=@" );
                int dot = text.IndexOf( '.' );
                int equals = text.IndexOf( '=' );
                if ( singleton )
                    className = text.Substring( 0, text.Length - 2 );
                else if ( dot >= 0 && ( equals < 0 || dot < equals ) )
                {
                    className = text.Substring( 0, dot );
                    ParseKeys( text.Substring( dot + 1 ) );
                }
                else if ( equals >= 0 )
                {
                    className = text.Substring( 0, equals );
                    keys.Add( new KeyValuePair<string, string>( "", text.Substring( equals + 1 ) ) );
                }
                else
                    className = text;
            }
        }

        void ParseKeys( string text )
        {
            int i = 0;
            while ( i < text.Length )
            {
                int equals = text.IndexOf( '=', i );
                if ( equals < 0 )
                    throw new ArgumentOutOfRangeException( "path", "Invalid object path" );
                string name = text.Substring( i, equals - i );
                i = equals + 1;
                int start = i;
                if ( i < text.Length && text[i] == '"' )
                {
                    for ( i++; i < text.Length && text[i] != '"'; i++ )
                        if ( text[i] == '\\' )
                            i++;
                    i++;
                }
                else
                    while ( i < text.Length && text[i] != ',' ) i++;
                keys.Add( new KeyValuePair<string, string>( name, text.Substring( start, Math.Min( i, text.Length ) - start ) ) );
                i++;
            }
        }

        public string Path
        {
            get
            {
                string ns = NamespacePath;
                string relative = RelativePath;
                if ( relative.Length == 0 )
                    return ns;
                return ns.Length == 0 ? relative : ns + ":" + relative;
            }
            set
            {
                string text = value ?? "";
                int quote = text.IndexOf( '"' );
                int colon = text.IndexOf( ':' );
                if ( quote >= 0 && colon > quote )
                    colon = -1;
                if ( colon >= 0 )
                {
                    NamespacePath = text.Substring( 0, colon );
                    RelativePath = text.Substring( colon + 1 );
                    return;
                }
                int stop = text.IndexOfAny( new[] { '.', '=', '"' } );
                string head = stop < 0 ? text : text.Substring( 0, stop );
                if ( text.StartsWith( @"\\" ) || head.IndexOfAny( new[] { '\\', '/' } ) >= 0 )
                {
                    NamespacePath = text;
                    RelativePath = "";
                }
                else
                {
                    NamespacePath = "";
                    RelativePath = text;
                }
            }
        }

        public bool IsClass { get { return className.Length > 0 && keys.Count == 0 && !singleton; } }

        public bool IsInstance { get { return className.Length > 0 && ( keys.Count > 0 || singleton ); } }

        public bool IsSingleton { get { return singleton; } }

        public ManagementPath Clone()
        {
            return new ManagementPath( Path );
        }

        public void SetAsClass()
        {
            keys.Clear();
            singleton = false;
        }

        public void SetAsSingleton()
        {
            keys.Clear();
            singleton = true;
        }

        public override string ToString()
        {
            return Path;
        }

        /// <summary>
        /// The namespace without the server: ROOT\CIMV2.
        /// </summary>
        internal string Namespace { get { return nameSpace; } }

        /// <summary>
        /// Key names with their values unquoted.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, string>> Keys
        {
            get { return keys.Select( k => new KeyValuePair<string, string>( k.Key, Unquote( k.Value ) ) ); }
        }

        static string Unquote( string literal )
        {
            if ( !literal.StartsWith( "\"" ) )
                return literal;
            var sb = new StringBuilder();
            for ( int i = 1; i < literal.Length - 1; i++ )
                sb.Append( literal[i] == '\\' ? literal[++i] : literal[i] );
            return sb.ToString();
        }
    }

    public class ConnectionOptions
    {
        /// <summary>
        /// Nothing here reads this flag, so setting it has no effect; in the framework it enables
        /// the user's privileges for the connection.
        /// </summary>
        public bool EnablePrivileges { get; set; }
    }

    public class ObjectGetOptions
    {
    }

    /// <summary>
    /// This class carries no settings, so the framework's enumeration options, such as Rewindable,
    /// ReturnImmediately and Timeout, cannot be set, and an options object passed to the searcher
    /// changes nothing.
    /// </summary>
    public class EnumerationOptions
    {
    }

    /// <summary>
    /// A namespace of the repository on this machine.
    /// </summary>
    public class ManagementScope
    {
        ManagementPath path;
        NamespaceDecl nameSpace;

        public ManagementScope() : this( (ManagementPath)null, null )
        {
        }

        public ManagementScope( string path ) : this( new ManagementPath( path ), null )
        {
        }

        public ManagementScope( ManagementPath path ) : this( path, null )
        {
        }

        public ManagementScope( string path, ConnectionOptions options ) : this( new ManagementPath( path ), options )
        {
        }

        public ManagementScope( ManagementPath path, ConnectionOptions options )
        {
            this.path = path ?? ManagementPath.DefaultPath.Clone();
            Options = options ?? new ConnectionOptions();
        }

        public ManagementPath Path { get { return path; } set { path = value; nameSpace = null; } }

        public ConnectionOptions Options { get; set; }

        public bool IsConnected { get { return nameSpace != null; } }

        /// <summary>
        /// Only this machine answers ("", ".", "localhost" or its name), and only for a namespace
        /// the repository holds.
        /// </summary>
        public void Connect()
        {
            string server = path.Server;
            if ( server.Length > 0 && server != "." && !string.Equals( server, "localhost", StringComparison.OrdinalIgnoreCase )
                && !string.Equals( server, Environment.MachineName, StringComparison.OrdinalIgnoreCase ) )
                throw new ManagementException( "The RPC server is unavailable." );
            string name = path.Namespace.Length > 0 ? path.Namespace : ManagementPath.DefaultPath.Namespace;
            NamespaceDecl found = Repository.Current.Find( name );
            if ( found == null )
                throw new ManagementException( "Invalid namespace " );
            nameSpace = found;
        }

        internal NamespaceDecl Namespace
        {
            get
            {
                if ( nameSpace == null )
                    Connect();
                return nameSpace;
            }
        }
    }
}
