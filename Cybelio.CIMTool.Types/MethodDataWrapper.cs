/*
 * Wraps one WMI method definition for display. Name and Origin are copied from the method when the
 * wrapper is built, so the method passed in must not be null. Its input parameters, output
 * parameters and qualifiers are wrapped on first read and cached.
 */
using System.Management;
using Cybelio.CIMTool.Data;

namespace Cybelio.CIMTool.Types
{
    [System.ComponentModel.TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
    public class MethodDataWrapper : MemberDataWrapper, IObjectWrapper
    {
        ManagementBaseObjectWrapper inParameters;
        ManagementBaseObjectWrapper outParameters;
        QualifierDataCollectionWrapper qualifiers;

        System.Management.MethodData innerObject;
        public MethodDataWrapper( System.Management.MethodData theObject )
        {
            innerObject = theObject;
            Name = theObject.Name;
            Origin = theObject.Origin;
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

        public ManagementBaseObjectWrapper InParameters
        {
            get
            {
                // A method with no input parameters has a null InParameters, so this returns null
                // and checks again on every read. The same holds for the output parameters and
                // qualifiers below.
                if( inParameters == null && innerObject.InParameters != null )
                {
                    inParameters = new ManagementBaseObjectWrapper(innerObject.InParameters, false);
                }
                return inParameters;
            }
        }
        public ManagementBaseObjectWrapper OutParameters
        {
            get
            {
                if (outParameters == null && innerObject.OutParameters != null)
                {
                    outParameters = new ManagementBaseObjectWrapper(innerObject.OutParameters, false);
                }
                return outParameters;
            }
        }
        public QualifierDataCollectionWrapper Qualifiers
        {
            get
            {
                if( qualifiers == null && innerObject.Qualifiers != null )
                {
                    qualifiers = new QualifierDataCollectionWrapper(innerObject.Qualifiers);
                }
                return qualifiers;
            }
        }

    }
}
