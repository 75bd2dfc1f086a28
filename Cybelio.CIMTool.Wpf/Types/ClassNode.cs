/*
 * Tree node for one WMI class, built over a ManagementClassWrapper and registered by path in the
 * root namespace's AllClasses when it is constructed. Its children are created lazily on the first
 * read of Items, in a fixed order: descendants, properties, qualifiers and related classes.
 * ProcessInheritance adds the base class node after those four and fills the related classes;
 * until it runs, Base is null and Related Classes stays unfilled. Most public properties read
 * straight through to the wrapper on each access, so nothing shown in the property grid is cached
 * here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.ComponentModel;

using Cybelio.CIMTool.Types;


namespace Cybelio.CIMTool.Wpf.Types
{
    public class ClassNode : NamedNodeBase
    {
        /// <summary>
        /// Created only by ProcessInheritance; Base stays null while this is null.
        /// </summary>
        BaseClassNode baseClassNode;
        /// <summary>
        /// Created by the first read of Items, so Properties returns null before then.
        /// </summary>
        PropertiesNode propertiesNode;
        DescendantsNode descendantsNode;
        ObservableCollection<NamedNodeBase> children;
        ClassesNode parent;
        ManagementClassWrapper managementClass;
        ClassQualifiers qualifiers;
        RelatedClassesNode relatedClasses;
        public ClassNode( ClassesNode parent, string theName, ManagementClassWrapper managementClass )
        {
            descendantsNode = new DescendantsNode( this );
            this.managementClass = managementClass;
            Name = theName;
            this.parent = parent;
            // The ManagementClass property reads the field assigned above, so the wrapper must be
            // set before the qualifiers are built; they are built once and are not rebuilt if
            // ManagementClass changes later.
            qualifiers = new ClassQualifiers( this, ManagementClass.Qualifiers );
            relatedClasses = new RelatedClassesNode( this );
            var rootNamespace = GetNodeRootNamespace();
            // Path also reads the wrapper. Dictionary.Add throws ArgumentException if a node with
            // the same path is already registered, so a second node for the same class path fails
            // here.
            rootNamespace.AllClasses.Add( Path, this );
        }
        /// <summary>
        /// This and the other Browsable(true) properties below pass through to the wrapper and are
        /// evaluated on every read.
        /// </summary>
        [Browsable(true)]
        public bool IsAbstract 
        {
            get 
            {
                return managementClass.IsAbstract;
            }
        }
        [Browsable(true)]
        public bool Association 
        {
            get 
            {
                return managementClass.Association;
            }
            
        }
        [Browsable(true)]
        public bool Aggregation 
        {
            get 
            {
                return managementClass.Aggregation;
            }
        }

        [Browsable(true)]
        public string CreateBy 
        {
            get 
            {
                return managementClass.CreateBy;
            }
        }
        [Browsable(true)]
        public string DeleteBy 
        {
            get 
            {
                return managementClass.DeleteBy;
            }
        }
        [Browsable(true)]
        public string Description 
        {
            get { return managementClass.Description; }
        }
        [Browsable(true)]
        public string DisplayName 
        {
            get { return managementClass.DisplayName; }
        }
        [Browsable(true)]
        public string Revision 
        {
            get { return managementClass.Revision; }
        }
        [Browsable(true)]
        public string Source 
        {
            get { return managementClass.Source; }
        }
        [Browsable(true)]
        public string SourceType 
        {
            get { return managementClass.SourceType; }
        }

        [Browsable(true)]
        public bool SupportsCreate 
        {
            get { return managementClass.SupportsCreate; }
        }
        [Browsable(true)]
        public bool SupportsDelete 
        {
            get  { return managementClass.SupportsDelete;}
        }
        [Browsable(true)]
        public bool SupportsUpdate 
        {
            get { return managementClass.SupportsUpdate; }
        }
        [Browsable(true)]
        public bool Singleton 
        {
            get { return managementClass.Singleton; }
        }
        [Browsable(true)]
        public bool Terminal 
        {
            get {  return managementClass.Terminal; }
        }
        [Browsable(true)]
        public string Version 
        {
            get { return managementClass.Version; }
        }
        [Browsable(true)]
        public string Path 
        {
            get 
            { 
                // The full WMI path string, which is also the key used in AllClasses.
                return managementClass.Path.Path; 
            }
        }
        
        [Browsable(false)]
        public ObservableCollection<ClassNode> Descendants
        {
            get 
            { 
                // The collection starts empty, and nothing in this class adds to it.
                return descendantsNode.Items; 
            }
        }
        [Browsable(false)]
        public ClassNode Base 
        {
            get 
            {
                // Null before ProcessInheritance, and also when that node holds no item; only the
                // first item is used.
                if ( baseClassNode != null && baseClassNode.Items.Count > 0 )
                {
                    return baseClassNode.Items[0];
                }
                return null;
            }
        }

        [Browsable(false)]
        public ObservableCollection<PropertyNode> Properties 
        {
            get 
            {
                if (propertiesNode != null)
                {
                    return propertiesNode.Items;
                }
                return null;
            }
        }
        [Browsable(false)]
        public ClassesNode Parent
        {
            get 
            {
                return parent;
            }
            set
            {
                // Assigning the same value again raises no PropertyChanged.
                if ( parent == value )
                    return;
                parent = value;
                OnPropertyChanged( "Parent" );
            }
        }
        

        [Browsable(false)]
        public ClassQualifiers Qualifiers 
        {
            get { return qualifiers; }
        }

        [Browsable(false)]
        public ManagementClassWrapper ManagementClass
        {
            get 
            {
                return managementClass;
            }
            set 
            {
               // Only the field changes; the qualifiers, related classes and AllClasses entry
               // built from the earlier wrapper stay as they are.
               if ( managementClass == value )
                    return;
               managementClass = value;
               OnPropertyChanged("ManagementClass");
            }
        }

        [Browsable(false)]
        public ObservableCollection<NamedNodeBase> Items 
        {
            get
            {
                // Built once; the order of the four adds fixes the order of the children in the
                // tree.
                if ( children == null )
                {
                    children = new ObservableCollection<NamedNodeBase>();
                    propertiesNode = new PropertiesNode( this );
                    children.Add( descendantsNode );
                    children.Add( propertiesNode );
                    children.Add( Qualifiers );
                    children.Add( relatedClasses );
                }
                return children;
            }
        }

        internal void ProcessInheritance()
        {
            // The null check makes repeated calls do nothing, which also keeps Initialize from
            // adding the related classes twice.
            if ( baseClassNode == null )
            {
                baseClassNode = new BaseClassNode( this );
                baseClassNode.ProcessInheritance();
                // Reading Items builds the four standard children first if needed, so the base
                // class node always lands after them.
                Items.Add( baseClassNode );
                // Initialize resolves related classes through the ClassesNode in Parent, so Parent
                // must be set before this runs; classes it cannot find there are left out.
                relatedClasses.Initialize();
            }
        }

        protected override NodeBase GetNodeParent()
        {
            return Parent;
        }

        protected override IList GetNodeChildren()
        {
            return Items;
        }
    }
}
