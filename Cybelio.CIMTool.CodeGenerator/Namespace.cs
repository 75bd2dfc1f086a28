/*
 * Builds the code model for one management scope and emits it as generated code. The constructor
 * wraps each class of the scope as a Class element keyed by its management class name. It then
 * resolves references and duplicates across all of them, creates the serialization and storage
 * namespaces and the property enums, and registers a class factory element last.
 * GenerateManagementCode later writes every Class, in sorted order, into one lazily created
 * CodeNamespace, followed by the factory. The Elements dictionary is the shared state that the
 * factory reads back through its parent namespace.
 */
namespace Cybelio.CIMTool.CodeGenerator
{
    using System;
    using System.Management;
    using System.Collections.Generic;
    using System.CodeDom;
    using Cybelio.CIMTool.Types;

    /// <summary>
    /// Represents a Management Namespace
    /// </summary>
    public class Namespace : NamedElement
    {
        /// <summary>
        /// Taken from the generator options at construction and used as the leading part of the
        /// generated CodeNamespace name.
        /// </summary>
        private string rootNamespaceName;
        private CodeProvider codeProvider;
        private ManagementScopeWrapper scope;
        private NamespaceClassFactory namespaceClassFactory;



        /// <summary>
        /// Holds one entry per scope class under its management class name, plus the factory under
        /// Name + "ClassFactory". Dictionary.Add throws ArgumentException on a repeated key, so a
        /// second class with the same name, or one named like the factory key, stops construction.
        /// </summary>
        private Dictionary<string, NamedElement> elements;


        private CodeNamespace managementCodeNamespace;

        /// <summary>
        /// Stays false (its default) until the namespace's own Name has been set.
        /// </summary>
        private bool enablePrefix;

        private SerializationNamespace serializationNamespace;

        private StorageNamespace storageNamespace;

        /// <summary>
        /// Creates a new instance of the <see cref="Namespace">Namespace</see> class.
        /// </summary>
        /// <param name="theCodeProvider">
        /// The <see cref="CodeProvider">CodeProvider</see> to use when generation code for 
        /// elements in the namespace.
        /// </param>
        /// <param name="theScope">
        /// A <see cref="ManagementScope">ManagementScope</see> instance containing the management
        /// classes to use when generating code for a the namespace.
        /// </param>
        public Namespace(CodeProvider theCodeProvider, ManagementScopeWrapper theScope)
        {
            // Both arguments are read straight away, so null is rejected before any state is set.
            if (theCodeProvider == null)
                throw new ArgumentNullException("theCodeProvider");
            if (theScope == null)
                throw new ArgumentNullException("theScope");

            codeProvider = theCodeProvider;
            scope = theScope;
            rootNamespaceName = theCodeProvider.GeneratorOptions.RootManagementNamespace;


            elements = new Dictionary<string, NamedElement>();

            // Key is always the scope name. Only the display Name switches to the configured
            // namespace name when one is given and is not blank.
            if (String.IsNullOrWhiteSpace(theCodeProvider.GeneratorOptions.ManagementNamespace))
            {
                Key = theScope.Name;
                Name = AddName(Key);
            }
            else
            {
                Key = theScope.Name;
                Name = AddName(theCodeProvider.GeneratorOptions.ManagementNamespace);
            }

            // From here on PrefixName applies the provider prefix, so names added for classes and
            // the factory can be prefixed while the namespace name was not.
            enablePrefix = true;

            foreach (ManagementClassWrapper managementClassWrapper in theScope.Classes)
            {
                string name = AddName(managementClassWrapper.Name);
                Class @class = new Class(this, managementClassWrapper);
                @class.Key = managementClassWrapper.Name;
                @class.Name = name;
                elements.Add(managementClassWrapper.Name, @class);
            }

            // These passes start only after every class is in the dictionary, so a lookup of any
            // other class in the scope can succeed. The duplicate pass runs only once all
            // references have been resolved.
            foreach (NamedElement namedElement in elements.Values)
            {
                namedElement.ResolveReferences();
            }

            foreach (NamedElement namedElement in elements.Values)
            {
                namedElement.ResolveDuplicates();
            }

            // Built after duplicate resolution. GenerateManagementCode later imports this
            // namespace's FullyQualifiedName.
            serializationNamespace = new SerializationNamespace(theCodeProvider, this);
            storageNamespace = new StorageNamespace(theCodeProvider, this);

            foreach (NamedElement namedElement in elements.Values)
            {
                if (namedElement is Class)
                {
                    Class @class = (Class)namedElement;
                    @class.GeneratePropertyEnums();
                }
            }


            // Added after the resolution passes, so those passes never see it. With a Name of
            // "Cimv2" its key is "Cimv2ClassFactory".
            namespaceClassFactory = new NamespaceClassFactory( this );
            namespaceClassFactory.Key = Name + "ClassFactory";
            namespaceClassFactory.Name = AddName(namespaceClassFactory.Key);
            elements.Add(namespaceClassFactory.Key, namespaceClassFactory);
        }

        public NamespaceClassFactory NamespaceClassFactory
        {
            get
            {
                return namespaceClassFactory;
            }
        }

        public SerializationNamespace SerializationNamespace
        {
            get
            {
                return serializationNamespace;
            }
        }

        public StorageNamespace StorageNamespace
        {
            get
            {
                return storageNamespace;
            }
        }

        /// <summary>
        /// Returns the <see cref="ManagementScope">ManagementScope</see> instance.
        /// </summary>
        public ManagementScopeWrapper Scope
        {
            get
            {
                return scope;
            }
        }

        public CodeNamespace ManagementCodeNamespace
        {
            get
            {
                // The name is fixed on first read, so Name must already be final by then.
                if (managementCodeNamespace == null)
                {
                    managementCodeNamespace = new CodeNamespace(rootNamespaceName + "." + Name);
                }
                return managementCodeNamespace;
            }
        }



        /// <summary>
        /// Adds the current prefix to the supplied name
        /// depending on the underlying <see cref="CodeProvider">CodeProvider</see>
        /// </summary>
        public override string PrefixName(string theName)
        {
            // Delegates to the CodeProvider only after the constructor has enabled prefixing.
            if (enablePrefix)
                return CodeProvider.PrefixName(theName);
            return theName;
        }


        /// <summary>
        /// Generate the necessary management code for the <see cref="Namespace">Namespace</see>.
        /// </summary>
        public override void GenerateManagementCode()
        {
            CodeNamespace codeNamespace = ManagementCodeNamespace;
            codeNamespace.Imports.Add(new CodeNamespaceImport("System"));
            codeNamespace.Imports.Add(new CodeNamespaceImport("System.ComponentModel"));
            codeNamespace.Imports.Add(new CodeNamespaceImport("System.Management"));
            codeNamespace.Imports.Add(new CodeNamespaceImport("System.Collections.Generic"));
            codeNamespace.Imports.Add(new CodeNamespaceImport("Cybelio.CIMTool.Mgmt"));


            // Lets the generated management classes refer to serialization types without
            // qualification.
            codeNamespace.Imports.Add(new CodeNamespaceImport(SerializationNamespace.FullyQualifiedName));
            if (CodeProvider.Language == CodeLanguage.VB)
            {
                codeNamespace.Imports.Add(new CodeNamespaceImport("Microsoft.VisualBasic"));
            }


            List<Class> allClasses = new List<Class>();
            foreach (NamedElement namedElement in Elements.Values)
            {
                if (namedElement is Class)
                {
                    allClasses.Add((Class)namedElement);
                }
            }
            // Sorting gives a stable output order, since Dictionary enumeration order is not
            // something to rely on.
            allClasses.Sort(new ClassComparer());

            foreach (Class @class in allClasses)
            {
                @class.GenerateManagementCode();
            }

            // Runs after the classes, so its type is appended to ManagementCodeNamespace after
            // theirs.
            namespaceClassFactory.GenerateManagementCode();


        }




        /// <summary>
        /// Generate the necessary SerializationCode for the <see cref="Namespace">Namespace</see>.
        /// </summary>
        public override void GenerateSerializationCode()
        {
            // All serialization output is delegated to the SerializationNamespace built in the
            // constructor.
            SerializationNamespace.GenerateSerializationCode();
        }





        /// <summary>
        /// Return the contained elements.
        /// </summary>
        public Dictionary<string, NamedElement> Elements
        {
            get
            {
                return elements;
            }
        }

        public override CodeProvider CodeProvider
        {
            get
            {
                return codeProvider;
            }
        }
    }

}
