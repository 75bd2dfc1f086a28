using System;
using System.Management;

namespace Cybelio.CIMTool.Types
{
    /// <summary>
    /// Common base for class members, holding the name and the origin class.
    /// </summary>
    [System.ComponentModel.TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
    public class MemberDataWrapper : BaseElement
    {
        /// <summary>
        /// Gets the name of the member.
        /// </summary>
        string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public override string GetDisplayLabel()
        {
            return Name;
        }

        /// <summary>
        /// Gets the name of the Managed Object in which the member is
        /// defined.
        /// </summary>
        string origin;
        public string Origin
        {
            get
            {
                return origin;
            }
            set
            {
                origin = value;
            }
        }
        public MemberDataWrapper()
        {
        }

    }
}
