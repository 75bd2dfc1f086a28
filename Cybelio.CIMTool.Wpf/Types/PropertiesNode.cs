/*
 * Grouping node labelled "Properties" under a ClassNode, listing a PropertyNode for each property
 * the class declares itself. Properties inherited from a base class are filtered out, so a
 * subclass lists only its own.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.ComponentModel;

using Cybelio.CIMTool.Types;


namespace Cybelio.CIMTool.Wpf.Types
{
    public class PropertiesNode : NamedNodeBase
    {
        private ObservableCollection<PropertyNode> children;
        private ClassNode classNode;

        public PropertiesNode( ClassNode classNode )
        {
            Name = "Properties";
            this.classNode = classNode;
        }

        [Browsable(false)]
        public ClassNode ClassNode 
        {
            get 
            {
                return classNode;
            }
            set 
            {
                if ( classNode == value )
                    return;
                classNode = value;
                // Dropping the cached list makes the next read of Items rebuild it from the new
                // class; the Items notification tells bound views to read it again.
                children = null;
                OnPropertyChanged( "ClassNode" );
                OnPropertyChanged( "Items" );
            }
        }
        [Browsable(false)]
        public ManagementClassWrapper ManagementClass 
        {
            get 
            {
                // Reads through the current ClassNode each time, so Items always builds from the
                // class that is set at that moment.
                return classNode.ManagementClass;
            }
        }

        protected override NodeBase GetNodeParent()
        {
            return classNode;
        }
        [Browsable(false)]
        public ObservableCollection<PropertyNode> Items 
        {
            // Built on first read from the class's property collection, and again after ClassNode
            // changes. Later changes to the class itself do not show up here.
            get 
            {
                if ( children == null )
                {
                    children = new ObservableCollection<PropertyNode>();

                    foreach ( PropertyDataWrapper property in ManagementClass.Properties )
                    {
                        // IsLocal is true only for a property defined in this class rather than
                        // inherited. For example, a subclass that adds one property to a base with
                        // three lists a single entry here.
                        if ( property.IsLocal )
                        {
                            var node = new PropertyNode( this, property );
                            children.Add( node );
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
