/*
 * Exposes each element of a bindable list as a separate property, so a property grid can show the
 * elements as rows. A descriptor keeps only the list and a fixed index, and it looks the element
 * up again on every access for its label, description and value. Each row therefore follows
 * whatever element sits at that index at the time.
 */
using System;
using System.Management;
using System.ComponentModel;

namespace Cybelio.CIMTool.Types
{
    public class CollectionPropertyDescriptor<T> : PropertyDescriptor where T : BaseElement
    {
        BindingListEx<T> collection;
        int index = -1;

        /// <summary>
        /// The property name is the index prefixed with a hash sign, so index 3 gives "#3"; the
        /// base receives no attributes.
        /// </summary>
        public CollectionPropertyDescriptor( BindingListEx<T> collection, int index )
            : base( "#" + index, null )
        {
            this.collection = collection;
            this.index = index;
        }

        public override string DisplayName
        {
            get
            {
                T element = collection[ index ];
                return element.GetDisplayLabel();
            }
        }


        public override string Description
        {
            get
            {
                T element = collection[ index ];
                return element.GetDescription();
            }
        }

        public override AttributeCollection Attributes
        {
            get
            {
                return new AttributeCollection( null );
            }
        }

        /// <summary>
        /// Reports that a reset is possible, but ResetValue does nothing, so a reset leaves the
        /// element unchanged.
        /// </summary>
        public override bool CanResetValue( object component )
        {
            return true;
        }

        public override Type ComponentType
        {
            get
            {
                return collection.GetType();
            }
        }

        public override bool ShouldSerializeValue( object component )
        {
            return true;
        }

        public override void ResetValue( object component )
        {
        }

        public override void SetValue( object component, object value )
        {
            // Replaces the element at the index and ignores the component argument; a value that
            // isn't a T throws InvalidCastException.
            collection[ index ] = (T)value;
        }

        public override object GetValue( object component )
        {
            return collection[ index ];
        }

        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return typeof( T );
            }
        }
    }
}
