/*
 * Holds one management qualifier read at construction: its name, flavor flags and raw value. Every
 * flag except IsLocal can be changed afterwards. Value returns the raw object through
 * ManagementBaseObjectWrapper.Create, and AssignTo writes everything to a data-layer QualifierData
 * with the value as text.
 */
using System.Management;
using System.ComponentModel;
using Cybelio.CIMTool.Data;


namespace Cybelio.CIMTool.Types
{
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    public class QualifierDataWrapper : BaseElement
    {
        /// <summary>
        /// Fixed at construction, with no setter; the collection's Find compares against it without
        /// regard to case.
        /// </summary>
        string name;
        
        bool isAmended;
        bool isLocal;
        bool isOverridable;
        bool propagatesToInstance;
        bool propagatesToSubclass;

        object value;

        /// <summary>
        /// Name and IsLocal cannot change after this, while the other flags and Value have setters.
        /// </summary>
        public QualifierDataWrapper( System.Management.QualifierData theObject )
            :base()
        {
            name = theObject.Name;
            isAmended = theObject.IsAmended;
            isLocal = theObject.IsLocal;
            isOverridable = theObject.IsOverridable;
            propagatesToInstance = theObject.PropagatesToInstance;
            propagatesToSubclass = theObject.PropagatesToSubclass;
            value = theObject.Value;
        }

        /// <summary>
        /// A null value becomes an empty string; otherwise the text is ToString of whatever Value
        /// returns after ManagementBaseObjectWrapper.Create.
        /// </summary>
        public virtual void AssignTo( Cybelio.CIMTool.Data.QualifierData data )
        {
            data.Name = Name;
            data.IsAmended = IsAmended;
            data.IsLocal = IsLocal;
            data.IsOverridable = IsOverridable;
            data.PropagatesToInstance = PropagatesToInstance;
            data.PropagatesToSubclass = PropagatesToSubclass;
            if ( Value != null )
                data.Value = Value.ToString( );
            else
                data.Value = string.Empty;
        }

        


        public bool IsAmended
        {
            get
            {
                return isAmended;
            }
            set
            {
                isAmended = value;
            }
        }

        public bool IsLocal
        {
            get
            {
                return isLocal;
            }
        }

        public bool IsOverridable
        {
            get
            {
                return isOverridable;
            }
            set
            {
                isOverridable = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public bool PropagatesToInstance
        {
            get
            {
                return propagatesToInstance;
            }
            set
            {
                propagatesToInstance = value;
            }
        }

        public bool PropagatesToSubclass
        {
            get
            {
                return propagatesToSubclass;
            }
            set
            {
                propagatesToSubclass = value;
            }
        }



        /// <summary>
        /// The getter wraps on every read. The setter stores an IObjectWrapper's InnerObject and
        /// keeps other values, including null, as given, so the field always holds the raw form.
        /// </summary>
        public object Value
        {
            get
            {
                return ManagementBaseObjectWrapper.Create(value);
            }
            set
            {
                if ( value != null )
                {
                    if ( value is IObjectWrapper )
                        this.value = ( (IObjectWrapper)value ).InnerObject;
                    else
                        this.value = value;
                }
                else
                    this.value = null;
            }
        }
    }

}
