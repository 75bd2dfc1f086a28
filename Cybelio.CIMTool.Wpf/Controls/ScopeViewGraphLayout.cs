using GraphSharp.Controls;

namespace Cybelio.CIMTool.Wpf.Controls
{


    //implements the visual layout of the graph
    public class ScopeViewGraphLayout : GraphSharp.Controls.GraphLayout<ScopeViewVertex, ScopeViewEdge, ScopeViewGraph>
	{
	}
}
