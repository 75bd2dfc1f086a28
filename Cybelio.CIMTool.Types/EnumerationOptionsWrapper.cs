/*
 * Wraps WMI EnumerationOptions as a displayable element and exposes the wrapped options both typed
 * and through IObjectWrapper.
 */
using System.Management;

namespace Cybelio.CIMTool.Types
{
    public class EnumerationOptionsWrapper : BaseElement, IObjectWrapper
    {
        private EnumerationOptions innerObject;

        /// <summary>
        /// This constructor leaves the inner options unassigned, so both InnerObject properties
        /// return null.
        /// </summary>
        public EnumerationOptionsWrapper()
        {
        }

        public EnumerationOptionsWrapper( EnumerationOptions innerObject )
        {
            this.innerObject = innerObject;
        }

        public EnumerationOptions InnerObject
        {
            get
            {
                return innerObject;
            }
        }

        object IObjectWrapper.InnerObject
        {
            get
            {
                return innerObject;
            }
        }
    }
}
