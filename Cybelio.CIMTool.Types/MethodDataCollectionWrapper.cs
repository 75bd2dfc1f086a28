/*
 * Wraps a WMI method collection as a bindable list of method wrappers that can be looked up by
 * name. The constructor copies every method into the list at once, so later lookups do not go back
 * to WMI. Unlike the object collection wrapper, Initialize swallows every failure, leaving
 * whatever methods were already added.
 */
using System;
using System.Management;

namespace Cybelio.CIMTool.Types
{
    [System.ComponentModel.TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
    public class MethodDataCollectionWrapper : BindingListEx<MethodDataWrapper>, IObjectWrapper
    {
        private MethodDataCollection innerObject;

        public MethodDataCollectionWrapper(MethodDataCollection theObject)
        {
            innerObject = theObject;
            Initialize();
        }

        #region IObjectWrapper Implementation

        object IObjectWrapper.InnerObject
        {
            get
            {
                return innerObject;
            }
        }

        #endregion IObjectWrapper Implementation

        public void Initialize()
        {
            try
            {
                // The outer catch swallows failures of the enumeration itself, so a broken
                // collection gives a short or empty list instead of an exception. Failures on
                // single items are counted, and the loop stops after the eleventh.
                MethodDataCollection.MethodDataEnumerator enumerator = innerObject.GetEnumerator();
                int errorCount = 0;
                while (enumerator.MoveNext())
                {
                    try
                    {
                        System.Management.MethodData data = enumerator.Current;
                        if (data != null)
                        {
                            Add(new MethodDataWrapper(data));
                        }
                    }
                    catch (Exception)
                    {
                        ++errorCount;
                        if (errorCount > 10)
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Finds the management item with specified name.
        /// </summary>
        /// <param name="name">The name of the management item</param> 
        public MethodDataWrapper Find(string name)
        {
            

            foreach (MethodDataWrapper item in this)
            {
                // Matching is an exact, case-sensitive string comparison, and the first match in
                // list order wins. No match, or an empty list, gives null.
                if (item.Name == name)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the MethodDataWrapper object by name
        /// </summary>
        /// <param name="name">
        /// The name of the method
        /// </param>
        /// <returns>
        /// The method data
        /// </returns>
        public MethodDataWrapper this[string name]
        {
            get
            {
                // Delegates to Find, so an unknown name gives null rather than throwing, and each
                // lookup scans the whole list.
                return Find(name);
            }
        }

    }
}
