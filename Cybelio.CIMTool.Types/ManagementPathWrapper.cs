/*
 * Wraps a ManagementPath so it can be edited in a property grid. Instance members forward to the
 * inner path. The static DefaultPath keeps a cached wrapper in step with
 * ManagementPath.DefaultPath. The internal InnerObject lets the class and scope wrappers build
 * library objects from the path.
 */
using System.Linq;
using System.Management;
using System.ComponentModel;

namespace Cybelio.CIMTool.Types
{
    /// <summary>
    /// Forwards to a ManagementPath; setters marked RefreshProperties.All make a property grid
    /// re-read every field, because changing one part of a path changes the others.
    /// </summary>
    [TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
    public class ManagementPathWrapper : IObjectWrapper
    {
        ManagementPath innerObject;
        /// <summary>
        /// Shared by all instances. It is null until DefaultPath is first read, and again after
        /// DefaultPath is set to null.
        /// </summary>
        static ManagementPathWrapper defaultPath;

        /// <summary>
        /// Stores the reference without copying it, so edits made through this wrapper change the
        /// caller's ManagementPath.
        /// </summary>
        public ManagementPathWrapper(ManagementPath theObject)
        {
            innerObject = theObject;
        }
        object IObjectWrapper.InnerObject
        {
            get
            {
                return innerObject;
            }
        }

        /// <summary>
        /// The class and scope wrapper constructors read this to pass the path to the library.
        /// </summary>
        internal ManagementPath InnerObject
        {
            get
            {
                return innerObject;
            }
        }

        public ManagementPathWrapper()
        {
            innerObject = new ManagementPath( );
        }

        public ManagementPathWrapper( string path )
        {
            innerObject = new ManagementPath( path );
        }

        [RefreshProperties( RefreshProperties.All )]        
        public string ClassName
        {
            get
            {
                return innerObject.ClassName;
            }
            set
            {
                innerObject.ClassName = value;
            }
        }

        /// <summary>
        /// Lazily wraps the process-wide default path. Setting it also replaces
        /// ManagementPath.DefaultPath, which affects every later path and scope created without an
        /// explicit path.
        /// </summary>
        public static ManagementPathWrapper DefaultPath
        {
            get
            {
                if( defaultPath == null )
                {
                    // The getter wraps the library default only once. If
                    // ManagementPath.DefaultPath is later replaced other than through this setter,
                    // the cached wrapper still refers to the earlier object.
                    defaultPath = new ManagementPathWrapper( ManagementPath.DefaultPath );
                }
                return defaultPath;
            }
            set
            {
                // The cache is updated first, then the library default, so a later get returns
                // this same wrapper.
                defaultPath = value;
                if( defaultPath != null )
                {
                    ManagementPath.DefaultPath = defaultPath.innerObject;
                }
                else
                {
                    ManagementPath.DefaultPath = null;
                }
            }
        }

        /// <summary>
        /// IsClass, IsInstance and IsSingleton are read from the inner path on each call, so they
        /// follow any change made through the setters.
        /// </summary>
        public bool IsClass
        {
            get
            {
                return innerObject.IsClass;
            }
        }
        public bool IsInstance
        {
            get
            {
                return innerObject.IsInstance;
            }
        }
        public bool IsSingleton
        {
            get
            {
                return innerObject.IsSingleton;
            }
        }

        [RefreshProperties( RefreshProperties.All )]
        public string NamespacePath
        {
            get
            {
                return innerObject.NamespacePath;
            }
            set
            {
                innerObject.NamespacePath = value;
            }
        }
        [RefreshProperties( RefreshProperties.All )]
        public string Path
        {
            get
            {
                return innerObject.Path;
            }
            set
            {
                innerObject.Path = value;
            }
        }
        [RefreshProperties( RefreshProperties.All )]
        public string RelativePath
        {
            get
            {
                return innerObject.RelativePath;
            }
            set
            {
                innerObject.RelativePath = value;
            }
        }
        [RefreshProperties( RefreshProperties.All )]
        public string Server
        {
            get
            {
                return innerObject.Server;
            }
            set
            {
                innerObject.Server = value;
            }
        }

        /// <summary>
        /// Wraps a copy, so changes to the clone do not alter this path.
        /// </summary>
        public ManagementPathWrapper Clone()
        {
            // ManagementPath.Clone returns a separate path object, which the new wrapper then
            // owns.
            return new ManagementPathWrapper(innerObject.Clone( ));
        }
        public void SetAsClass()
        {
            innerObject.SetAsClass();
        }
        public void SetAsSingleton()
        {
            innerObject.SetAsSingleton();
        }
        /// <summary>
        /// Returns the inner path's text form.
        /// </summary>
        public override string ToString()
        {
            return innerObject.ToString();
        }
    }
}
