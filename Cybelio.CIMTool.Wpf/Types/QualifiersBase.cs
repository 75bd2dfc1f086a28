/*
 * Shared base of the class and property qualifier nodes: it copies every entry of a qualifier
 * collection into an observable list of Qualifier nodes at construction, in the collection's
 * order, and leaves the tree parent to each subclass.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;

using Cybelio.CIMTool.Types;


namespace Cybelio.CIMTool.Wpf.Types
{
    public abstract class QualifiersBase : NamedNodeBase
    {
        ObservableCollection<Qualifier> qualifiers;

        public QualifiersBase( QualifierDataCollectionWrapper theQualifiers )
	    {
            qualifiers = new ObservableCollection<Qualifier>();
            Name = "Qualifiers";


            foreach ( QualifierDataWrapper data in theQualifiers )
            {
                this.Add(data);
            }
	    }

        public ObservableCollection<Qualifier> Items 
        {
            get
            {
                return qualifiers;
            }
        }
        /// <summary>
        /// Case-insensitive linear search by name; the first match wins, and null means no
        /// qualifier has that name.
        /// </summary>
        public Qualifier Find( string qualifierName )
        {
            foreach (var qualifier in qualifiers)
            {
                if (String.Compare(qualifier.Name, qualifierName, true) == 0)
                    return qualifier;
            }
            return null;
        }
        /// <summary>
        /// Adds only to this node's list; the collection passed to the constructor is not changed
        /// here.
        /// </summary>
        public Qualifier Add( QualifierDataWrapper qualifierData )
        {
            Qualifier qualifier = new Qualifier( this, qualifierData );
            qualifiers.Add( qualifier );

            return qualifier;
        }

        protected override IList GetNodeChildren()
        {
            return qualifiers;
        }
    }
}
