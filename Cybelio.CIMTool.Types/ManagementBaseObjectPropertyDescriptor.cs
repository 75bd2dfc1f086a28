/*
 * Describes one property of a wrapped WMI object for a property grid. Each value is read and
 * written by property name through the indexer of the wrapper that the grid passes as the
 * component. One descriptor therefore serves any wrapper that has a property of that name. The
 * stored object wrapper only supplies ComponentType, and the property type comes from the property
 * wrapper's GetDotNetType.
 */
using System;
using System.ComponentModel;

namespace Cybelio.CIMTool.Types
{
    public class ManagementBaseObjectPropertyDescriptor : PropertyDescriptor
    {
        ManagementBaseObjectWrapper objectWrapper;
        PropertyDataWrapper property;

        /// <summary>
        /// The property name serves both as the descriptor's name and as the key for every read and
        /// write.
        /// </summary>
        public ManagementBaseObjectPropertyDescriptor( ManagementBaseObjectWrapper objectWrapper, PropertyDataWrapper property )
            : base( property.Name, null )
        {
            this.objectWrapper = objectWrapper;
            this.property = property;
        }

        /// <summary>
        /// Two descriptors are equal when their property wrappers are equal, whichever object
        /// wrapper each holds. GetHashCode hashes the same property, so equal descriptors share a
        /// hash, as dictionary lookups require.
        /// </summary>
        public override bool Equals( object obj )
        {
            ManagementBaseObjectPropertyDescriptor item = obj as ManagementBaseObjectPropertyDescriptor;
            if ( item != null )
            {
                return item.property.Equals( property );
            }
            return false;
        }

        public override int GetHashCode()
        {
            return property.GetHashCode();
        }


        public override string DisplayName
        {
            get
            {
                return property.Name;
            }
        }


        public override string Description
        {
            get
            {
                return string.Empty;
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
        /// No reset is offered, which matches the empty ResetValue.
        /// </summary>
        public override bool CanResetValue( object component )
        {
            return false;
        }

        public override Type ComponentType
        {
            get
            {
                return objectWrapper.GetType();
            }
        }

        public override bool ShouldSerializeValue( object component )
        {
            return true;
        }

        public override void ResetValue( object component )
        {
        }

        /// <summary>
        /// The component is cast to ManagementBaseObjectWrapper, so a component of another type
        /// throws InvalidCastException.
        /// </summary>
        public override void SetValue( object component, object value )
        {
            ( (ManagementBaseObjectWrapper)component )[ property.Name ] = value;
        }

        public override object GetValue( object component )
        {
            return ( (ManagementBaseObjectWrapper)component )[ property.Name ];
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
                return property.GetDotNetType();
            }
        }
    }
}
