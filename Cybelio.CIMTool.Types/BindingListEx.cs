/*
 * Lets a list of BaseElement-derived items describe itself to data binding in two ways: as a typed
 * list, whose columns are the properties TypeDescriptor reports for T, and as a custom type
 * descriptor, whose properties are the elements themselves, one CollectionPropertyDescriptor<T>
 * per index. The other ICustomTypeDescriptor members return the default metadata for the list
 * object.
 */
using System;
using System.ComponentModel;

namespace Cybelio.CIMTool.Types
{
    /// <summary>
    /// Bindable list of elements. Bound to a grid it describes the columns of its item type; shown
    /// in a property grid it gives one row per element, labelled by that element.
    /// </summary>
    public class BindingListEx<T> : BindingList<T>, ITypedList, ICustomTypeDescriptor where T : BaseElement
    {
        public virtual PropertyDescriptorCollection GetItemProperties( PropertyDescriptor[] listAccessors )
        {
            // Uses the declared type T rather than the runtime types of the stored elements, and
            // does not read listAccessors, so every binding level sees T's columns.
            return TypeDescriptor.GetProperties( typeof( T ) );
        }

        public virtual string GetListName( PropertyDescriptor[] listAccessors )
        {
            return typeof( T ).Name;
        }

        /// <summary>
        /// One CollectionPropertyDescriptor per element; the attribute filter is ignored.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            // Built anew on each call from the current Count; an empty list gives an empty
            // collection.
            PropertyDescriptorCollection result = new PropertyDescriptorCollection( null );
            for ( int i = 0; i < Count; i++ )
            {
                // Each descriptor gets the list and the element's index, not the element.
                result.Add( new CollectionPropertyDescriptor<T>( this, i ) );
            }
            return result;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties( Attribute[] attributes )
        {
            return GetProperties();
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            // Passing true for noCustomTypeDesc makes TypeDescriptor skip this class's own
            // ICustomTypeDescriptor members; with false these calls would come back here and
            // recurse.
            return TypeDescriptor.GetAttributes( this, true );
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            return TypeDescriptor.GetClassName( this, true );
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return TypeDescriptor.GetComponentName( this, true );
        }

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return TypeDescriptor.GetConverter( this, true );
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent( this, true );
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty( this, true );
        }

        object ICustomTypeDescriptor.GetEditor( Type editorBaseType )
        {
            return TypeDescriptor.GetEditor( this, editorBaseType, true );
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents( Attribute[] attributes )
        {
            return TypeDescriptor.GetEvents( this, attributes, true );
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents( this, true );
        }

        object ICustomTypeDescriptor.GetPropertyOwner( PropertyDescriptor pd )
        {
            // Whatever descriptor is asked about, the list is its owner, so a property grid passes
            // the list as the component to each CollectionPropertyDescriptor.
            return this;
        }
    }
}
