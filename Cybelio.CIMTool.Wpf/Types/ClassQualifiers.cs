/*
 * Qualifier list of one class: the base class turns each qualifier of the wrapper's collection
 * into a Qualifier, and this type adds the link that makes the owning ClassNode its tree parent.
 */
using Cybelio.CIMTool.Types;
using System.ComponentModel;

namespace Cybelio.CIMTool.Wpf.Types
{
    public class ClassQualifiers : QualifiersBase
    {
        public ClassNode classNode;

        public ClassQualifiers(ClassNode theClassNode, QualifierDataCollectionWrapper theQualifiers)
            : base(theQualifiers)
        {
            classNode = theClassNode;
        }

        [Browsable(false)]
        public ClassNode ClassNode 
        {
            get 
            {
                return classNode;
            
            }

        }

        protected override NodeBase GetNodeParent()
        {
            return classNode;
        }
    }
}
