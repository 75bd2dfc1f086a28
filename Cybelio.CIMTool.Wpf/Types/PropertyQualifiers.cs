/*
 * Qualifier list of one property; the base class builds the Qualifier entries, and this type makes
 * the owning PropertyNode their tree parent, even though PropertyNode lists those entries as its
 * own children.
 */
using Cybelio.CIMTool.Types;

namespace Cybelio.CIMTool.Wpf.Types
{
    public class PropertyQualifiers : QualifiersBase
    {
        public PropertyNode propertyNode;

        public PropertyQualifiers(PropertyNode thePropertyNode, QualifierDataCollectionWrapper theQualifiers)
            : base(theQualifiers)
        {
            propertyNode = thePropertyNode;
        }

        public PropertyNode PropertyNode 
        {
            get 
            {
                return propertyNode;
            }
        }

        protected override NodeBase GetNodeParent()
        {
            return propertyNode;
        }
    }
}
