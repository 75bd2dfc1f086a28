/*
 * Grouping node labelled "Namespaces" under a NamespaceNode, listing its child namespaces. On the
 * first read of Items it queries the instances of the WMI system class __NAMESPACE in the parent's
 * scope, which connects that scope if needed, and creates one NamespaceNode per instance, sorted
 * by name. The list is built once, so namespaces created later are not picked up.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management;
using Cybelio.CIMTool.Types;
using System.Collections;

namespace Cybelio.CIMTool.Wpf.Types
{
    public class NamespacesNode : NamedNodeBase
    {
        private ObservableCollection<NamespaceNode> children;
        NamespaceNode parent;
        public NamespacesNode(NamespaceNode parent)
        {
            this.parent = parent;

            Name = "Namespaces";
        }
        public string GetManagementScopePath()
        {
            // Delegates to the owning namespace; this node adds no path segment of its own, so a
            // child namespace's path goes straight from the parent namespace's path to its own
            // name.
            return parent.GetManagementScopePath();
        }

        [Browsable(false)]
        public ManagementScopeWrapper ManagementScope 
        {
            get 
            {
                return parent.ManagementScope;
            }
        }
        [Browsable(false)]
        public NamespaceNode Parent 
        { 
            get 
            { 
                return parent;
            }
            set 
            {
                if ( parent == value )
                    return;
                parent = value;
                OnPropertyChanged( "Parent" );
            }
        }

        protected override NodeBase GetNodeParent()
        {
            return Parent;
        }

        [Browsable(false)]
        public ObservableCollection<NamespaceNode> Items 
        {
            get
            {
                if ( children == null )
                {
                    // Assigned before the query, so if the query throws, the empty collection
                    // stays and later reads return it without querying again.
                    children = new ObservableCollection<NamespaceNode>();

                    ObjectGetOptions getOptions = new ObjectGetOptions();
                    ManagementPathWrapper path = new ManagementPathWrapper("__NAMESPACE");
                    using ( ManagementClassWrapper managementClass = new ManagementClassWrapper(ManagementScope, path, getOptions) )
                    {
                        using ( ManagementObjectCollectionWrapper instances = managementClass.GetInstances())
                        {
                            List<NamespaceNode> namespaces = new List<NamespaceNode>();

                            foreach ( ManagementObjectWrapper instance in instances )
                            {
                                string name = instance.GetString( "Name" );

                                // Only the name is kept; each child gets this node as Parent,
                                // which gives it its scope path, and it opens its own connection
                                // only when its scope is read.
                                var namespaceNode = new NamespaceNode();
                                namespaceNode.Parent = this;
                                namespaceNode.Name = name;
                                namespaces.Add( namespaceNode );

                            }
                            // The sort uses string.CompareTo, a culture-sensitive comparison;
                            // adding the sorted list one item at a time fills the observable
                            // collection in that order.
                            namespaces.Sort( (NamespaceNode a, NamespaceNode b) =>
                            {
                                return a.Name.CompareTo( b.Name );
                            } );
                            namespaces.ForEach( element => { children.Add( element ); } );
                        }
                    }
                }
                return children;
            }
        }

        protected override IList GetNodeChildren()
        {
            return Items;
        }
    }
}
