/*
 * Tree node that lists the classes of one namespace, reached through its parent NamespaceNode. On
 * the first read of Items it queries class definitions through the parent's management scope,
 * leaves out system classes, sorts the rest by name and caches them, then processes each class's
 * inheritance once all are loaded. FindByName searches that cached list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Cybelio.CIMTool.Types;

namespace Cybelio.CIMTool.Wpf.Types
{
    
	public class ClassesNode : NamedNodeBase
	{
        ObservableCollection<ClassNode> children;
        NamespaceNode parent;

	    public ClassesNode(NamespaceNode parent)
	    {
	        this.parent = parent;
            Name = "Classes";
	    }

	    /// <summary>
	    /// Delegates to the owning namespace, so the path and scope are always those of the parent
	    /// node.
	    /// </summary>
	    public string GetManagementScopePath()
	    {
            return parent.GetManagementScopePath();
	    }

        public ManagementScopeWrapper ManagementScope
        {
            get
            {
                return parent.ManagementScope;
            }
        }

        [Browsable(false)]
        public NamespaceNode Parent
        {
            get
            {
                return parent;
            }
            set
            {
                if (parent == value)
                    return;
                parent = value;
                OnPropertyChanged("Parent");
            }
        }

        protected override NodeBase GetNodeParent()
        {
            return Parent;
        }

        [Browsable(false)]
        public   ObservableCollection<ClassNode> Items
		{
			get
			{
                if (children == null)
                {
                    // children is assigned before the query runs, so a query that throws leaves an
                    // empty collection that later reads return without querying again.
                    children = new ObservableCollection<ClassNode>();
                    // In WQL, meta_class selects class definitions rather than instances.
                    const string qryStr = @"select * from meta_class";
                    var query = new WqlObjectQueryWrapper(qryStr);
                    using (var searcher = new ManagementObjectSearcherWrapper(ManagementScope, query, null))
                    {
                        var results = searcher.Get();
                        List<ClassNode> classNodes = new List<ClassNode>();
                        foreach (ManagementClassWrapper obj in results)
                        {
                            string name = obj["__CLASS"].ToString();
                            // Names beginning with a double underscore are WMI system classes and
                            // are left out.
                            if( name.StartsWith("__"))
                                continue;
                            ClassNode classNode = new ClassNode(this, name, obj);
                            classNodes.Add(classNode);
                        }

                        // String.CompareTo compares culture-sensitively; for example Win32_Process
                        // sorts before Win32_Service.
                        classNodes.Sort((first, second) =>
                        {
                            return first.Name.CompareTo(second.Name);
                        });
                        classNodes.ForEach((element) =>
                        {
                            children.Add(element);
                        }
                        );
                    }

                    // Runs only after children is completely filled, so FindByName, which searches
                    // children, sees every class of this namespace during this loop.
                    foreach( var item in children)
                    {
                        item.ProcessInheritance();
                    }
                }
                return children;
			}
		}

        protected override IList GetNodeChildren()
        {
            return Items;
        }

        public ClassNode FindByName(string theName)
        {
            // Searches only the cached children, so Items must have been read first.
            foreach (var item in children)
            {
                // The true argument makes the match case-insensitive, so win32_process finds
                // Win32_Process; the first match is returned.
                if( string.Compare(item.Name,theName,true) == 0 )
                {
                    return item;
                }
            }
            return null;
        }
	}
}
