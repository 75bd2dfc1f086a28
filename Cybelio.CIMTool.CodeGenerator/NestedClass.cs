namespace Cybelio.CIMTool.CodeGenerator
{
    using Cybelio.CIMTool.Types;
    /// <summary>
    /// Summary description for NestedClass.
    /// </summary>
    public class NestedClass : Class
    {
        /// <summary>
        /// Constructor for the NestedClass class.
        /// </summary>
        public NestedClass(Namespace theNamespace, Class theClass, ManagementClassWrapper theManagementClass): base(theNamespace,theManagementClass)
        {

        }
    }


    /// <summary>
    /// Summary description for NestedEnumeration.
    /// </summary>
    public class NestedEnumeration : Enumeration
    {
        /// <summary>
        /// Constructor for the NestedEnumeration class.
        /// </summary>
        public NestedEnumeration()
            : base()
        {

        }
    }

}
