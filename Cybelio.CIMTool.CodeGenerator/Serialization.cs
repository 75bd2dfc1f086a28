/*
 * Builds CodeDOM declarations for data-contract classes and enums that mirror the management
 * classes of one namespace. The SerializationNamespace constructor wraps every Class element in a
 * SerializationClass keyed by its management class name. It then links every base class before any
 * property checks whether an ancestor already declares it. Generation starts at
 * SerializationNamespace.GenerateSerializationCode, which adds imports and asks each element to
 * emit itself. Each class builds its declaration lazily, adds fields, a default constructor and
 * property snippets, and finally adds the declaration to the shared CodeNamespace.
 * StorageNamespace only sets up naming and its own CodeNamespace.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cybelio.CIMTool.Types;
using System.CodeDom;
using System.ComponentModel;
using System.Runtime;
using System.Runtime.Serialization;

namespace Cybelio.CIMTool.CodeGenerator
{
    /// <summary>
    /// An enumeration type generated for a property; a Flags one is declared with FlagsAttribute.
    /// </summary>
    public class PropertyEnumeration : NamedElement
    {
        /// <summary>
        /// Kept in insertion order, which becomes the order of the generated enum members.
        /// </summary>
        List<PropertyEnumerationValue> values;
        /// <summary>
        /// Fixed at construction, so the FlagsAttribute decision made in the getter never goes
        /// stale.
        /// </summary>
        bool flags;
        CodeTypeDeclaration codeTypeDeclaration;


        public PropertyEnumeration(SerializationNamespace serializationNamespace, bool flags=false)
            : base(serializationNamespace)
        {
            values = new List<PropertyEnumerationValue>();
            this.flags = flags;
        }

        public List<PropertyEnumerationValue> Values { get { return values; } }
        public bool Flags { get { return flags; } }
        public SerializationNamespace SerializationNamespace { get { return (SerializationNamespace)Parent; } }

        public CodeTypeDeclaration CodeTypeDeclaration 
        { 
            get 
            {
                // Created once and cached, so the value members added later through
                // Enumeration.CodeTypeDeclaration land in this same declaration.
                if( codeTypeDeclaration == null )
                {
                    codeTypeDeclaration = new CodeTypeDeclaration(Name);
                    codeTypeDeclaration.IsEnum = true;
                    if (flags)
                        codeTypeDeclaration.CustomAttributes.Add(new CodeAttributeDeclaration(new CodeTypeReference(typeof(FlagsAttribute))));
                }
                return codeTypeDeclaration; 
            } 
        }

        /// <summary>
        /// Key keeps the raw name while Name is whatever AddName returns for it, so the two can
        /// differ; the value is held as a long until generation narrows it.
        /// </summary>
        public void Add(string theName,long theValue)
        {
            PropertyEnumerationValue value = new PropertyEnumerationValue(this);
            value.Key = theName;
            value.Name = AddName(theName);
            value.Value = theValue;
            Values.Add(value);
        }

        public override void GenerateSerializationCode()
        {
            // The getter runs before the loop so the declaration exists when each value adds its
            // field to it.
            CodeTypeDeclaration declaration = CodeTypeDeclaration;
            foreach (PropertyEnumerationValue value in Values)
            {
                value.GenerateSerializationCode();
            }
            SerializationNamespace.SerializationCodeNamespace.Types.Add(declaration);
        }
    }

    public class PropertyEnumerationValue : NamedElement
    {
        long value;

        public PropertyEnumerationValue(PropertyEnumeration thePropertyEnumeration)
            : base(thePropertyEnumeration)
        {
            value = 0;
        }
        public PropertyEnumeration Enumeration { get { return (PropertyEnumeration)Parent; } }
        public long Value { get { return value; } set { if (this.value == value) return; this.value = value; } }

        public override void GenerateSerializationCode()
        {
            CodeMemberField field = new CodeMemberField();
            field.Name = Name;
            // The enum is int-based, so a value above 2147483647, such as an unsigned 32-bit map
            // entry, keeps its bits: 4294967295 gives -1, which the generated casts map back.
            field.InitExpression = new CodePrimitiveExpression(unchecked((int)Value));
            // Members appear in the same order as the enumeration's Values list.
            Enumeration.CodeTypeDeclaration.Members.Add(field);
        }
    }

    /// <summary>
    /// One data-contract class per management Class; its properties are created in the constructor,
    /// and the base class and descendants are looked up later in the owning namespace.
    /// </summary>
    public class SerializationClass : NamedElement
    {
        /// <summary>
        /// Stays null until ResolveReferences finds the base in this namespace; a class whose base
        /// is elsewhere is treated as a root.
        /// </summary>
        SerializationClass baseClass;
        Class managementClass;
        CodeTypeDeclaration codeTypeDeclaration;
        List<SerializationProperty> properties;
        /// <summary>
        /// Filled on first access to Descendants and then cached, so it reflects Elements as they
        /// stood at that moment.
        /// </summary>
        List<SerializationClass> descendants;
        public SerializationClass(SerializationNamespace theNamespace,Class theManagementClass)
            : base(theNamespace)
        {
            properties = new List<SerializationProperty>();
            managementClass = theManagementClass;
            // Each property keeps the management name as Key and takes its generated Name from
            // this class's AddName.
            foreach (Property p in theManagementClass.Properties)
            {
                SerializationProperty property = new SerializationProperty(this, p);
                property.Key = p.Name;
                property.Name = AddName(p.Name);
                properties.Add(property);
            }
        }

        public SerializationNamespace SerializationNamespace
        {
            get
            {
                // A class nested under another class walks up the parent chain until it reaches
                // the namespace.
                if (Parent is SerializationClass)
                {
                    return ((SerializationClass)Parent).SerializationNamespace;
                }
                return (SerializationNamespace)Parent;
            }
        }

        public CodeTypeDeclaration CodeTypeDeclaration
        {
            get
            {
                if (codeTypeDeclaration == null)
                {
                    codeTypeDeclaration = new CodeTypeDeclaration(Name);
                    AddAttributes(codeTypeDeclaration);
                }
                return codeTypeDeclaration;
            }
        }
        /// <summary>
        /// Keeps only those subclasses whose names are in this namespace's Elements, using the same
        /// management-name keys the namespace constructor stores; any others are dropped.
        /// </summary>
        public List<SerializationClass> Descendants
        {
            get 
            { 
                if( descendants == null)
                {
                    descendants = new List<SerializationClass>();
                    // The using block disposes the subclass collection wrapper once the scan ends.
                    using (ManagementObjectCollectionWrapper moc = ManagementClass.ManagementClass.GetSubclasses())
                    {
                        NamedElement value;
                        foreach( ManagementClassWrapper subClass in moc)
                        {
                            if( SerializationNamespace.Elements.TryGetValue(subClass.Name,out value) )
                            {
                                descendants.Add((SerializationClass)value);
                            }
                        }
                    }
                }
                return descendants; 
            }
        }
        /// <summary>
        /// Depth-first walk; the ContainsKey check adds a class reached by two paths only once and
        /// stops the recursion if the graph loops. If A lists B and C and both list D, D is added
        /// and visited once.
        /// </summary>
        void RecursivelyAddDescendants(Dictionary<string, SerializationClass> dictionary)
        {
            foreach (SerializationClass descendant in Descendants)
            {
                if (!dictionary.ContainsKey(descendant.Key))
                {
                    dictionary.Add(descendant.Key, descendant);
                    descendant.RecursivelyAddDescendants(dictionary);
                }
            }
        }

        /// <summary>
        /// Holds every class reachable through Descendants, at any depth, keyed by Key.
        /// </summary>
        public Dictionary<string, SerializationClass> GetAllDescendants()
        {
            Dictionary<string, SerializationClass> dictionary = new Dictionary<string, SerializationClass>();
            RecursivelyAddDescendants(dictionary);
            return dictionary;
        }



        /// <summary>
        /// Falls back to the management key when the class has no usable display name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (String.IsNullOrWhiteSpace(ManagementClass.DisplayName))
                    return Key;
                return ManagementClass.DisplayName;
            }
        }

        public string Description
        {
            get { return ManagementClass.Description; }
        }

        public Class ManagementClass { get { return managementClass; } }
        public SerializationClass BaseClass { get { return baseClass; } }

        /// <summary>
        /// Counts the base-class links up to a root: a root gives 0, its subclass 1, a subclass of
        /// that 2.
        /// </summary>
        public int InheritanceLevel
        {
            get
            {
                if (baseClass != null)
                    return baseClass.InheritanceLevel + 1;
                return 0;
            }
        }

        /// <summary>
        /// Walks the baseClass chain and compares references. For C→B→A, C.DescendsFrom(A) is true,
        /// while A.DescendsFrom(A) and a root class both give false.
        /// </summary>
        public bool DescendsFrom(SerializationClass theClass)
        {
            if (baseClass != null)
            {
                bool result = theClass == baseClass;
                if (result == false)
                    result = baseClass.DescendsFrom(theClass);
                return result;
            }
            return false;
        }

        public List<SerializationProperty> Properties { get { return properties; } }

        /// <summary>
        /// Linear search over this class's own properties; returns the first matching key, or null.
        /// </summary>
        public SerializationProperty FindPropertyByKey(string theKey)
        {
            foreach (SerializationProperty property in properties)
            {
                if (property.Key == theKey)
                    return property;
            }
            return null;
        }

        /// <summary>
        /// Checks the nearest ancestor first and then its ancestors, never this class itself;
        /// returns null for a root.
        /// </summary>
        public SerializationProperty FindInheritedPropertyByKey(string theKey)
        {
            SerializationProperty property = null;
            if (baseClass != null)
            {
                property = baseClass.FindPropertyByKey(theKey);
                if (property == null)
                    property = baseClass.FindInheritedPropertyByKey(theKey);
            }
            return property;
        }


        /// <summary>
        /// Sets the base class by looking up the management base class's Key in Elements; a blank
        /// key or a base outside this namespace leaves baseClass null.
        /// </summary>
        public override void ResolveReferences()
        {
            if (ManagementClass.BaseClass != null)
            {
                string baseClassName = ManagementClass.BaseClass.Key;
                NamedElement element;
                if ((!String.IsNullOrWhiteSpace(baseClassName)) && SerializationNamespace.Elements.TryGetValue(baseClassName, out element))
                {
                    baseClass = element as SerializationClass;
                }
            }
        }

        /// <summary>
        /// Each property decides for itself whether an ancestor already declares it.
        /// </summary>
        public override void ResolveDuplicates()
        {
            foreach (SerializationProperty property in properties)
            {
                property.ResolveDuplicates();
            }
        }


        /// <summary>
        /// Called from the CodeTypeDeclaration getter while codeTypeDeclaration is being
        /// initialised.
        /// </summary>
        public void AddAttributes( CodeTypeDeclaration declaration )
        {
            // DisplayName is always added and Description only when non-blank. DataContract,
            // Serializable and KnownType are referenced by name, so the generated file depends on
            // the imports that SerializationNamespace.GenerateSerializationCode adds.
            declaration.CustomAttributes.Add(
                new CodeAttributeDeclaration(new CodeTypeReference(typeof(DisplayNameAttribute)),
                new CodeAttributeArgument(new CodePrimitiveExpression(DisplayName))));
            string description = Description;
            if (!String.IsNullOrWhiteSpace(description))
            {
                declaration.CustomAttributes.Add(
                    new CodeAttributeDeclaration(new CodeTypeReference(typeof(DescriptionAttribute)),
                    new CodeAttributeArgument(new CodePrimitiveExpression(description))));
            }
            declaration.CustomAttributes.Add(
                new CodeAttributeDeclaration(new CodeTypeReference("DataContractAttribute")));
            declaration.CustomAttributes.Add(
                new CodeAttributeDeclaration(new CodeTypeReference("SerializableAttribute")));
            // Emits one KnownType per descendant at any depth, using each descendant's generated
            // Name; this also fills the Descendants cache.
            Dictionary<string, SerializationClass> allDescendants = GetAllDescendants();
            foreach( SerializationClass s in  allDescendants.Values )
            {
                declaration.CustomAttributes.Add(
                    new CodeAttributeDeclaration(new CodeTypeReference("KnownTypeAttribute"),
                    new CodeAttributeArgument(new CodeTypeOfExpression(s.Name))));
            }
        }

        /// <summary>
        /// Fields go in before the constructor and the properties, so the generated class lists
        /// them in that order. The base type is only added if ResolveReferences has already linked
        /// it.
        /// </summary>
        public override void GenerateSerializationCode()
        {
            CodeTypeDeclaration declaration = CodeTypeDeclaration;
            if (BaseClass != null)
            {
                // Refers to the base by its generated Name, not by its management key.
                declaration.BaseTypes.Add(new CodeTypeReference(BaseClass.Name));
            }
            foreach (SerializationProperty property in properties)
            {
                property.GenerateSerializationFields();
            }

            AddConstructors();

            foreach (SerializationProperty property in properties)
            {
                property.GenerateSerializationCode();
            }
            SerializationNamespace.SerializationCodeNamespace.Types.Add(declaration);
        }

        void AddConstructors()
        {
            AddDefaultConstructor();
        }

        void AddDefaultConstructor()
        {
            CodeTypeDeclaration declaration = CodeTypeDeclaration;
            CodeConstructor constructor = new CodeConstructor();
            // A public parameterless constructor with an empty body.
            constructor.Attributes = MemberAttributes.Public;
            declaration.Members.Add(constructor);
        }
    }

    /// <summary>
    /// Root of the serialization tree: it owns the provider, the element map keyed by management
    /// class name, and the CodeNamespace all generated types are added to.
    /// </summary>
    public class SerializationNamespace : NamedElement
    {
        string rootNamespaceName;
        CodeProvider codeProvider;
        Namespace namespace_;
        Dictionary<string, NamedElement> elements;
        CodeNamespace serializationCodeNamespace;
        bool enablePrefix;

        public SerializationNamespace(CodeProvider theCodeProvider, Namespace theNamespace)
        {
            if (theCodeProvider == null)
            {
                throw new ArgumentNullException("theCodeProvider");
            }
            if (theNamespace == null)
            {
                throw new ArgumentNullException("theNamespace");
            }
            codeProvider = theCodeProvider;
            namespace_ = theNamespace;
            // Combined with Name to form the CodeNamespace name; for example, root "Root" and Name
            // "Ns" give "Root.Ns".
            rootNamespaceName = theCodeProvider.GeneratorOptions.RootSerializationNamespace;

            elements = new Dictionary<string, NamedElement>();

            // Key is always the scope name; Name comes from the SerializationNamespace option when
            // it is set, otherwise from the scope name.
            if (String.IsNullOrWhiteSpace(theCodeProvider.GeneratorOptions.SerializationNamespace))
            {
                Key = Scope.Name;
                Name = AddName(Key);
            }
            else
            {
                Key = Scope.Name;
                Name = AddName(theCodeProvider.GeneratorOptions.SerializationNamespace);
            }

            // Until this line PrefixName returns names unchanged; the class names added below are
            // the first ones made while prefixing is on.
            enablePrefix = true;

            List<SerializationClass> classes = new List<SerializationClass>();
            // Only Class elements are wrapped, and any other element kinds are skipped.
            // Dictionary.Add throws if two classes share a management name.
            foreach (NamedElement element in namespace_.Elements.Values)
            {
                if (element is Class)
                {
                    Class cls = (Class)element;
                    ManagementClassWrapper managementClass = cls.ManagementClass;
                    // Class names come from the namespace's AddName, while property names come
                    // from their class's AddName.
                    string className = AddName(managementClass.Name);
                    SerializationClass sc = new SerializationClass(this, cls);
                    sc.Key = managementClass.Name;
                    sc.Name = className;
                    elements.Add(managementClass.Name, sc);
                    classes.Add(sc);
                }
            }
            // Every base-class link is made in this pass before any duplicate check runs in the
            // next one.
            foreach (SerializationClass cls in classes)
            {
                cls.ResolveReferences();
            }
            foreach (SerializationClass cls in classes)
            {
                cls.ResolveDuplicates();
            }
        }


        /// <summary>
        /// The imports cover the generated attribute names: Serializable from System, DisplayName
        /// and Description from System.ComponentModel, the contract attributes from
        /// System.Runtime.Serialization, and List&lt;&gt; for array properties from
        /// System.Collections.Generic.
        /// </summary>
        public override void GenerateSerializationCode()
        {
            CodeNamespace targetNamespace = SerializationCodeNamespace;
            targetNamespace.Imports.Add(new CodeNamespaceImport("System"));
            targetNamespace.Imports.Add(new CodeNamespaceImport("System.ComponentModel"));
            targetNamespace.Imports.Add(new CodeNamespaceImport("System.Runtime.Serialization"));
            targetNamespace.Imports.Add(new CodeNamespaceImport("System.Collections.Generic"));
            if (CodeProvider.Language == CodeLanguage.VB)
            {
                targetNamespace.Imports.Add(new CodeNamespaceImport("Microsoft.VisualBasic"));
            }


            // Generation follows the enumeration order of Elements, which the constructor fills
            // with classes only.
            foreach (NamedElement element in Elements.Values)
            {
                element.GenerateSerializationCode();
            }
        }

        /// <summary>
        /// Uses the same string as the CodeNamespace name.
        /// </summary>
        public string FullyQualifiedName
        {
            get
            {
                return rootNamespaceName + "." + Name;
            }
        }
        public CodeNamespace SerializationCodeNamespace
        {
            get
            {
                if (serializationCodeNamespace == null)
                    serializationCodeNamespace = new CodeNamespace(rootNamespaceName + "." + Name);
                return serializationCodeNamespace;
            }
        }
        public Namespace Namespace { get { return namespace_; } }

        /// <summary>
        /// Routes names through the provider's serialization prefix only once enablePrefix is true.
        /// </summary>
        public override string PrefixName(string theName)
        {
            return enablePrefix ? CodeProvider.PrefixSerializationName(theName) : theName;
        }

        public ManagementScopeWrapper Scope { get { return namespace_.Scope; } }
        public Dictionary<string, NamedElement> Elements { get { return elements; } }
        public override CodeProvider CodeProvider
        {
            get { return codeProvider; }
        }

    }

    /// <summary>
    /// One per management property. It emits a private field and a public property as C# source
    /// snippets, which CodeDOM inserts verbatim, unless an ancestor already declares the property.
    /// </summary>
    public class SerializationProperty : NamedElement
    {
        Property property;
        /// <summary>
        /// Set only by ResolveDuplicates; when true, no field and no property are generated.
        /// </summary>
        bool isInherited;
        string fieldName;

        public SerializationProperty(SerializationClass theClass, Property theProperty)
            : base(theClass)
        {
            property = theProperty;
        }

        public PropertyDataWrapper PropertyData { get { return property.PropertyData; } }
        Class Class { get { return property.Class; } }
        SerializationClass SerializationClass { get { return (SerializationClass)this.Parent; } }
        Namespace Namespace { get { return Class.Namespace; } }
        SerializationNamespace SerializationNamespace { get { return SerializationClass.SerializationNamespace; } }


        /// <summary>
        /// Marks a property that an ancestor already declares under the same key; such a property
        /// gets no field or property of its own, the ancestor's is used.
        /// </summary>
        public override void ResolveDuplicates()
        {
            if (Class.FindInheritedPropertyByKey(Key) != null)
                isInherited = true;
        }

        public override void GenerateSerializationCode()
        {
            if (!isInherited)
                GenerateSerializationProperties();
        }

        /// <summary>
        /// Lowercases the first letter of Name and appends 1, 2, … while IsSystemDefined reports
        /// the candidate, then caches the result. "Size" gives "size", or "size1" if that is
        /// reported. Name must be non-empty, or Name[0] throws.
        /// </summary>
        string FieldName
        {
            get
            {
                if (fieldName == null)
                {
                    string lowerName = String.Format("{0}{1}", Char.ToLower(Name[0]), Name.Substring(1));
                    string propertyName = lowerName;
                    int index = 0;
                    while (IsSystemDefined(propertyName))
                    {
                        index++;
                        propertyName = lowerName + index.ToString();
                    }
                    fieldName = propertyName;
                }
                return fieldName;
            }
        }

        /// <summary>
        /// Emits "private &lt;type&gt; &lt;field&gt;;" as a snippet; inherited properties get
        /// nothing.
        /// </summary>
        public void GenerateSerializationFields()
        {
            if (isInherited)
                return;
            // Eight spaces place the snippet at member level inside the generated class.
            string indent = "        ";
            StringBuilder sb = new StringBuilder();
            String fieldName = FieldName;
            String propertyTypeName = GetPropertyTypeName();
            sb.AppendLine(indent + "private " + propertyTypeName + " " + fieldName + ";");
            CodeSnippetTypeMember field = new CodeSnippetTypeMember(sb.ToString());
            SerializationClass.CodeTypeDeclaration.Members.Add(field);
        }

        /// <summary>
        /// Adds DisplayName, then Description only when it is non-blank, then DataMember referenced
        /// by name.
        /// </summary>
        public void AddAttributes(CodeSnippetTypeMember property)
        {
            property.CustomAttributes.Add(
                new CodeAttributeDeclaration(new CodeTypeReference(typeof(DisplayNameAttribute)),
                new CodeAttributeArgument(new CodePrimitiveExpression(DisplayName))));
            string description = Description;
            if (!String.IsNullOrWhiteSpace(description))
            {
                property.CustomAttributes.Add(
                    new CodeAttributeDeclaration(new CodeTypeReference(typeof(DescriptionAttribute)),
                    new CodeAttributeArgument(new CodePrimitiveExpression(description))));
            }
            property.CustomAttributes.Add(
                new CodeAttributeDeclaration(new CodeTypeReference("DataMember")));
        }

        /// <summary>
        /// Builds the property text by hand: DisplayName and DataMember attributes, then a getter
        /// and setter backed by FieldName. Description is not written into this snippet.
        /// </summary>
        public void GenerateSerializationProperties()
        {
            String propertyName = Name;
            String propertyTypeName = GetPropertyTypeName();
            string fieldName = FieldName;
            string indent = "        ";
            StringBuilder sb = new StringBuilder();

            // The display name is written as a C# literal, so a quote or backslash in it is escaped.
            sb.AppendLine(indent + "[DisplayName(" + CodeProvider.GetCSharpText(new CodePrimitiveExpression(DisplayName)) + ")]");
            sb.AppendLine(indent + "[DataMember]");
            sb.AppendLine(indent + "public " + propertyTypeName + " " + propertyName);
            sb.AppendLine(indent + "{");
            sb.AppendLine(indent + "    get");
            sb.AppendLine(indent + "    {");
            sb.AppendLine(indent + "        return this." + fieldName + ";");
            sb.AppendLine(indent + "    }");
            sb.AppendLine(indent + "    set");
            sb.AppendLine(indent + "    {");
            sb.AppendLine(indent + "        this." + fieldName + " = value;");
            sb.AppendLine(indent + "    }");
            sb.AppendLine(indent + "}");
            CodeSnippetTypeMember property = new CodeSnippetTypeMember(sb.ToString());
            SerializationClass.CodeTypeDeclaration.Members.Add(property);            
        }

        /// <summary>
        /// Maps the CIM type to a C# type name. A reference becomes string, and DateTime becomes
        /// TimeSpan for intervals. An embedded object becomes the generated class name when its
        /// class is in Elements, otherwise object. A type not matched by any case leaves an empty
        /// string.
        /// </summary>
        string GetPropertyBaseTypeName()
        {
            string propertyTypeName = String.Empty;
            switch (PropertyData.Type)
            {
                case CimType.None: propertyTypeName = "void"; break;
                case CimType.Char16: propertyTypeName = "char"; break;
                case CimType.Reference: propertyTypeName = "string"; break;
                case CimType.Object:
                    {
                        string className = PropertyData.PropertyClassName;
                        NamedElement element;
                        if (SerializationNamespace.Elements.TryGetValue(className, out element))
                        {
                            propertyTypeName = element.Name;
                        }
                        else
                        {
                            propertyTypeName = "object";
                        }
                        break;
                    }
                case CimType.Real32: propertyTypeName = "float"; break;
                case CimType.Real64: propertyTypeName = "double"; break;
                case CimType.DateTime:
                    {
                        if (PropertyData.IsInterval)
                        {
                            propertyTypeName = "TimeSpan";
                        }
                        else
                        {
                            propertyTypeName = "DateTime";
                        }
                        break;
                    }
                case CimType.String: propertyTypeName = "string"; break;
                case CimType.SInt8: propertyTypeName = "sbyte"; break;
                case CimType.UInt8: propertyTypeName = "byte"; break;
                case CimType.SInt16: propertyTypeName = "short"; break;
                case CimType.UInt16: propertyTypeName = "ushort"; break;
                case CimType.SInt32: propertyTypeName = "int"; break;
                case CimType.UInt32: propertyTypeName = "uint"; break;
                case CimType.SInt64: propertyTypeName = "long"; break;
                case CimType.UInt64: propertyTypeName = "ulong"; break;
                case CimType.Boolean: propertyTypeName = "bool"; break;
            }
            // An enumeration overrides the mapped type: a UInt32 property with an enumeration
            // named "StatusValues" yields "StatusValues", not "uint".
            if (Enumeration != null)
            {
                propertyTypeName = Enumeration.Name;
            }

            return propertyTypeName;
        }

        /// <summary>
        /// Wraps the base name. Arrays become List&lt;T&gt; whatever their nullability, and
        /// nullable value types get "?". String, object and reference types stay unwrapped, since
        /// they already accept null. A nullable UInt32 gives "uint?", and an array of UInt16 gives
        /// "List&lt;ushort&gt;".
        /// </summary>
        string GetPropertyTypeName()
        {
            // None short-circuits to void before any mapping or wrapping.
            if (PropertyData.Type == CimType.None)
                return "void";

            string baseTypeName = GetPropertyBaseTypeName();
            string propertyTypeName = null;


            if (PropertyData.IsArray == true)
            {
                propertyTypeName = "List<" + baseTypeName + ">";
            }
            else if (PropertyData.IsNullable == true)
            {
                if (PropertyData.Type == CimType.String || PropertyData.Type == CimType.Object || PropertyData.Type == CimType.Reference )
                {
                    propertyTypeName = baseTypeName;
                }
                else
                {
                    propertyTypeName = baseTypeName + "?";
                }
            }
            else
            {
                propertyTypeName = baseTypeName;
            }

            return propertyTypeName;
        }

        /// <summary>
        /// Falls back to Key only when the display name is blank and Key differs from Name;
        /// otherwise the display name is returned as is, even when blank.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (String.IsNullOrWhiteSpace(PropertyData.DisplayName) && Key != Name)
                    return Key;
                return PropertyData.DisplayName;
            }
        }

        public string Description
        {
            get { return PropertyData.Description; }
        }

        /// <summary>
        /// Taken from the underlying property; when it is set, GetPropertyBaseTypeName uses its
        /// name.
        /// </summary>
        public PropertyEnumeration Enumeration
        {
            get { return property.Enumeration; }
        }
    }

    /// <summary>
    /// Sets up a storage namespace with the same naming rules as SerializationNamespace, but with
    /// the storage root and option. Its element map starts empty and this class never fills it.
    /// </summary>
    public class StorageNamespace : NamedElement
    {
        string rootNamespaceName;
        CodeProvider codeProvider;
        Namespace namespace_;
        Dictionary<string, NamedElement> elements;
        CodeNamespace storageCodeNamespace;
        bool enablePrefix;

        public StorageNamespace(CodeProvider theCodeProvider, Namespace theNamespace)
        {
            if (theCodeProvider == null)
            {
                throw new ArgumentNullException("theCodeProvider");
            }
            if (theNamespace == null)
            {
                throw new ArgumentNullException("theNamespace");
            }
            codeProvider = theCodeProvider;
            namespace_ = theNamespace;
            // Combined with Name for the CodeNamespace name, as in SerializationNamespace.
            rootNamespaceName = theCodeProvider.GeneratorOptions.RootStorageNamespace;

            elements = new Dictionary<string, NamedElement>();

            if (String.IsNullOrWhiteSpace(theCodeProvider.GeneratorOptions.StorageNamespace))
            {
                Key = Scope.Name;
                Name = AddName(Key);
            }
            else
            {
                Key = Scope.Name;
                Name = AddName(theCodeProvider.GeneratorOptions.StorageNamespace);
            }

            enablePrefix = true;
        }

        /// <summary>
        /// Built once from root and Name, for example "Root.Ns", and cached.
        /// </summary>
        public CodeNamespace StorageCodeNamespace
        {
            get
            {
                if (storageCodeNamespace == null)
                    storageCodeNamespace = new CodeNamespace(rootNamespaceName + "." + Name);
                return storageCodeNamespace;
            }
        }

        /// <summary>
        /// Uses the serialization prefix, the same as SerializationNamespace does.
        /// </summary>
        public override string PrefixName(string theName)
        {
            return enablePrefix ? CodeProvider.PrefixSerializationName(theName) : theName;
        }

        public ManagementScopeWrapper Scope { get { return namespace_.Scope; } }
        public Dictionary<string, NamedElement> Elements { get { return elements; } }
        public override CodeProvider CodeProvider
        {
            get { return codeProvider; }
        }

    }

}
