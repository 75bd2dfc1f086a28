/*
 * Loads a management qualifier collection into a bindable list of QualifierDataWrapper items and
 * copies them out to data-layer records. It finds qualifiers by name without regard to case, and
 * PropertyDataWrapper relies on this for lookups such as SubType, CIMTYPE and ValueMap.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.ComponentModel;
using Cybelio.CIMTool.Data;


namespace Cybelio.CIMTool.Types
{
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    public class QualifierDataCollectionWrapper : BindingListEx<QualifierDataWrapper>
    {
        public QualifierDataCollectionWrapper( ) : base( )
        {
        }
        public QualifierDataCollectionWrapper( QualifierDataCollection theObject )
            : base()
        { 
            Initialize( theObject );
        }

        /// <summary>
        /// Appends to the target list without clearing it; each wrapper fills a fresh data record.
        /// </summary>
        public virtual void AssignTo( List<Cybelio.CIMTool.Data.QualifierData> data )
        {
            foreach ( QualifierDataWrapper item in this )
            {
                var newItem = new Cybelio.CIMTool.Data.QualifierData( );
                item.AssignTo( newItem );
                data.Add( newItem );
            }
        }

        public void Initialize( QualifierDataCollection theObject )
        {
            try
            {
                QualifierDataCollection.QualifierDataEnumerator enumerator = theObject.GetEnumerator();
                // Per-item failures are counted, and the eleventh one ends loading while keeping
                // the items added so far; the outer catch swallows enumeration errors.
                int exceptions = 0;
                while ( enumerator.MoveNext( ) )
                {
                    try
                    {
                        System.Management.QualifierData item = enumerator.Current;
                        if ( item != null )
                            Add( new QualifierDataWrapper( item ) );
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

        public QualifierDataWrapper Find( string name )
        {
            foreach ( var item in this )
            {
                // Case-insensitive comparison, so "valuemap" finds "ValueMap"; the first match
                // wins.
                if ( String.Compare( item.Name, name, true ) == 0 )
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Indexer form of Find; it returns null rather than throwing when no qualifier has the
        /// name.
        /// </summary>
        public QualifierDataWrapper this[string name]
        {
            get
            {
                return Find( name );
            }
        }

    }

}
