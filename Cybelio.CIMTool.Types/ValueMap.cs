/*
 * Models an editable value map as a bindable list of named entries. An entry with no explicit
 * number takes its position in the owning list as its value.
 */
using System;

namespace Cybelio.CIMTool.Types
{
    public class ValueMap : BindingListEx<ValueMapEntry>
    {
        public ValueMap( )
        {
        }


    }

    public class ValueMapEntry : BaseElement
    {
        ValueMap valueMap;

        string name;
        long? value;

        /// <summary>
        /// The owning map is needed so the Value getter can fall back to this entry's index.
        /// </summary>
        public ValueMapEntry( ValueMap valueMap )
        {
            this.valueMap = valueMap;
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
                    return;
                name = value;
            }
        }

        public override string GetDisplayLabel( )
        {
            return Name;
        }

        /// <summary>
        /// Falls back to the entry's index in the map; for example, the third entry with no value
        /// reads 2, and IndexOf gives -1 if the entry is not in the list.
        /// </summary>
        public long? Value
        {
            get
            {
                if ( value == null )
                    return valueMap.IndexOf( this );
                return value;
            }
            set
            {
                if ( this.value == value )
                    return;
                this.value = value;
            }
        }

    }
}
