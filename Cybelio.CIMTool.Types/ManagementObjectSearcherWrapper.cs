/*
 * Wraps a WMI searcher so its scope, query and enumeration options can be shown and edited as
 * wrapper objects, and so the query can be run. Each constructor builds the inner searcher from
 * the given strings or wrappers, except the parameterless one, which creates none and leaves
 * InnerObject null. The Options, Query and Scope getters wrap the searcher's current values on
 * first use and cache them. Their setters push the new value into the searcher and then rewrap
 * what it holds. Get runs the query and returns a collection wrapper that has already read every
 * result.
 */
using System;
using System.Management;

namespace Cybelio.CIMTool.Types
{
    public class ManagementObjectSearcherWrapper : BaseElement, IObjectWrapper, IDisposable
    {
        ManagementObjectSearcher innerObject;
        EnumerationOptionsWrapper enumerationOptions;
        ObjectQueryWrapper objectQuery;
        ManagementScopeWrapper managementScope;

        public ManagementObjectSearcherWrapper( )
        {
        }

        public ManagementObjectSearcherWrapper( ManagementObjectSearcher innerObject )
        {
            this.innerObject = innerObject;
        }

        public ManagementObjectSearcherWrapper( ObjectQueryWrapper query )
        {
            innerObject = new ManagementObjectSearcher( query.InnerObject );
        }

        public ManagementObjectSearcherWrapper( string queryString )
        {
            innerObject = new ManagementObjectSearcher( queryString );
        }
        public ManagementObjectSearcherWrapper( ManagementScopeWrapper scope, ObjectQueryWrapper query )
        {
            innerObject = new ManagementObjectSearcher( scope.InnerObject, query.InnerObject );
        }

        public ManagementObjectSearcherWrapper( string scope, string queryString )
        {
            innerObject = new ManagementObjectSearcher( scope, queryString );
        }

        public ManagementObjectSearcherWrapper( ManagementScopeWrapper scope, ObjectQueryWrapper query, EnumerationOptionsWrapper options )
        {
            // A null options wrapper is passed on as null rather than dereferenced.
            innerObject = new ManagementObjectSearcher( scope.InnerObject, query.InnerObject, options != null ? options.InnerObject : null );
        }

        public ManagementObjectSearcherWrapper( string scope, string queryString, EnumerationOptionsWrapper options )
        {
            innerObject = new ManagementObjectSearcher( scope, queryString, options.InnerObject );
        }

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }


        /// <summary>
        /// Disposing releases the searcher and sets the field to null, so a second call does
        /// nothing. The finalizer path leaves the searcher alone.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if( disposing && innerObject != null )
            {
                innerObject.Dispose();
                innerObject = null;
            }
        }

        ~ManagementObjectSearcherWrapper( )
        {
            Dispose( false );
        }

        #endregion IDisposable Implementation


        public ManagementObjectSearcher InnerObject
        {
            get
            {
                return innerObject;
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

        public EnumerationOptionsWrapper Options
        {
            get
            {
                // The cache is filled only when the searcher has options. While it has none, each
                // get tries again and returns null.
                if( enumerationOptions == null && innerObject.Options != null )
                {
                    enumerationOptions = new EnumerationOptionsWrapper(innerObject.Options);
                }
                return enumerationOptions;
            }
            set
            {
                // Comparing with the getter's result first fills the cache, so assigning that same
                // instance back does nothing. Otherwise the cache becomes a fresh wrapper around
                // the value the searcher stored, not the caller's instance.
                if( Options != value )
                {
                    innerObject.Options = value.InnerObject;
                    enumerationOptions = new EnumerationOptionsWrapper(innerObject.Options);
                }
            }
        }

        public ObjectQueryWrapper Query
        {
            get
            {
                if( objectQuery == null && innerObject.Query != null )
                {
                    objectQuery = ObjectQueryWrapper.Create(innerObject.Query);
                }
                return objectQuery;
            }
            set
            {
                // Same pattern as Options: an unchanged value is ignored, and otherwise the cache
                // is rebuilt from the searcher's Query through ObjectQueryWrapper.Create.
                if( Query != value )
                {
                    innerObject.Query = value.InnerObject;
                    objectQuery = ObjectQueryWrapper.Create(innerObject.Query);
                }
            }
        }
        public ManagementScopeWrapper Scope
        {
            get
            {
                if( managementScope == null && innerObject.Scope != null )
                {
                    managementScope = new ManagementScopeWrapper(innerObject.Scope);
                }
                return managementScope;
            }
            set
            {
                // Same pattern again: after assignment the cached scope wrapper is a new one built
                // around the searcher's stored scope.
                if( Scope != value )
                {
                    innerObject.Scope = value.InnerObject;
                    managementScope = new ManagementScopeWrapper(innerObject.Scope);
                }
            }
        }

        /// <summary>
        /// Each call runs the query again. The caller owns the returned wrapper and disposes it to
        /// release the WMI collection.
        /// </summary>
        public ManagementObjectCollectionWrapper Get()
        {
            return new ManagementObjectCollectionWrapper(innerObject.Get());
        }
    }
}
