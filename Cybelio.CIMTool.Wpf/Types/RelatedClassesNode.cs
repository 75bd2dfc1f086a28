/*
 * Grouping node labelled "Related Classes" under a ClassNode. Initialize asks WMI for the classes
 * related to the owner and keeps those it can match by class name to ClassNode objects in the
 * owner's ClassesNode; ClassNode.ProcessInheritance calls it once. Items is a plain List, so it
 * raises no change notifications to a bound view.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using Cybelio.CIMTool.Types;
using System.Collections;

namespace Cybelio.CIMTool.Wpf.Types
{
    public class RelatedClassesNode : NamedNodeBase
    {
        private List<ClassNode> children;
        private ClassNode classNode;

        public RelatedClassesNode(ClassNode classNode)
        {
            Name = "Related Classes";
            children = new List<ClassNode>();
            this.classNode = classNode;
        }

        public void Initialize()
        {
            var theClass = this.ClassNode.ManagementClass;
            // Any failure, including the related-classes query itself, is swallowed, so the node
            // may end with an empty or partial list; calling Initialize again would add the same
            // classes a second time.
            try
            {
                using (var incoming = theClass.GetRelatedClasses())
                {
                    int count = 0;
                    // count tracks failed entries only: after the eleventh failure the loop stops
                    // and keeps whatever was added before.
                    foreach (var o in incoming)
                    {
                        try
                        {
                            var managementClassWrapper = o as ManagementClassWrapper;
                            if (managementClassWrapper != null)
                            {
                                // A related class is added only if it is found in the owner's
                                // ClassesNode; others are skipped without error.
                                var cimClass = ClassNode.Parent.FindByName(managementClassWrapper["__CLASS"].ToString());
                                if (cimClass != null)
                                {
                                    children.Add(cimClass);
                                }

                            }
                        }
                        catch (Exception)
                        {
                            count++;
                            if (count > 10)
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        [Browsable(false)]
        public ClassNode ClassNode 
        {
            get 
            {
                return classNode;
            }
            set 
            {
                if ( classNode == value )
                    return;
                classNode = value;
                OnPropertyChanged( "ClassNode" );
            }
        }

        [Browsable(false)]
        public List<ClassNode> Items 
        {
            get { return children; }
            set 
            {
                if ( children == value )
                    return;
                children = value; 
            }
        }
        [Browsable(false)]
        public ManagementClassWrapper ManagementClass 
        {
            get 
            {
                return ClassNode.ManagementClass;
            }
        }

        protected override NodeBase GetNodeParent()
        {
            return classNode;
        }

        protected override IList GetNodeChildren()
        {
            return Items;
        }
    }
}
