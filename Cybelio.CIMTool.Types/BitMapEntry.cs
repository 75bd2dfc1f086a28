/*
 * Holds one named entry of a bit map and keeps a link to the list that owns it, so an entry
 * without an explicit value can fall back to its position in that list. The Name and Value setters
 * do nothing when the new value equals the current one, and the name doubles as the display label.
 */
using System;
using System.Management;

namespace Cybelio.CIMTool.Types
{
    public class BitMapEntry : BaseElement
    {
        private BitMap bitMap;
        private string name;
        private long? value;

        public BitMapEntry( BitMap valueMap )
        {
            this.bitMap = valueMap;
        }


        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if ( name == value )
                {
                    return;
                }
                name = value;
            }
        }

        public override string GetDisplayLabel()
        {
            return Name;
        }

        /// <summary>
        /// With no explicit value, the getter returns the entry's index in the owning list, so the
        /// third entry reads as 2; setting null brings this fallback back.
        /// </summary>
        public long? Value
        {
            get
            {
                if ( !value.HasValue )
                {
                    return bitMap.IndexOf( this );
                }
                return value;
            }
            set
            {
                if ( this.value == value )
                {
                    return;
                }
                this.value = value;
            }
        }
    }
}
