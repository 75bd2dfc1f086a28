/*
 * Graph vertex for a class, built either from a ClassNode, whose name it copies, or from a bare
 * name, and raising PropertyChanged when Name changes so the graph view can relabel it.
 */
using System;
using System.ComponentModel;
using Cybelio.CIMTool.Wpf.Types;

namespace Cybelio.CIMTool.Wpf.Controls
{

	public class ScopeViewVertex : INotifyPropertyChanged
    {
        private ClassNode classNode;
        private string name;

        public ScopeViewVertex(ClassNode theClassNode)
        {
            if (theClassNode == null)
                throw new ArgumentNullException("theClassNode");
            classNode = theClassNode;
            name = theClassNode.Name;
        }

        public ScopeViewVertex( string theName)
        {
            name = theName;
        }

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

        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override string ToString()
        {
            // When built from a ClassNode, this reports the class's own name rather than the Name
            // property, so renaming the vertex does not change this text.
            return classNode != null ? classNode.Name : name;
        }
	}
}
