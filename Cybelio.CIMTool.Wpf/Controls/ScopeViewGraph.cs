/*
 * Names a bidirectional QuickGraph graph of ScopeViewVertex nodes joined by ScopeViewEdge edges,
 * passing the parallel-edge flag and initial vertex capacity straight to the base constructors.
 */
using QuickGraph;

namespace Cybelio.CIMTool.Wpf.Controls
{


	public class ScopeViewGraph : BidirectionalGraph<ScopeViewVertex, ScopeViewEdge>
	{
        public ScopeViewGraph()
		{
		}

        public ScopeViewGraph(bool allowParallelEdges)
            : base(allowParallelEdges)
		{
		}

        public ScopeViewGraph(bool allowParallelEdges, int vertexCapacity)
            : base(allowParallelEdges, vertexCapacity)
		{
		}
	}
}
