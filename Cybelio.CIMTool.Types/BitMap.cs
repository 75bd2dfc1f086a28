/*
 * Holds a bindable list of BitMapEntry items, whose positions supply default entry values.
 */
using System.Management;

namespace Cybelio.CIMTool.Types
{
    public class BitMap : BindingListEx<BitMapEntry>
    {
        public BitMap()
        {
        }
    }
}
