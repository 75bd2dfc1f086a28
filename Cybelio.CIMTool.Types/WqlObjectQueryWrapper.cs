/*
 * Specialises the object-query wrapper for WQL, building or accepting a WqlObjectQuery and
 * exposing it with that type. ObjectQueryWrapper.Create returns this class for such queries.
 */
using System.Management;
using System.Xml.Serialization;

namespace Cybelio.CIMTool.Types
{
    public class WqlObjectQueryWrapper : ObjectQueryWrapper
    {
        public WqlObjectQueryWrapper( )
            : base( new WqlObjectQuery( ) ) 
        {
        }
        public WqlObjectQueryWrapper( string query )
            : base( new WqlObjectQuery( query ) )
        { 
        }

        public WqlObjectQueryWrapper( WqlObjectQuery query )
            : base( query )
        {
        }
        public new WqlObjectQuery InnerObject
        {
            get
            {
                return (WqlObjectQuery)base.InnerObject;
            }
        }
    }
}
