/*
 * Tree node for one property of a WMI class, wrapping a PropertyDataWrapper and showing its
 * metadata as read-only values in the property grid. The property's qualifiers are wrapped once in
 * the constructor and serve directly as its tree children, so no separate Qualifiers node sits
 * between the property and its Qualifier items. For object and reference properties, Value returns
 * the ClassNode of the referenced class when it can be found, which lets the grid expand that
 * class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Cybelio.CIMTool.Types;
using System.Collections;

namespace Cybelio.CIMTool.Wpf.Types
{
    public class PropertyNode : NamedNodeBase
    {
        PropertiesNode parent;
        PropertyDataWrapper propertyData;
        PropertyQualifiers qualifiers;

        public PropertyNode(PropertiesNode parent, PropertyDataWrapper propertyData)
        {
            this.parent = parent;
            this.propertyData = propertyData;

            Name = propertyData.Name;
            // The qualifier list is copied from the data at construction, so later changes to the
            // property's qualifier collection are not reflected.
            qualifiers = new PropertyQualifiers( this, propertyData.Qualifiers );
        }

        /// <summary>
        /// Each Browsable(true) property here reads from the wrapped property data on every access.
        /// </summary>
        [Browsable(true)]
        public bool IsArray 
        {
            get 
            {
                return propertyData.IsArray;
            }
        }
        [Browsable(true)]
        public bool IsLocal 
        {
            get 
            { 
                return propertyData.IsLocal;
            }
        }
        [Browsable(true)]
        public string Origin 
        {
            get 
            { 
                return propertyData.Origin ;
            }
        }
        
        [Browsable(false)]
        public PropertyQualifiers Qualifiers
        {
            get { return qualifiers; }
        }
        [Browsable(true)]
        public string Type
        {
            get
            {
                // The CimType is shown by its enum name, such as String or Reference.
                return propertyData.Type.ToString();
            }
        }
        /// <summary>
        /// ExpandableObjectConverter lets the grid expand a returned ClassNode into its own
        /// properties; a string result is shown as plain text.
        /// </summary>
        [Browsable(true)]
        [TypeConverter( typeof( ExpandableObjectConverter ) )]
        public object Value
        {
            get
            {
                if ( propertyData.Type == CimType.Object || propertyData.Type == CimType.Reference )
                {
                    string className = propertyData.PropertyClassName;
                    // The lookup runs in the ClassesNode that holds this property's class; if that
                    // is null, or the name is not found there, the property falls through to its
                    // plain value.
                    var theClasses = parent.ClassNode.Parent;
                    if ( theClasses != null )
                    {
                        var reference = theClasses.FindByName( className );
                        if ( reference != null )
                        {
                            return reference;
                        }
                    }

                }
                // Every other case yields a string, and a null value becomes an empty string
                // rather than null.
                return propertyData.Value != null ? propertyData.Value.ToString() : String.Empty;
            }
        }
        [Browsable(false)]
        public ObservableCollection<Qualifier> Items 
        {
            get
            {
                // Same collection as Qualifiers.Items, so the tree and the Qualifiers property
                // share the same objects.
                return Qualifiers.Items;
            }
        }

        protected override NodeBase GetNodeParent()
        {
            return parent;
        }

        protected override IList GetNodeChildren()
        {
            // Returning the qualifier list directly skips the PropertyQualifiers node in the tree,
            // though that node still names this property as its parent.
            return Qualifiers.Items;
        }
        [Browsable(true)]
        public bool IsKey 
        {
            get 
            {
                return propertyData.IsKey;
            }
        }
        [Browsable(true)]
        public bool IsStatic 
        {
            get 
            {
                return propertyData.IsStatic;
            }
        }
        [Browsable(true)]
        public bool IsAggregate 
        {
            get 
            {
                return propertyData.IsAggregate;
            }
        }
        [Browsable(true)]
        public bool IsAlias 
        {
            get 
            {
                return propertyData.IsAlias;
            }
        }
        [Browsable(true)]
        public bool IsGauge 
        {
            get 
            {
                return propertyData.IsGauge;
            }
        }
        [Browsable(true)]
        public bool IsLazy 
        {
            get 
            {
                return propertyData.IsLazy;
            }
        }
        [Browsable(true)]
        public bool IsNullable 
        {
            get 
            {
                return propertyData.IsNullable;
            }
        }
        [Browsable(true)]
        public string Description 
        {
            get 
            {
                return propertyData.Description;
            }
        }
        [Browsable(true)]
        public string ArrayType 
        {
            get 
            {
                return propertyData.ArrayType;
            }
        }
        [Browsable(true)]
        public string DisplayName 
        {
            get 
            {
                return propertyData.DisplayName;
            }
        }
        [Browsable(true)]
        public string PropertyClassName 
        {
            get 
            {
                return propertyData.PropertyClassName;
            }
        }
        [Browsable(true)]
        public string ValueMap 
        {
            get 
            {
                return propertyData.ValueMap;
            }
        }
        [Browsable(true)]
        public string Values 
        {
            get 
            {
                return propertyData.Values;
            }
        }
        [Browsable(true)]
        public string BitMap 
        {
            get 
            {
                return propertyData.BitMap;
            }
        }
        [Browsable(true)]
        public string BitValues 
        {
            get 
            {
                return propertyData.BitValues;
            }
        }
    }

    
}
