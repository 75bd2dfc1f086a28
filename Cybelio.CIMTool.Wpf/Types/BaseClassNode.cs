/*
 * Tree node labelled Inherits that sits under a class and shows that class's immediate base class.
 * The base is resolved lazily on the first read of Items: the first Derivation entry is looked up
 * among the sibling classes of the same Classes node, then in the root namespace's AllClasses map.
 * A found base is listed as this node's only child, and the class is added to that base's
 * Descendants.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Cybelio.CIMTool.Types;

namespace Cybelio.CIMTool.Wpf.Types
{
    public class BaseClassNode: NamedNodeBase
    {
        /// <summary>
        /// Null until ProcessInheritance first runs; afterwards an empty or one-element list that
        /// is never rebuilt.
        /// </summary>
        ObservableCollection<ClassNode> children;
        ClassNode classNode;
        public BaseClassNode(ClassNode classNode)
        {
            Name = "Inherits";
            this.classNode = classNode;
        }

        public ClassNode ClassNode
        {
            get
            {
                return classNode;
            }
            set
            {
                if (classNode == value)
                    return;
                classNode = value;
                OnPropertyChanged("ClassNode");
            }
        }


        public ManagementClassWrapper ManagementClass
        {
            get
            {
                return ClassNode.ManagementClass;
            }
        }

        public void ProcessInheritance()
        {
            // The null check makes the lookup happen once; a base that cannot be found leaves an
            // empty, non-null list, so the lookup is not repeated.
            if (children == null)
            {
                children = new ObservableCollection<ClassNode>();
                
                var derivation = ManagementClass.Derivation;
                // An empty derivation means the class has no base, so the node gets no children.
                if( derivation.Count > 0)
                {
                    string baseClassName = derivation[0];
                    ClassNode baseClass;
                    // Searches the classes of the same Classes node by name, ignoring case, before
                    // falling back to the root namespace.
                    baseClass = ClassNode.Parent.FindByName(baseClassName);
                    if( baseClass != null)
                    {
                        children.Add(baseClass);
                        // Records the link in both directions: the base appears under this node
                        // and this class joins the base's Descendants.
                        baseClass.Descendants.Add(ClassNode);
                    }
                    else
                    {
                        var rootNamespace = GetNodeRootNamespace();
                        if( rootNamespace.AllClasses.ContainsKey(baseClassName))
                        {
                            baseClass = rootNamespace.AllClasses[baseClassName];
                            children.Add(baseClass);
                            baseClass.Descendants.Add(ClassNode);
                        }
                    }
                }
            }
        }
        
		[Browsable(false)]
		public ObservableCollection<ClassNode> Items
		{
			get
			{
                if (children == null)
                    ProcessInheritance();
                return children;
			}
		}

        protected override NodeBase GetNodeParent()
        {
            return classNode;
        }

        protected override IList GetNodeChildren()
        {
            return Items;
        }
    }
}
