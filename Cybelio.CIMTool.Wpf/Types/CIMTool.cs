/*
 * Root node of the tree, always named Root, whose children are the Classes and Namespaces nodes of
 * a RootNamespace created with it. It also holds the currently selected node and raises
 * PropertyChanged when a different node object is selected.
 */
using System.Collections;
using System.Collections.ObjectModel;
using Cybelio.CIMTool.Types;

namespace Cybelio.CIMTool.Wpf.Types
{
    /// <remarks>
    /// This class represent the root node in the tree, and will always be visible.
    /// </remarks>
	public class CIMTool : NodeBase
	{
        NodeBase selectedItem;
		ObservableCollection<NodeBase> items;
        RootNamespace rootNamespace;
	    public CIMTool()
	    {
            rootNamespace = new RootNamespace();
	    }
       
		
		public string Name
		{
			get
			{
                return "Root";
			}
		}
		
		public ObservableCollection<NodeBase> Items
		{
			get
			{
                // Built on first read with Classes before Namespaces; later reads return the same
                // collection.
                if (items == null)
                {
                    items = new ObservableCollection<NodeBase>();
                    items.Add(rootNamespace.Classes);
                    items.Add(rootNamespace.Namespaces);
                }
                return items;
			}
		}

        public NodeBase SelectedItem
        {
            get
            {   
                return selectedItem;
            }
            set
            {
                // Reference equality is used, so a distinct node object counts as a change even if
                // it compares equal.
                if (object.ReferenceEquals(selectedItem, value))
                    return;
                selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        protected override string GetNodeName()
        {
            return Name;
        }

        protected override IList GetNodeChildren()
        {
            return Items;
        }
	}
}
