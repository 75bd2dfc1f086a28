/*
 * Top of the namespace tree, fixed to the local machine's ROOT namespace. It holds the AllClasses
 * registry, which each ClassNode joins by path, and it returns itself as the root namespace.
 */
using System;
using System.Collections.Generic;

using Cybelio.CIMTool.Types;

namespace Cybelio.CIMTool.Wpf.Types
{
    public class RootNamespace : NamespaceNode
    {
        private Dictionary<string, ClassNode> allClasses;

        public RootNamespace()
        {
            Name = "ROOT";
            allClasses = new Dictionary<string, ClassNode>();
        }

        internal override string GetManagementScopePath()
        {
            return @"\\.\ROOT";
        }
        public Dictionary<String, ClassNode> AllClasses 
        {
            get 
            {
                return allClasses;
            }
        }

        internal override RootNamespace GetNodeRootNamespace()
        {
            return this;
        }
    }
}
