/*
 * Wraps a WMI query so its language and query text can be read and edited, forwarding both
 * straight to the inner query. Create picks the most specific wrapper for a given query.
 */
using System.Management;

namespace Cybelio.CIMTool.Types
{
    public class ManagementQueryWrapper : BaseElement, IObjectWrapper
    {
        System.Management.ManagementQuery innerObject;

        /// <summary>
        /// Leaves InnerObject null until a derived class sets it, so QueryLanguage and QueryString
        /// need an inner query first.
        /// </summary>
        public ManagementQueryWrapper( )
        {
        }

        public ManagementQueryWrapper( System.Management.ManagementQuery innerObject )
        {
            this.innerObject = innerObject;
        }

        public System.Management.ManagementQuery InnerObject
        {
            get
            {
                return innerObject;
            }
            // Protected so derived wrappers can supply their inner query after construction.
            protected set
            {
                innerObject = value;
            }
        }

        #region IObjectWrapper Implementation

        object IObjectWrapper.InnerObject
        {
            get
            {
                return innerObject;
            }
        }

        #endregion IObjectWrapper Implementation


        public static ManagementQueryWrapper Create( System.Management.ManagementQuery query )
        {
            if( query != null )
            {
                // WqlObjectQuery derives from ObjectQuery, so it is tested first; otherwise a WQL
                // query would get the less specific ObjectQueryWrapper. Any other query gets the
                // base wrapper, and null returns null.
                if( query is System.Management.WqlObjectQuery )
                {
                    return new WqlObjectQueryWrapper( (System.Management.WqlObjectQuery)query );
                }
                if( query is System.Management.ObjectQuery )
                {
                    return new ObjectQueryWrapper( (System.Management.ObjectQuery)query );
                }
                return new ManagementQueryWrapper( query );
            }
            return null;
        }
        public string QueryLanguage
        {
            get
            {
                return innerObject.QueryLanguage;
            }
            set
            {
                innerObject.QueryLanguage = value;
            }
        }
        public string QueryString
        {
            get
            {
                return innerObject.QueryString;
            }
            set
            {
                innerObject.QueryString = value;
            }
        }
    }
}
