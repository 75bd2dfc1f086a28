/*
 * Wraps WMI ConnectionOptions so that a property grid expands it through
 * ExpandableObjectConverter, while the wrapped options stay reachable.
 */
using System.Management;
using System.ComponentModel;

namespace Cybelio.CIMTool.Types
{
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    public class ConnectionOptionsWrapper : IObjectWrapper
    {
        private ConnectionOptions innerObject;

        public ConnectionOptionsWrapper( ConnectionOptions theObject )
        {
            this.innerObject = theObject;
        }

        /// <summary>
        /// The interface member returns the same options as a plain object, and the typed property
        /// below serves code in this assembly.
        /// </summary>
        object IObjectWrapper.InnerObject
        {
            get
            {
                return innerObject;
            }
        }

        internal ConnectionOptions InnerObject
        {
            get
            {
                return innerObject;
            }
        }
    }
}
