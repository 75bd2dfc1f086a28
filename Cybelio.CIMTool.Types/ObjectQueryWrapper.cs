/*
 * Wraps a management ObjectQuery, handing it to the ManagementQueryWrapper base for storage and
 * exposing it again with its concrete type. Create picks the WQL subclass wrapper when the query
 * is a WqlObjectQuery, so callers get the most specific wrapper, and it returns null for null
 * input.
 */
using System.Management;
using System.Xml.Serialization;

namespace Cybelio.CIMTool.Types
{
    public class ObjectQueryWrapper : ManagementQueryWrapper, IObjectWrapper
    {
        public ObjectQueryWrapper( )
            : base( new ObjectQuery( ) )
        { 
        }
        public ObjectQueryWrapper( string queryString )
            : base( new ObjectQuery( queryString ) )
        { 
        }
        public ObjectQueryWrapper( string queryLanguage, string queryString )
            : base( new ObjectQuery( queryLanguage, queryString ) )
        {
        }
        public ObjectQueryWrapper( ObjectQuery innerObject )
            : base( innerObject )
        {
        }
        /// <summary>
        /// Hides the base property with a typed one; the cast holds because every constructor here
        /// passes an ObjectQuery to the base.
        /// </summary>
        public new ObjectQuery InnerObject
        {
            get
            {
                return (ObjectQuery)base.InnerObject;
            }
        }

        public static ObjectQueryWrapper Create( ObjectQuery query )
        {
            if ( query != null )
            {
                if ( query is WqlObjectQuery )
                    return new WqlObjectQueryWrapper( (WqlObjectQuery)query );
                return new ObjectQueryWrapper( query );
            }
            return null;
        }
    }
}
