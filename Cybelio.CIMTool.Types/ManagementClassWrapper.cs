/*
 * Wraps one WMI class definition for display in a property grid and for export. Each constructor
 * creates or receives the inner ManagementClass and then reads a fixed set of qualifiers into
 * fields once. The boolean and string properties return those cached fields, while Name,
 * Derivation and BaseClassName read the inner class each time they are called. AssignTo fills a
 * ManagementClassData for export, and GetHierarchy builds a tree by querying subclasses level by
 * level. The query helpers at the end return ManagementObjectCollectionWrapper lists, which
 * enumerate every result as soon as they are built.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Management;
using System.Xml.Serialization;


namespace Cybelio.CIMTool.Types
{
    /// <summary>
    /// Shown as an expandable node in a property grid; the qualifier-derived flags and strings are
    /// captured once at construction and are not refreshed if the class changes later.
    /// </summary>
    [TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
    public class ManagementClassWrapper : ManagementObjectWrapper
    {
        /// <summary>
        /// Cache for the Methods property; it stays null until Methods is first read.
        /// </summary>
        MethodDataCollectionWrapper methods;
        /// <summary>
        /// The fields from here through version are written only by InitializeQualifiers. When a
        /// qualifier is absent they keep their defaults, false or null.
        /// </summary>
        bool isAbstract;
        bool association;
        bool aggregation;
        string createBy;
        string deleteBy;
        string description;
        string displayName;
        string revision;
        string source;
        string sourceType;
        bool supportsCreate;
        bool supportsDelete;
        bool supportsUpdate;
        bool terminal;
        bool singleton;
        string version;

        /// <summary>
        /// Creates an empty, unbound class; no qualifiers are read, so every flag stays false and
        /// every string stays null.
        /// </summary>
        public ManagementClassWrapper( )
            : base( false )
        {
            // Neither Initialize nor InitializeQualifiers runs here, unlike the constructors that
            // take a path.
            innerObject = new System.Management.ManagementClass( );
        }

        /// <summary>
        /// Wraps an existing class and reads its qualifiers; Initialize is left to the base
        /// constructor that takes the object.
        /// </summary>
        public ManagementClassWrapper( System.Management.ManagementClass theObject )
            : base( theObject )
        {
            InitializeQualifiers( );
        }

        public ManagementClassWrapper( ManagementPathWrapper thePath )
            : base( false )
        {
            // A null path gives an empty class instead of an exception, and the qualifier fields
            // keep their defaults.
            if( thePath != null )
            {
                innerObject = new System.Management.ManagementClass( thePath.InnerObject );
                // The order is the same in every path-based constructor: set innerObject, call
                // Initialize, then read the qualifiers.
                Initialize( );
                InitializeQualifiers( );
            }
            else
            {
                innerObject = new System.Management.ManagementClass( );
            }
        }

        public ManagementClassWrapper( string path )
            : base( false )
        {
            innerObject = new System.Management.ManagementClass( path );
            Initialize( );
            InitializeQualifiers( );
        }

        /// <summary>
        /// This overload has no null check, unlike the one-argument path constructor, so a null
        /// path throws before any qualifier is read.
        /// </summary>
        public ManagementClassWrapper( ManagementPathWrapper path, System.Management.ObjectGetOptions options )
            : base( false )
        {
            innerObject = new System.Management.ManagementClass( path.InnerObject, options );
            Initialize( );
            InitializeQualifiers( );
        }

        public ManagementClassWrapper( string path, System.Management.ObjectGetOptions options )
            : base( false )
        {
            innerObject = new System.Management.ManagementClass( path, options );
            Initialize( );
            InitializeQualifiers( );
        }

        /// <summary>
        /// The scope's ManagementScope binds the class to that connection.
        /// ManagementScopeWrapper.Namespaces uses this overload with the "__NAMESPACE" path.
        /// </summary>
        public ManagementClassWrapper( ManagementScopeWrapper scope, ManagementPathWrapper path, System.Management.ObjectGetOptions options )
            : base( false )
        {
            innerObject = new System.Management.ManagementClass( scope.InnerObject, path.InnerObject, options );
            Initialize( );
            InitializeQualifiers( );
        }

        public ManagementClassWrapper( string scope, string path, System.Management.ObjectGetOptions options )
            : base( false )
        {
            innerObject = new System.Management.ManagementClass( scope, path, options );
            Initialize( );
            InitializeQualifiers( );
        }

        /// <summary>
        /// A qualifier present with a null value counts as true for the boolean flags, matching a
        /// bare qualifier such as Abstract; an absent qualifier leaves the flag false. For string
        /// qualifiers, a null value leaves the field null.
        /// </summary>
        private void InitializeQualifiers( )
        {
            // Each qualifier is looked up on its own, so the order of the blocks does not matter.
            // Example: a Singleton qualifier that is present with the value false leaves singleton
            // false, while Singleton present with a null value sets it true.
            QualifierDataWrapper qualifier;
            qualifier = Qualifiers.Find( "Abstract" );
            if( qualifier != null )
            {
                // Convert.ToBoolean throws for a value it cannot convert, such as a non-boolean
                // string, which aborts the constructor.
                if( qualifier.Value != null )
                    isAbstract = Convert.ToBoolean( qualifier.Value );
                else
                    isAbstract = true;

            }
            qualifier = Qualifiers.Find( "Association" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    association = Convert.ToBoolean( qualifier.Value );
                else
                    association = true;
            }
            qualifier = Qualifiers.Find( "Aggregation" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    aggregation = Convert.ToBoolean( qualifier.Value );
                else
                    aggregation = true;
            }
            // Convert.ToString stores a non-string value in its text form.
            qualifier = Qualifiers.Find( "CreateBy" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    createBy = Convert.ToString( qualifier.Value );
            }
            qualifier = Qualifiers.Find( "DeleteBy" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    deleteBy = Convert.ToString( qualifier.Value );
            }
            qualifier = Qualifiers.Find( "Description" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    description = Convert.ToString( qualifier.Value );
            }
            qualifier = Qualifiers.Find( "DisplayName" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    displayName = Convert.ToString( qualifier.Value );
            }
            qualifier = Qualifiers.Find( "Revision" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    revision = Convert.ToString( qualifier.Value );
            }
            qualifier = Qualifiers.Find( "Source" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    source = Convert.ToString( qualifier.Value );
            }
            qualifier = Qualifiers.Find( "SourceType" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    sourceType = Convert.ToString( qualifier.Value );
            }
            qualifier = Qualifiers.Find( "SupportsCreate" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    supportsCreate = Convert.ToBoolean( qualifier.Value );
                else
                    supportsCreate = true;
            }
            qualifier = Qualifiers.Find( "SupportsDelete" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    supportsDelete = Convert.ToBoolean( qualifier.Value );
                else
                    supportsDelete = true;
            }
            qualifier = Qualifiers.Find( "SupportsUpdate" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    supportsUpdate = Convert.ToBoolean( qualifier.Value );
                else
                    supportsUpdate = true;
            }
            qualifier = Qualifiers.Find( "Terminal" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    terminal = Convert.ToBoolean( qualifier.Value );
                else
                    terminal = true;
            }
            qualifier = Qualifiers.Find( "Singleton" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    singleton = Convert.ToBoolean( qualifier.Value );
                else
                    singleton = true;
            }
            qualifier = Qualifiers.Find( "Version" );
            if( qualifier != null )
            {
                if( qualifier.Value != null )
                    version = Convert.ToString( qualifier.Value );
            }
        }

        /// <summary>
        /// Like the other qualifier properties below, this returns the value captured at
        /// construction and does not read the class again.
        /// </summary>
        public bool IsAbstract
        {
            get
            {
                return isAbstract;
            }
        }

        public bool Association
        {
            get
            {
                return association;
            }
        }

        public bool Aggregation
        {
            get
            {
                return aggregation;
            }
        }

        public string CreateBy
        {
            get
            {
                return createBy;
            }
        }

        public string DeleteBy
        {
            get
            {
                return deleteBy;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        public string Revision
        {
            get
            {
                return revision;
            }
        }

        public string Source
        {
            get
            {
                return source;
            }
        }

        public string SourceType
        {
            get
            {
                return sourceType;
            }
        }

        public bool SupportsCreate
        {
            get
            {
                return supportsCreate;
            }
        }

        public bool SupportsDelete
        {
            get
            {
                return supportsDelete;
            }
        }

        public bool SupportsUpdate
        {
            get
            {
                return supportsUpdate;
            }
        }

        public bool Terminal
        {
            get
            {
                return terminal;
            }
        }

        public bool Singleton
        {
            get
            {
                return singleton;
            }
        }

        public string Version
        {
            get
            {
                return version;
            }
        }

        /// <summary>
        /// Every constructor here either assigns a ManagementClass to innerObject or passes one to
        /// the base constructor, so this cast holds for objects built through them.
        /// </summary>
        public System.Management.ManagementClass InnerObject
        {
            get
            {
                return (System.Management.ManagementClass)innerObject;
            }
        }

        /// <summary>
        /// Fills the export data in place: base fields first, then base class, subclasses, related
        /// classes and finally the name.
        /// </summary>
        public override void AssignTo( Cybelio.CIMTool.Data.ManagementBaseObjectData data )
        {
            base.AssignTo( data );
            // The cast throws InvalidCastException if the data object is not a
            // ManagementClassData. The base fields are already filled by then.
            Cybelio.CIMTool.Data.ManagementClassData theData = (Cybelio.CIMTool.Data.ManagementClassData)data;
            StringCollection collection = Derivation;
            // Derivation lists ancestors nearest first, so index 0 is the direct parent; system
            // classes whose names start with "__" are not reported as a base class.
            if( collection.Count > 0 )
            {
                string value = collection[0];
                if (value.StartsWith("__") == false)
                {
                    theData.BaseClass = value;
                }
            }
            // Subclass and related-class enumeration can fail per provider or for lack of access;
            // a failure just leaves that list partly or wholly filled rather than aborting the
            // export.
            try
            {
                // With default options, GetSubclasses returns direct subclasses only, so
                // SubClasses holds a single level of the tree.
                using (ManagementObjectCollection objectCollection = InnerObject.GetSubclasses())
                {
                    foreach (System.Management.ManagementClass element in objectCollection)
                    {
                        string name = element["__CLASS"].ToString();
                        if (name.StartsWith("__") == false)
                        {
                            theData.SubClasses.Add(name);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // Called without arguments, this returns the classes linked to this one through
                // association classes.
                using (ManagementObjectCollection objectCollection = InnerObject.GetRelatedClasses())
                {
                    foreach (System.Management.ManagementClass element in objectCollection)
                    {
                        string name = element["__CLASS"].ToString();
                        if (name.StartsWith("__") == false)
                        {
                            theData.RelatedClasses.Add(name);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Name reads __CLASS from the inner class at this moment and yields an empty string
            // when __CLASS is null.
            theData.Name = Name;
        }

        /// <summary>
        /// Returns null both for a root class and for a class whose direct parent is a "__" system
        /// class.
        /// </summary>
        public string BaseClassName
        {
            get
            {
                // Example: if Derivation is ["Parent", "Root"], the result is "Parent". If
                // Derivation is ["__SystemClass"], the result is null.
                StringCollection collection = Derivation;
                if( collection.Count > 0 )
                {
                    string value = collection[0];
                    if (value.StartsWith("__") == false)
                    {
                        return value;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Recurses through every subclass; depth equals the depth of the class tree and each level
        /// issues its own subclass query.
        /// </summary>
        public Cybelio.CIMTool.Data.Hierarchy GetHierarchy()
        {
            // Subclass queries return direct children only, which is why each child calls
            // GetHierarchy itself. Example: A with subclasses B and C, where B has subclass D,
            // gives A{B{D}, C}. Unlike AssignTo, this does not skip "__" names. The collection
            // wrapper turns each ManagementClass it receives into a ManagementClassWrapper, which
            // the foreach cast depends on.
            Cybelio.CIMTool.Data.Hierarchy result = new Cybelio.CIMTool.Data.Hierarchy( );
            result.name = Name;
            using (ManagementObjectCollectionWrapper objectCollection = GetSubclasses())
            {
                foreach (ManagementClassWrapper cw in objectCollection)
                {
                    Cybelio.CIMTool.Data.Hierarchy hierarchy = cw.GetHierarchy();
                    result.children.Add(hierarchy);
                }
            }
            return result;
        }
        /// <summary>
        /// Falls back to an empty string when the __CLASS property is null, for example on an empty
        /// class.
        /// </summary>
        public string Name
        {
            get
            {
                object className = InnerObject["__CLASS"];
                if (className != null)
                {
                    return className.ToString();
                }
                return string.Empty;
            }
        }
        public StringCollection Derivation
        {
            get
            {
                // Returns the inner class's list on each call, so BaseClassName and AssignTo see
                // its current derivation.
                return InnerObject.Derivation;

            }
        }
        /// <summary>
        /// Built once on first access and cached; later changes to the class's methods are not
        /// reflected.
        /// </summary>
        public MethodDataCollectionWrapper Methods
        {
            get
            {
                if (methods == null)
                {
                    // The wrapper is built from the method collection present at first access.
                    methods = new MethodDataCollectionWrapper(InnerObject.Methods);
                }
                return methods;
            }
        }
        public ManagementObjectWrapper CreateInstance()
        {
            // ManagementClass.CreateInstance builds a new instance of this class in memory only.
            return new ManagementObjectWrapper(InnerObject.CreateInstance());
        }
        public ManagementClassWrapper Derive(string newClassName)
        {
            // The derived class goes through the object constructor, so InitializeQualifiers runs
            // on it.
            return new ManagementClassWrapper(InnerObject.Derive(newClassName));
        }
        public ManagementObjectCollectionWrapper GetInstances()
        {
            // The collection wrapper enumerates and wraps every instance before this method
            // returns. The caller owns it and should dispose it.
            return new ManagementObjectCollectionWrapper(InnerObject.GetInstances());
        }
        public ManagementObjectCollectionWrapper GetInstances( System.Management.EnumerationOptions options )
        {
            return new ManagementObjectCollectionWrapper(InnerObject.GetInstances(options));
        }
        public ManagementObjectCollectionWrapper GetRelatedClasses()
        {
            return new ManagementObjectCollectionWrapper(InnerObject.GetRelatedClasses());
        }
        /// <summary>
        /// Returns the association classes themselves, whereas GetRelatedClasses returns the
        /// classes at the other end of those associations.
        /// </summary>
        public ManagementObjectCollectionWrapper GetRelationshipClasses()
        {
            return new ManagementObjectCollectionWrapper(InnerObject.GetRelationshipClasses());
        }
        /// <summary>
        /// Default options give direct subclasses only. GetHierarchy relies on this and recurses
        /// one level at a time.
        /// </summary>
        public ManagementObjectCollectionWrapper GetSubclasses()
        {
            return new ManagementObjectCollectionWrapper(InnerObject.GetSubclasses());
        }


    }
}
