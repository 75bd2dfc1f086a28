/*
 * Builds a bindable list of PropertyDataWrapper items from a management property collection, and
 * copies those items out to data-layer PropertyData records. Name lookup here is an exact,
 * case-sensitive match, unlike the qualifier collection's lookup.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.ComponentModel;
using Cybelio.CIMTool.Data;


namespace Cybelio.CIMTool.Types
{
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    public class PropertyDataCollectionWrapper : BindingListEx<PropertyDataWrapper>
    {
        public PropertyDataCollectionWrapper( )
            : base( )
        {
        }
        public PropertyDataCollectionWrapper( PropertyDataCollection theObject )
            : base()
        { 
            Initialize( theObject );
        }

        /// <summary>
        /// Appends to the given list without clearing it; each item is converted by
        /// PropertyDataWrapper.AssignTo into a fresh record.
        /// </summary>
        public virtual void AssignTo( List<Cybelio.CIMTool.Data.PropertyData> data )
        {
            foreach ( PropertyDataWrapper item in this )
            {
                var newItem = new Cybelio.CIMTool.Data.PropertyData( );
                item.AssignTo( newItem );
                data.Add( newItem );
            }
        }

        public void Initialize( PropertyDataCollection theObject )
        {
            // Any failure outside a single item is swallowed, such as a null collection or an
            // enumerator error, and whatever was added so far is kept.
            try
            {
                PropertyDataCollection.PropertyDataEnumerator enumerator = theObject.GetEnumerator( );
                // Counts failed items; the eleventh failure stops loading, and the items already
                // added stay in the list.
                int exceptions = 0;
                while ( enumerator.MoveNext( ) )
                {
                    try
                    {
                        System.Management.PropertyData item = enumerator.Current;
                        if ( item != null )
                            Add( new PropertyDataWrapper( item ) );
                    }
                    catch ( Exception )
                    {
                        exceptions++;
                        if ( exceptions > 10 )
                            return;
                    }
                }
            }
            catch ( Exception )
            { }

        }

        public PropertyDataWrapper Find( string name )
        {
            foreach ( var item in this )
            {
                // Ordinal, case-sensitive equality; the first match wins, and null means no
                // property has that name.
                if ( item.Name == name )
                    return item;
            }
            return null;
        }

        public PropertyDataWrapper this[string name]
        {
            get
            {
                return Find( name );
            }
        }
    }

}
