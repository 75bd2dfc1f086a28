/*
 * Wraps a WMI result collection as a bindable list of item wrappers, so data binding can show
 * query results. The constructor keeps the collection and reads it in full at once, turning each
 * WMI object into the wrapper that matches its runtime type; later reads come from the list, not
 * from WMI. GetItemProperties tells data binding which columns to show, taking them from the first
 * item. Dispose releases the wrapped collection, which this wrapper treats as its own from
 * construction.
 */
using System;
using System.Management;
using System.ComponentModel;
using System.Windows.Forms;

namespace Cybelio.CIMTool.Types
{
    [TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
    public class ManagementObjectCollectionWrapper : BindingListEx<ManagementBaseObjectWrapper>, IObjectWrapper, IDisposable
    {
        ManagementObjectCollection innerObject;

        public ManagementObjectCollectionWrapper(ManagementObjectCollection theObject )
        {
            
            innerObject = theObject;
            Initialize( );
        }

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }


        /// <summary>
        /// Only an explicit Dispose releases the WMI collection. The finalizer passes false and
        /// leaves managed objects alone, since they may already have been finalized. Setting the
        /// field to null makes a second Dispose do nothing.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if( disposing && innerObject != null )
            {
                innerObject.Dispose();
                innerObject = null;
            }
        }

        ~ManagementObjectCollectionWrapper( )
        {
            Dispose( false );
        }

        #endregion IDisposable Implementation

        #region IObjectWrapper Implementation

        object IObjectWrapper.InnerObject
        {
            get
            {
                return innerObject;
            }
        }

        #endregion IObjectWrapper Implementation

        /// <summary>
        /// Enumerates the whole collection once. Failures on single items are skipped, but after
        /// more than 10 of them enumeration stops, keeping the items already added. A failure of
        /// the enumeration itself, such as an invalid query, is thrown to the caller.
        /// </summary>
        public void Initialize()
        {
            ManagementObjectCollection.ManagementObjectEnumerator enumerator = innerObject.GetEnumerator();
            int errorCount = 0;
            using (enumerator)
            {
                while (enumerator.MoveNext())
                {
                    try
                    {
                        // Null items are skipped quietly and do not count as errors.
                        System.Management.ManagementBaseObject mbo = enumerator.Current;
                        if (mbo != null)
                        {
                            // ManagementClass derives from ManagementObject, so it must be tested
                            // first; otherwise class definitions would get the plain object
                            // wrapper.
                            if (mbo is System.Management.ManagementClass)
                            {
                                Add(new ManagementClassWrapper((System.Management.ManagementClass)mbo));
                            }
                            else if (mbo is System.Management.ManagementObject)
                            {
                                Add(new ManagementObjectWrapper((System.Management.ManagementObject)mbo));
                            }
                            else
                            {
                                Add(new ManagementBaseObjectWrapper(mbo, false));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        ++errorCount;
                        if (errorCount > 10)
                        {
                            // Returning from inside the using block still disposes the enumerator.
                            return;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// When accessors are given, the columns come from the type of the first accessor's
        /// property, as for a nested list. Otherwise the first item's properties stand for every
        /// row, so items of other classes show only the first item's columns. An empty list falls
        /// back to the base behaviour.
        /// </summary>
        public override PropertyDescriptorCollection GetItemProperties( PropertyDescriptor[] listAccessors)
        {
	        
	        PropertyDescriptorCollection result = null; 
	        if( listAccessors != null && listAccessors.Length > 0 ) 
	        { 
                result = ListBindingHelper.GetListItemProperties( listAccessors[0].PropertyType );
	        } 
	        else if( Count > 0 ) 
	        { 
		        ManagementBaseObjectWrapper item = this[ 0 ]; 
		        result = item.GetProperties();
	        } 
	        else 
	        {
                result = base.GetItemProperties( listAccessors );
	        }
	        return result;
        }

    }
}
