/*
 * Wraps a WMI namespace connection and exposes what it holds: its child namespaces and its class
 * definitions. Both are read lazily from WMI and cached for the life of the wrapper, and reading
 * either one connects first if needed. GetData turns the scope, its namespaces and its classes
 * into plain data objects. GetHierarchy builds a class tree from the same cached class list. The
 * static helpers create a scope for a path and return its data in one call.
 */
using System;
using System.Linq;
using System.Management;
using System.ComponentModel;
using System.IO;
using Cybelio.CIMTool.Data;

namespace Cybelio.CIMTool.Types
{
    [TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
    public class ManagementScopeWrapper : BaseElement, IObjectWrapper
    {
        ManagementScope innerObject;
        /// <summary>
        /// Both lists are filled on first read and never rebuilt, so changes in WMI after that
        /// point are not seen.
        /// </summary>
        BindingListEx<ManagementScopeWrapper> namespaces;
        BindingListEx<ManagementClassWrapper> classes;
        /// <summary>
        /// Cached wrapper around the scope's path; the Path setter clears it.
        /// </summary>
        ManagementPathWrapper path;

        public ManagementScopeWrapper()
        {
            innerObject = new ManagementScope();
        }

        public ManagementScopeWrapper( ManagementPathWrapper thePath )
        {
            innerObject = new ManagementScope(thePath.InnerObject);
        }

        public ManagementScopeWrapper( string thePath )
        {
            innerObject = new ManagementScope(thePath);
        }

        public ManagementScopeWrapper( ManagementPathWrapper path, ConnectionOptions options )
        {
            innerObject = new ManagementScope(path.InnerObject, options);
        }

        public ManagementScopeWrapper( string path, ConnectionOptions options )
        {
            innerObject = new ManagementScope(path, options);
        }


        public ManagementScopeWrapper(ManagementScope theObject)
        {
            innerObject = theObject;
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

        [Browsable( false )]
        public ManagementScope InnerObject
        {
            get
            {
                return innerObject;
            }
        }

        

        public string Name 
        {
            get
            {
                string path = Path.Path;
                // For example, the path \\.\ROOT\CIMv2 gives CIMv2, while a path with no slash or
                // backslash gives an empty string.
                int index = path.LastIndexOfAny(new char[] { '\\', '/' });
                if (index >= 0)
                {
                    return path.Substring(index + 1);
                }
                return string.Empty;
            }
        }

        public override string GetDisplayLabel()
        {
            return Name;
        }

        public bool IsConnected
        {
            
            get
            {
                return InnerObject.IsConnected;
            }
        }
        public ConnectionOptions Options
        {
            get
            {
                return InnerObject.Options;
            }
            set
            {
                InnerObject.Options = value;
            }
        }

        public ManagementPathWrapper Path
        {
            get
            {
                if( path == null )
                {
                    path = new ManagementPathWrapper( InnerObject.Path );
                }
                return path;
            }
            set
            {
                if( path == value )
                    return;
                // Clearing the cache makes the next get wrap whatever the scope now holds. A null
                // value clears only the cache, so the scope keeps its old path and the next get
                // wraps that path again.
                path = null;
                if( value != null )
                {
                    InnerObject.Path = value.InnerObject;
                }
            }
        }

        public void Connect()
        {
            InnerObject.Connect();
        }

        [Browsable( false )]
        public BindingListEx<ManagementScopeWrapper> Namespaces
        {
            get
            {
                if( namespaces == null )
                {
                    // Listing needs a live connection. If Connect throws, the cache is still null
                    // and the next read tries again.
                    if( IsConnected == false )
                    {
                        Connect();
                    }
                    namespaces = new BindingListEx<ManagementScopeWrapper>( );

                    ObjectGetOptions options = new ObjectGetOptions( );
                    // Each instance of the __NAMESPACE system class in this scope names one child
                    // namespace.
                    ManagementPathWrapper path = new ManagementPathWrapper( "__NAMESPACE" );
                    ManagementClassWrapper cl = new ManagementClassWrapper( this, path, options );
                    using( cl )
                    {
                        using (ManagementObjectCollectionWrapper instances = cl.GetInstances())
                        {
                            foreach (ManagementObjectWrapper instance in instances)
                            {
                                // The child path is this scope's namespace path joined to the
                                // instance's Name with a backslash; for example, \\.\ROOT and
                                // CIMv2 give \\.\ROOT\CIMv2.
                                string ns = Path.NamespacePath + @"\" + instance["Name"].ToString();
                                ManagementScopeWrapper newObject = new ManagementScopeWrapper(ns);
                                namespaces.Add(newObject);
                            }
                        }
                    }

                }
                return namespaces;
            }
        }

        [Browsable( false )]
        public BindingListEx<ManagementClassWrapper> Classes
        {
            get
            {
                if (classes == null)
                {
                    if (IsConnected == false)
                    {
                        Connect();
                    }
                    classes = new BindingListEx<ManagementClassWrapper>();
                    // Selecting from meta_class in WQL returns class definitions rather than
                    // instances, so each result is a ManagementClass.
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(innerObject,new WqlObjectQuery("select * from meta_class"));
                    using( searcher )
                    using( ManagementObjectCollection results = searcher.Get( ) )
                    {
                        foreach( ManagementClass managementClass in results )
                        {
                            string name = managementClass["__CLASS"].ToString();
                            // System classes, whose names start with two underscores, are left
                            // out. Their ManagementClass is disposed at once because nothing keeps
                            // it, while each kept class hands its ManagementClass to the wrapper.
                            if (name.StartsWith("__") == false)
                            {
                                ManagementClassWrapper mcw = new ManagementClassWrapper(managementClass);
                                classes.Add(mcw);
                            }
                            else
                            {
                                managementClass.Dispose();
                            }
                        }
                    }
                }
                return classes;
            }
        }

        /// <summary>
        /// Reading Namespaces and Classes here loads them, connecting first, if that has not
        /// happened yet, so WMI errors can surface from this call.
        /// </summary>
        public ManagementScopeData GetData()
        {
            ManagementScopeData data = new ManagementScopeData();
            data.Name = this.Name;
            data.Path = InnerObject.Path.NamespacePath;
            foreach (ManagementScopeWrapper ns in Namespaces)
            {
                ManagementScopeBaseData nsData = new ManagementScopeBaseData();
                // Each namespace entry's path is built the same way the Namespaces list built it:
                // the inner path's namespace, a backslash, then the child's Name.
                nsData.Path = InnerObject.Path.NamespacePath + @"\" + ns.Name;
                nsData.Name = ns.Name;
                
                data.Namespaces.Add(nsData);
            }
            foreach (ManagementClassWrapper cl in Classes)
            {
                ManagementClassData clData = new ManagementClassData();
                cl.AssignTo( clData );
                data.Classes.Add(clData);
            }
            return data;
        }

        /// <summary>
        /// Only Win32 classes whose names do not contain "Perf" become roots, and only when they
        /// have no parent or their direct parent does not match that filter; the others come under
        /// their parent. Each root then brings its whole subclass tree, without the filter.
        /// </summary>
        public Cybelio.CIMTool.Data.Hierarchy GetHierarchy()
        {
            Cybelio.CIMTool.Data.Hierarchy result = new Cybelio.CIMTool.Data.Hierarchy();
            // The root node has an empty name and holds only the chosen top-level classes.
            result.name = string.Empty;
            foreach (ManagementClassWrapper cl in Classes)
            {
                if (cl.Name.StartsWith("Win32") && cl.Name.IndexOf("Perf") < 0)
                {
                    if (cl.Derivation.Count == 0)
                    {
                        result.children.Add(cl.GetHierarchy());
                    }
                    // For example, Win32_Process, whose direct parent is CIM_Process, becomes a
                    // root. A Win32 class whose parent is another non-Perf Win32 class is reached
                    // through that parent's subtree instead. The two tests exclude each other, so
                    // no class is added twice here.
                    if (cl.Derivation.Count > 0)
                    {
                        string classname = cl.Derivation[0];
                        if (!(classname.StartsWith("Win32") && classname.IndexOf("Perf") < 0))
                        {
                            result.children.Add(cl.GetHierarchy());
                        }
                    }
                }
            }
            return result;
        }

        public static Cybelio.CIMTool.Data.ManagementScopeData GetRootData()
        {
            // The dot names the local computer, so this reads the CIMv2 namespace under ROOT on
            // this machine.
            ManagementScopeWrapper scope = new ManagementScopeWrapper(@"\\.\ROOT\CIMv2");

            return scope.GetData();
        }

        public static Cybelio.CIMTool.Data.ManagementScopeData GetScopeData( string path )
        {
            // The new scope is not connected yet; GetData connects it when it first lists
            // namespaces.
            ManagementScopeWrapper scope = new ManagementScopeWrapper(path);

            return scope.GetData();
        }

    }
}
