/*
 * Tree node for one WMI namespace, with two lazily created children: a Namespaces node listing
 * child namespaces and a Classes node. Its scope path is built by walking up through the parent
 * NamespacesNode, and the WMI connection is opened only on the first read of ManagementScope.
 * Constructing the node itself opens no connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Cybelio.CIMTool.Types;
using System.Collections;
using System.Management;


namespace Cybelio.CIMTool.Wpf.Types
{
    public class NamespaceNode : NamedNodeBase
    {
        private ObservableCollection<NamedNodeBase> children;
        private NamespacesNode parent ;
        private ManagementScopeWrapper managementScope;

        /// <summary>
        /// Recursive: the parent NamespacesNode returns its own parent's path, so a node named
        /// CIMV2 under the root gives \\.\ROOT\CIMV2; a node with no parent falls back to the root
        /// path.
        /// </summary>
        internal virtual string GetManagementScopePath()
        {
            if (Parent != null)
            {
                return String.Format("{0}\\{1}", Parent.GetManagementScopePath(), Name);
            }
            else
            {
                return @"\\.\ROOT";
            }
        }
        private void Connect()
        {
            ConnectionOptions options = new ConnectionOptions();
            // Asks for the privileges the caller holds to be enabled for operations made through
            // this scope.
            options.EnablePrivileges = true;
            var path = GetManagementScopePath();
            managementScope = new ManagementScopeWrapper(path, options);
            managementScope.Connect();
        }
        public ManagementScopeWrapper ManagementScope 
        {
            get 
            {
                // The first read connects, so any code that reads the scope, such as listing child
                // namespaces, may wait on the connection.
                if (managementScope == null)
                    Connect();
                return managementScope;
            }
        }

        [Browsable(false)]
        public NamespacesNode Parent 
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

        private ClassesNode classes;
        private NamespacesNode namespaces;

        [Browsable(false)]
        public ClassesNode Classes
        {
            get
            {
                if ( classes == null )
                {
                    classes = new ClassesNode( this );
                }
                return classes;
            }
        }
        [Browsable(false)]
        public NamespacesNode Namespaces
        {
            get 
            {
                if(namespaces == null)
                {
                    namespaces = new NamespacesNode(this);
                }
                return namespaces;
            }
        }

        protected override NodeBase GetNodeParent()
        {
            return Parent;
        }

        [Browsable(false)]
        public ObservableCollection<NamedNodeBase> Items 
        {
            get
            {
                if ( children == null )
                {
                    children = new ObservableCollection<NamedNodeBase>();
                    // Child namespaces are listed before classes in the tree.
                    children.Add( Namespaces );
                    children.Add( Classes );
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
