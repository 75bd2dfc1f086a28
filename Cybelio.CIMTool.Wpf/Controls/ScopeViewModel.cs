/*
 * View model behind the class-graph display: it holds the list of layout algorithm names, the
 * chosen one and the graph to draw. SetNamespace rebuilds the graph from a namespace node, with
 * one vertex per class and one labelled edge per base-to-derived link found inside that namespace,
 * then raises a single Graph change so the bound view redraws once with the finished graph.
 */
using System.ComponentModel;
using Cybelio.CIMTool.Wpf.Types;

namespace Cybelio.CIMTool.Wpf.Controls
{
	public class ScopeViewModel : INotifyPropertyChanged
	{

		private string layoutAlgorithmType;
        private BindingList<string> layoutAlgorithmTypes = new BindingList<string>();
		private ScopeViewGraph graph;

		public ScopeViewModel()
		{
			// Parallel edges are allowed; SetNamespace later replaces this empty graph.
			graph = new ScopeViewGraph(true);
            
            layoutAlgorithmTypes.Add("BoundedFR");
            layoutAlgorithmTypes.Add("Circular");
            layoutAlgorithmTypes.Add("CompoundFDP");
            layoutAlgorithmTypes.Add("EfficientSugiyama");
            layoutAlgorithmTypes.Add("FR");
            layoutAlgorithmTypes.Add("ISOM");
            layoutAlgorithmTypes.Add("KK");
            layoutAlgorithmTypes.Add("LinLog");
            layoutAlgorithmTypes.Add("Tree");
            // Assigned through the property, so PropertyChanged is raised for the default choice
            // too.
            LayoutAlgorithmType = "EfficientSugiyama";            
		}

        public void SetNamespace( NamespaceNode theNamespace )
        {
            // The old graph is dropped rather than cleared, and the field is set directly, so
            // nothing is announced until the Graph notification after all vertices and edges are
            // in place.
            this.graph = new ScopeViewGraph(true);

            var dictionary = new System.Collections.Generic.Dictionary<string, ScopeViewVertex>();
            // Reading Items on a ClassesNode runs its class query on first use; Add throws
            // ArgumentException if two classes share a name.
            foreach (var classNode in theNamespace.Classes.Items)
            {
                dictionary.Add(classNode.Name, new ScopeViewVertex(classNode));
            }

            foreach (var v in dictionary.Values)
            {
                Graph.AddVertex(v);
            }
            ScopeViewVertex from;
            foreach (var classNode in theNamespace.Classes.Items)
            {
                if( dictionary.TryGetValue(classNode.Name, out from))
                {
                    var baseClass = classNode.Base;
                    if (baseClass != null)
                    {
                        ScopeViewVertex to;
                        // Only bases found in this namespace's class list get an edge; the base
                        // vertex becomes the edge source and the derived class its target,
                        // labelled Inherits.
                        if (dictionary.TryGetValue(baseClass.Name, out to))
                        {
                            AddNewGraphEdge(to, from, "Inherits");
                        }
                    }
                }
            }

            OnPropertyChanged("Graph");
        }

        private ScopeViewEdge AddNewGraphEdge(ScopeViewVertex from, ScopeViewVertex to, string relationshipType)
        {
            var edge = new ScopeViewEdge(from, to, relationshipType);
            Graph.AddEdge(edge);
            return edge;
        }

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string info)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(info));
		}

        public BindingList<string> LayoutAlgorithmTypes
        {
            get
            {
                return layoutAlgorithmTypes;
            }
        }

		public string LayoutAlgorithmType
		{
			get
			{
				return layoutAlgorithmType;
			}
			set
			{
				// Unlike the other setters here, this raises PropertyChanged on every assignment,
				// even when the value is unchanged.
				layoutAlgorithmType = value;
				OnPropertyChanged("LayoutAlgorithmType");
			}
		}

		public ScopeViewGraph Graph
		{
			get
			{
				return graph;
			}
			set
			{
				graph = value;
				OnPropertyChanged("Graph");
			}
		}
	}
}
