// Stand-in for the framework's System.Management (WMI), for running this program off Windows.
// WQL queries: SELECT * | p1, p2 FROM Class [WHERE ...], and FROM meta_class for the class
// definitions of a namespace.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace System.Management
{
    public abstract class ManagementQuery
    {
        string queryLanguage = "WQL";

        public virtual string QueryLanguage { get { return queryLanguage; } set { queryLanguage = value; } }

        public virtual string QueryString { get; set; }
    }

    public class ObjectQuery : ManagementQuery
    {
        public ObjectQuery()
        {
        }

        public ObjectQuery( string query )
        {
            QueryString = query;
        }

        public ObjectQuery( string language, string query )
        {
            QueryLanguage = language;
            QueryString = query;
        }
    }

    public class WqlObjectQuery : ObjectQuery
    {
        public WqlObjectQuery()
        {
        }

        public WqlObjectQuery( string query ) : base( query )
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher( ObjectQuery query ) : this( (ManagementScope)null, query, null )
        {
        }

        public ManagementObjectSearcher( string queryString ) : this( (ManagementScope)null, new ObjectQuery( queryString ), null )
        {
        }

        public ManagementObjectSearcher( ManagementScope scope, ObjectQuery query ) : this( scope, query, null )
        {
        }

        public ManagementObjectSearcher( string scope, string queryString ) : this( new ManagementScope( scope ), new ObjectQuery( queryString ), null )
        {
        }

        public ManagementObjectSearcher( string scope, string queryString, EnumerationOptions options )
            : this( new ManagementScope( scope ), new ObjectQuery( queryString ), options )
        {
        }

        public ManagementObjectSearcher( ManagementScope scope, ObjectQuery query, EnumerationOptions options )
        {
            Scope = scope ?? new ManagementScope();
            Query = query ?? new ObjectQuery();
            Options = options ?? new EnumerationOptions();
        }

        public EnumerationOptions Options { get; set; }

        public ObjectQuery Query { get; set; }

        public ManagementScope Scope { get; set; }

        /// <summary>
        /// The query runs when the results are enumerated, and its errors surface there, as with
        /// WMI.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            ManagementScope scope = Scope;
            string text = Query.QueryString;
            return new ManagementObjectCollection( () => Wql.Run( scope, text ) );
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IDisposable
    {
        readonly Func<IEnumerable<ManagementBaseObject>> source;

        internal ManagementObjectCollection( Func<IEnumerable<ManagementBaseObject>> source )
        {
            this.source = source;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator( source().ToList() );
        }

        /// <summary>
        /// This does nothing, because the results are already held as a plain list; the framework's
        /// collection releases its underlying COM enumerator here.
        /// </summary>
        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IDisposable
        {
            readonly List<ManagementBaseObject> items;
            int index = -1;

            internal ManagementObjectEnumerator( List<ManagementBaseObject> items )
            {
                this.items = items;
            }

            public ManagementBaseObject Current { get { return items[index]; } }

            public bool MoveNext()
            {
                return ++index < items.Count;
            }

            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// WQL: keywords in any case; WHERE compares a property with a string, number or TRUE/FALSE
    /// (=, &lt;&gt;, !=, &lt;, &lt;=, &gt;, &gt;=) or tests IS [NOT] NULL, joined by AND, OR and NOT.
    /// Strings compare without regard to case.
    /// </summary>
    internal class Wql
    {
        readonly List<string> tokens = new List<string>();
        int pos;

        Wql( string text )
        {
            int i = 0;
            while ( i < text.Length )
            {
                char c = text[i];
                if ( char.IsWhiteSpace( c ) )
                {
                    i++;
                    continue;
                }
                int start = i;
                if ( c == '"' || c == '\'' )
                {
                    var sb = new StringBuilder( "\"" );
                    for ( i++; i < text.Length && text[i] != c; i++ )
                        sb.Append( text[i] == '\\' && i + 1 < text.Length ? text[++i] : text[i] );
                    if ( i++ >= text.Length )
                        throw Invalid();
                    tokens.Add( sb.ToString() );
                    continue;
                }
                if ( char.IsLetter( c ) || c == '_' )
                    while ( i < text.Length && ( char.IsLetterOrDigit( text[i] ) || text[i] == '_' ) ) i++;
                else if ( char.IsDigit( c ) || ( c == '-' && i + 1 < text.Length && char.IsDigit( text[i + 1] ) ) )
                    for ( i++; i < text.Length && ( char.IsDigit( text[i] ) || text[i] == '.' ); i++ ) ;
                else if ( i + 1 < text.Length && new[] { "<=", ">=", "<>", "!=" }.Contains( text.Substring( i, 2 ) ) )
                    i += 2;
                else if ( "=<>(),*".IndexOf( c ) >= 0 )
                    i++;
                else
                    throw Invalid();
                tokens.Add( text.Substring( start, i - start ) );
            }
        }

        static ManagementException Invalid()
        {
            return new ManagementException( "Invalid query " );
        }

        string Next()
        {
            if ( pos >= tokens.Count )
                throw Invalid();
            return tokens[pos++];
        }

        bool Accept( string token )
        {
            if ( pos < tokens.Count && string.Equals( tokens[pos], token, StringComparison.OrdinalIgnoreCase ) )
            {
                pos++;
                return true;
            }
            return false;
        }

        void Expect( string token )
        {
            if ( !Accept( token ) )
                throw Invalid();
        }

        string Name()
        {
            string name = Next();
            if ( !char.IsLetter( name[0] ) && name[0] != '_' )
                throw Invalid();
            return name;
        }

        public static IEnumerable<ManagementBaseObject> Run( ManagementScope scope, string text )
        {
            NamespaceDecl ns = scope.Namespace;
            var query = new Wql( text ?? "" );
            // Only SELECT queries are understood, so WQL forms that WMI accepts without SELECT,
            // such as ASSOCIATORS OF and REFERENCES OF, fail here with an invalid-query error when
            // the results are enumerated.
            query.Expect( "SELECT" );
            List<string> selected = null;
            if ( !query.Accept( "*" ) )
            {
                selected = new List<string> { query.Name() };
                while ( query.Accept( "," ) )
                    selected.Add( query.Name() );
            }
            query.Expect( "FROM" );
            string className = query.Name();
            Func<ManagementBaseObject, bool> where = o => true;
            if ( query.Accept( "WHERE" ) )
                where = query.Or();
            if ( query.pos != query.tokens.Count )
                throw Invalid();

            IEnumerable<ManagementObject> candidates;
            if ( string.Equals( className, "meta_class", StringComparison.OrdinalIgnoreCase ) )
                candidates = ns.Classes.Select( c => Objects.Class( scope, c ) );
            else
            {
                ClassDecl cls = ns.FindClass( className );
                if ( cls == null )
                    throw new ManagementException( "Invalid class " );
                candidates = Objects.Instances( scope, cls );
            }
            var result = new List<ManagementBaseObject>();
            foreach ( ManagementObject candidate in candidates )
            {
                if ( !where( candidate ) )
                    continue;
                if ( selected != null )
                {
                    selected.ForEach( name => Value( candidate, name ) );
                    candidate.properties.items.RemoveAll( p => !selected.Contains( p.Name, StringComparer.OrdinalIgnoreCase ) );
                }
                result.Add( candidate );
            }
            return result;
        }

        static object Value( ManagementBaseObject target, string name )
        {
            PropertyData property = target.properties.Find( name ) ?? target.systemProperties.Find( name );
            if ( property == null )
                throw Invalid();
            return property.Value;
        }

        Func<ManagementBaseObject, bool> Or()
        {
            Func<ManagementBaseObject, bool> left = And();
            while ( Accept( "OR" ) )
            {
                Func<ManagementBaseObject, bool> first = left, second = And();
                left = o => first( o ) || second( o );
            }
            return left;
        }

        Func<ManagementBaseObject, bool> And()
        {
            Func<ManagementBaseObject, bool> left = Not();
            while ( Accept( "AND" ) )
            {
                Func<ManagementBaseObject, bool> first = left, second = Not();
                left = o => first( o ) && second( o );
            }
            return left;
        }

        Func<ManagementBaseObject, bool> Not()
        {
            if ( Accept( "NOT" ) )
            {
                Func<ManagementBaseObject, bool> inner = Not();
                return o => !inner( o );
            }
            if ( Accept( "(" ) )
            {
                Func<ManagementBaseObject, bool> inner = Or();
                Expect( ")" );
                return inner;
            }
            string name = Name();
            if ( Accept( "IS" ) )
            {
                bool not = Accept( "NOT" );
                Expect( "NULL" );
                return o => ( Value( o, name ) == null ) != not;
            }
            string op = Next();
            // WMI's WQL also accepts LIKE and ISA in WHERE clauses, but here any operator outside
            // this list is rejected as an invalid query.
            if ( !new[] { "=", "<>", "!=", "<", "<=", ">", ">=" }.Contains( op ) )
                throw Invalid();
            object literal = Literal( Next() );
            return o => Compare( Value( o, name ), literal, op );
        }

        static object Literal( string token )
        {
            if ( token[0] == '"' )
                return token.Substring( 1 );
            if ( string.Equals( token, "TRUE", StringComparison.OrdinalIgnoreCase ) )
                return true;
            if ( string.Equals( token, "FALSE", StringComparison.OrdinalIgnoreCase ) )
                return false;
            decimal number;
            if ( decimal.TryParse( token, NumberStyles.Float, CultureInfo.InvariantCulture, out number ) )
                return number;
            throw Invalid();
        }

        static bool Compare( object value, object literal, string op )
        {
            if ( value == null )
                return false;
            int order;
            try
            {
                if ( literal is string )
                    order = string.Compare( Convert.ToString( value, CultureInfo.InvariantCulture ), (string)literal, StringComparison.OrdinalIgnoreCase );
                else if ( literal is bool )
                    order = Convert.ToBoolean( value ).CompareTo( (bool)literal );
                else
                    order = Convert.ToDecimal( value, CultureInfo.InvariantCulture ).CompareTo( (decimal)literal );
            }
            catch ( Exception )
            {
                return false;
            }
            switch ( op )
            {
                case "=": return order == 0;
                case "<": return order < 0;
                case "<=": return order <= 0;
                case ">": return order > 0;
                case ">=": return order >= 0;
                default: return order != 0;
            }
        }
    }
}
