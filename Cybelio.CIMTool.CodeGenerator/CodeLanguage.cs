/*
 * Enumerates the output languages the code generator can be asked to emit.
 */
namespace Cybelio.CIMTool.CodeGenerator
{
    public enum CodeLanguage
    {
        CSharp,
        JScript,
        VB,
        Mcpp
    };

}
