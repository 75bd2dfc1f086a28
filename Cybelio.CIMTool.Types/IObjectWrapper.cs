/*
 * Exposes the object a wrapper holds, so Value setters can store it in unwrapped form.
 */
namespace Cybelio.CIMTool.Types
{
    public interface IObjectWrapper
    {
        object InnerObject { get; }
    }
}
