/*
 * Base for every tree node: subclasses supply a name and children, the display label is that name,
 * and the root namespace is found by walking parent links upward until an override answers or a
 * node without a parent yields null.
 */
using System.Collections;
using Cybelio.CIMTool.Types;

namespace Cybelio.CIMTool.Wpf.Types
{
	public abstract  class NodeBase : BaseElement
	{
        protected abstract string GetNodeName();
        protected abstract IList GetNodeChildren();

        protected virtual NodeBase GetNodeParent()
        {
            return null;
        }

        public override string GetDisplayLabel()
		{
            return GetNodeName();
		}

        internal virtual RootNamespace GetNodeRootNamespace()
        {
            var parent = GetNodeParent();
            if (parent != null)
                return parent.GetNodeRootNamespace();
            return null;
        }

	}
}
