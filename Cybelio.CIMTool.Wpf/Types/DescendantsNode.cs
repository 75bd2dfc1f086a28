/*
 * Grouping node labelled "Descendants" under a ClassNode, holding the subclasses of that class in
 * an ObservableCollection that starts empty. Nothing here fills it; ClassNode exposes the same
 * collection through its Descendants property, so anything added there appears under this node.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.ComponentModel;

using Cybelio.CIMTool.Types;


namespace Cybelio.CIMTool.Wpf.Types
{
    public class DescendantsNode : NamedNodeBase
    {
        private ObservableCollection<ClassNode> children;
        private ClassNode classNode;

        public DescendantsNode(ClassNode classNode)
        {
            Name = "Descendants";
            children = new ObservableCollection<ClassNode>();
            this.classNode = classNode;
        }
        [Description( "Items contains the descendants of this class" )]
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
                OnPropertyChanged( "ClassNode" );
            }
        }
        [Browsable(false)]
        public ObservableCollection<ClassNode> Items 
        {
            get { return children; }
            // Unlike the ClassNode setter, replacing the collection raises no PropertyChanged.
            set 
            {
                if ( children == value )
                    return;
                children = value; 
            }
        }
        [Browsable(false)]
        public ManagementClassWrapper ManagementClass 
        {
            get 
            {
                // Reads through ClassNode on every access, so it follows any change of ClassNode.
                return ClassNode.ManagementClass;
            }
            
        }

        protected override NodeBase GetNodeParent()
        {
            return classNode;
        }

        /// <summary>
        /// The tree children are the descendant ClassNode objects themselves.
        /// </summary>
        protected override IList GetNodeChildren()
        {
            return Items;
        }
    }
}
