/*
 * Defines a QuickGraph edge between two ScopeViewVertex objects that carries a text label, used
 * for the relationship name, and raises PropertyChanged when that label is replaced so a bound
 * graph view can refresh it.
 */
using System.ComponentModel;
using QuickGraph;

namespace Cybelio.CIMTool.Wpf.Controls
{
	public class ScopeViewEdge : Edge<ScopeViewVertex>, INotifyPropertyChanged
	{
        private string name;
		public ScopeViewEdge(ScopeViewVertex source, ScopeViewVertex target, string theName) : base(source, target)
		{
            name = theName;
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		private void OnPropertyChanged(string info)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(info));
		}

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Assigning the same string again returns early, so no notification is raised for
                // an unchanged name.
                if (name == value)
                    return;
                name = value;
                OnPropertyChanged("Name");
            }
        }

	}
}
