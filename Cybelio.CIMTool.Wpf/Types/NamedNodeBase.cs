/*
 * Base for tree nodes whose label is a settable name: the name is shown read-only in property
 * grids, raises PropertyChanged only when it changes, and serves as the node's display label.
 */
using System.ComponentModel;

namespace Cybelio.CIMTool.Wpf.Types
{
    

	public abstract class NamedNodeBase : NodeBase
	{
		string name;
		
		[Browsable(true)]
        [ReadOnly(true)]
        public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (name == value)
                    return;
                name = value;
                OnPropertyChanged("Name");
			}
		}

        protected override string GetNodeName()
        {
            return Name;
        }
    }
}
