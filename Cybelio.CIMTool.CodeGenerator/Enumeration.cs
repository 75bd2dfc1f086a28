namespace Cybelio.CIMTool.CodeGenerator
{
    /// <summary>
    /// Represents a CIM enumeration
    /// </summary>
    public class Enumeration : NamedElement
    {

    }
}
