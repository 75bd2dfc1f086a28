/*
 * Wraps a WMI ManagementObject for display and editing, adding its path and scope to what the base
 * wrapper provides. Path and Scope are wrapped on first read and cached. Their setters push the
 * new value into the inner object and clear the cache, so the next read wraps what the object now
 * holds. AssignTo copies the base data first and then adds the path.
 */
using System.ComponentModel;
using System.Management;
using Cybelio.CIMTool.Data;

namespace Cybelio.CIMTool.Types
{
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    public class ManagementObjectWrapper : ManagementBaseObjectWrapper
    {
        private ManagementScopeWrapper scope;
        private ManagementPathWrapper path;
        public ManagementObjectWrapper( ManagementObject theObject )
            : base( theObject, false )
        {
        }

        public ManagementObjectWrapper()
        {
            this.innerObject = new ManagementObject();
        }

        /// <summary>
        /// Lets derived classes decide whether an empty ManagementObject is created; with false,
        /// this constructor doesn't assign innerObject, and that must happen before Path, Scope or
        /// Get are used.
        /// </summary>
        protected ManagementObjectWrapper( bool createInnerObject )
        {
            if ( createInnerObject )
            {
                this.innerObject = new ManagementObject();
            }
        }


        
        /// <summary>
        /// The cast throws InvalidCastException if the base holds some other kind of management
        /// object.
        /// </summary>
        ManagementObject InnerObject
        {
            get
            {
                return (ManagementObject)innerObject;
            }
        }

        /// <summary>
        /// The base copies its part first. Data must be a ManagementObjectData, or the cast throws,
        /// and reading Path creates the cached wrapper if there isn't one yet.
        /// </summary>
        public override void AssignTo( ManagementBaseObjectData data )
        {
            base.AssignTo( data );

            var moData = (ManagementObjectData)data;
            moData.Path = Path.Path;
        }

        public ManagementPathWrapper Path
        {
            get
            {
                if ( path == null )
                {
                    path = new ManagementPathWrapper( InnerObject.Path );
                }
                return path;
            }
            // The value itself isn't cached; the next read wraps the inner object's own path
            // instead. Null only clears the cache and leaves the inner path as it was.
            set
            {
                if ( path == value )
                {
                    return;
                }
                path = null;
                if ( value != null )
                {
                    InnerObject.Path = value.InnerObject;
                }
            }
        }

        public ManagementScopeWrapper Scope
        {
            get
            {
                if ( scope == null )
                {
                    scope = new ManagementScopeWrapper( InnerObject.Scope );
                }
                return scope;
            }
            // As with Path, the inner object keeps a copy of the scope, so the cache is cleared and
            // the next read wraps that copy; null only clears the cache.
            set
            {
                if ( scope == value )
                {
                    return;
                }
                scope = null;
                if ( value != null )
                {
                    InnerObject.Scope = value.InnerObject;
                }
            }
        }

        /// <summary>
        /// Loads the object from its path and rebuilds the cached collections from it.
        /// </summary>
        public void Get()
        {
            // Initialize must follow the load, or it would rebuild from the data held before the
            // Get.
            InnerObject.Get();
            Initialize();
        }
    }
}
