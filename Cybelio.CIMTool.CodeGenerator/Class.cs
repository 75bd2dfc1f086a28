using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Management;
using System.ComponentModel;

using Cybelio.CIMTool.Types;

namespace Cybelio.CIMTool.CodeGenerator
{
    /// <summary>
    /// Represents a CIM class
    /// </summary>
    public class Class : NamedElement
    {
        Class baseClass;

        ManagementClassWrapper managementClass;
        CodeTypeDeclaration codeTypeDeclaration;

        List<Property> properties;
        Dictionary<string, ManagementClassWrapper> relatedClasses;

        /// <summary>
        /// Initializes a new instance of the <see cref="Class"/> class.
        /// </summary>
        /// <param name="theNamespace">
        /// The <see cref="Namespace"/> instance that owns this instance.
        /// </param>
        /// <param name="theManagementClass">
        /// The <see cref="ManagementClass"/> instance that identifies the CIM 
        /// class represented by the instance being constructed.
        /// </param>
        public Class(Namespace theNamespace, ManagementClassWrapper theManagementClass)
            : base(theNamespace)
        {
            properties = new List<Property>();
            managementClass = theManagementClass;

            // Only properties declared on this class become members; inherited ones are reached
            // through the generated base type.
            foreach (PropertyDataWrapper eachProperty in theManagementClass.Properties)
            {
                if (eachProperty.IsLocal)
                {
                    Property property = new Property(this, eachProperty);
                    property.Key = eachProperty.Name;
                    // Key keeps the CIM property name for lookups, while Name is the unique
                    // identifier emitted in code.
                    property.Name = AddName(eachProperty.Name);
                    properties.Add(property);
                }
            }
        }
        /// <summary>
        /// Gets the <see cref="Namespace"/> instance
        /// that owns this instance.
        /// </summary>
        public Namespace Namespace
        {
            get
            {
                // Classes may nest under another Class, so the owning Namespace is found by
                // walking up the parents.
                if ( Parent is Class )
                {
                    return ((Class)Parent).Namespace;
                }
                return (Namespace)Parent;
            }
        }
        /// <summary>
        /// Gets the <see cref="CodeTypeDeclaration"/> for the type representing
        /// the CIM class being modelled in the management namespace.
        /// </summary>
        public CodeTypeDeclaration CodeTypeDeclaration
        {
            get
            {
                if (null == codeTypeDeclaration)
                {
                    // Built once and cached; later changes to Name or Description don't reach a
                    // declaration that already exists.
                    codeTypeDeclaration = new CodeTypeDeclaration(Name);
                    codeTypeDeclaration.CustomAttributes.Add(new CodeAttributeDeclaration(new CodeTypeReference(typeof(DisplayNameAttribute)),
                new CodeAttributeArgument[]{ new CodeAttributeArgument( new CodePrimitiveExpression( DisplayName ) )}));
                    string description = Description;
                    if (!string.IsNullOrWhiteSpace(description))
                    {
                        codeTypeDeclaration.CustomAttributes.Add(new CodeAttributeDeclaration(new CodeTypeReference(typeof(DescriptionAttribute)),
                                    new CodeAttributeArgument[]{ new CodeAttributeArgument( new CodePrimitiveExpression( description ) )}));
                    }
                }
                return codeTypeDeclaration;
            }
        }

        /// <summary>
        /// Gets the display name for the class
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (String.IsNullOrWhiteSpace(ManagementClass.DisplayName))
                {
                    return Key;
                }
                return ManagementClass.DisplayName;
            }
        }

        /// <summary>
        /// Gets the description of the class
        /// </summary>
        public string Description
        {
            get
            {
                return ManagementClass.Description;
            }
        }

        /// <summary>
        /// Gets the management class
        /// </summary>
        public ManagementClassWrapper ManagementClass
        {
            get
            {
                return managementClass;
            }
        }

        /// <summary>
        /// Gets the base class
        /// </summary>
        public Class BaseClass
        {
            get
            {
                return baseClass;
            }
        }

        /// <summary>
        /// Gets the inheritance level
        /// </summary>
        public int InheritanceLevel
        {
            get
            {
                if (null != baseClass)
                {
                    // Counts the ancestors recursively; a class with no resolved base has level 0.
                    return baseClass.InheritanceLevel + 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Determines whether this class has a relationship with
        /// the provided class
        /// </summary>
        /// <param name="theRelatedClassName">
        /// The name of the class to look for
        /// </param>
        /// <returns>
        /// true if this class has a relationship with
        /// the provided class; otherwise false
        /// </returns>
        public bool HasRelationshipWith(string theRelatedClassName)
        {
            // The lazy RelatedClasses property is used so this check works before code generation
            // has filled it.
            if (RelatedClasses.ContainsKey(theRelatedClassName))
                return true;

            if (BaseClass != null)
                return BaseClass.HasRelationshipWith(theRelatedClassName);

            return false;
        }

        /// <summary>
        /// Gets a collection of related classes
        /// </summary>
        public Dictionary<string, ManagementClassWrapper> RelatedClasses
        {
            get
            {
                // Filled once on first read; the base-class filter depends on BaseClass, so
                // reading this before ResolveReferences keeps relations that belong to the base
                // class.
                if (null == relatedClasses)
                {
                    relatedClasses = new Dictionary<string, ManagementClassWrapper>();
                    foreach (ManagementClassWrapper eachClass in ManagementClass.GetRelatedClasses())
                    {
                        if (!relatedClasses.ContainsKey(eachClass.Name))
                        {
                            // Relations that a base class already exposes are skipped, so the
                            // generated subclass doesn't declare the collection a second time.
                            if (BaseClass == null || BaseClass.HasRelationshipWith(eachClass.Name) == false)
                            {
                                relatedClasses.Add(eachClass.Name, eachClass);
                            }
                        }
                    }
                }

                return relatedClasses;
            }
        }

        /// <summary>
        /// Determines whether this class descends from the provided <see cref="Class"/>
        /// </summary>
        /// <param name="theClass">
        /// The class to check against.
        /// </param>
        /// <returns>
        /// true if this instance descends from the provided <see cref="Class"/>; 
        /// otherwise false.
        /// </returns>
        public bool DescendsFrom(Class theClass)
        {
            if (null != baseClass)
            {
                // Compares by reference, so only the very same Class instance counts as an
                // ancestor.
                bool result = (theClass == baseClass);
                if (!result)
                {
                    result = baseClass.DescendsFrom(theClass);
                }
                return result;
            }
            return false;
        }

        /// <summary>
        /// Gets the list of properties related to this 
        /// class.
        /// </summary>
        public List<Property> Properties
        {
            get
            {
                return properties;
            }
        }
        /// <summary>
        /// Locates a property with a given key 
        /// in the properties collection. 
        /// </summary>
        /// <param name="theKey">The key to search for.</param>
        /// <returns>A <see cref="Property"/> instance that matches the provided key</returns>
        public Property FindPropertyByKey(string theKey)
        {
            foreach (var eachProperty in properties)
            {
                if (eachProperty.Key == theKey)
                {
                    return eachProperty;
                }
            }
            return null;
        }

        /// <summary>
        /// Locates a inherited property with a given key 
        /// in the properties collection. 
        /// </summary>
        /// <param name="theKey">The key to search for.</param>
        /// <returns>A <see cref="Property"/> instance that matches the provided key</returns>
        public Property FindInheritedPropertyByKey(string theKey)
        {
            Property result = null;
            if (baseClass != null)
            {
                result = baseClass.FindPropertyByKey(theKey);
                if (null == result)
                {
                    result = baseClass.FindInheritedPropertyByKey(theKey);
                }
            }
            return result;
        }


        /// <summary>
        /// Ensures that references to other <see cref="NamedElement"/> instances are resolved.
        /// </summary>
        public override void ResolveReferences()
        {
            // Find the base class
            string baseClassName = ManagementClass.BaseClassName;
            if (!string.IsNullOrWhiteSpace(baseClassName))
            {
                NamedElement element;
                // A base class outside this namespace leaves baseClass null, and the generated
                // type then derives from BaseElement.
                if (Namespace.Elements.TryGetValue(baseClassName, out element))
                {
                    baseClass = element as Class;
                }
            }
        }
        /// <summary>
        /// Ensures that duplicates are resolved for each of the properties.
        /// </summary>
        public override void ResolveDuplicates()
        {
            foreach (Property property in properties)
            {
                property.ResolveDuplicates();
            }
        }


        /// <summary>
        /// Generates the enumerations for each of the properties.
        /// </summary>
        public void GeneratePropertyEnums()
        {
            foreach (var eachProperty in properties)
            {
                eachProperty.GeneratePropertyEnums();
            }
        }
        /// <summary>
        /// Generates the code to support the class in the management namespace.
        /// </summary>
        public override void GenerateManagementCode()
        {
            CodeTypeDeclaration declaration = CodeTypeDeclaration;
            if (null != BaseClass)
            {
                // Uses the base class's generated Name, so base names must be final before this
                // runs.
                declaration.BaseTypes.Add(new CodeTypeReference(BaseClass.Name));
            }
            else
            {
                declaration.BaseTypes.Add(new CodeTypeReference("BaseElement"));
            }

            AddConstructors();

            foreach (var eachProperty in properties)
            {
                eachProperty.GenerateManagementCode();
            }
            {
                foreach (ManagementClassWrapper each in RelatedClasses.Values)
                {
                    string createMethod = Namespace.NamespaceClassFactory.Name + ".CreateObject";
                    string margin = "        ";
                    StringBuilder code = new StringBuilder();

                    // Every related class must already be in Namespace.Elements, or this lookup
                    // throws KeyNotFoundException.
                    Class clazz = (Class)Namespace.Elements[each.Name];

                    // Plurals use simple English rules, for example "Process" becomes "Processes"
                    // and "Memory" becomes "Memories".
                    string name = each.Name + "s";
                    if (each.Name.EndsWith("s"))
                    {
                        name = each.Name + "es";
                    }
                    else if (each.Name.EndsWith("y"))
                    {
                        // TrimEnd removes every trailing y, not only the last one.
                        name = each.Name.TrimEnd('y') + "ies";
                    }

                    if (name.StartsWith("Win32_"))
                    {
                        name = name.Substring("Win32_".Length);
                    }
                    if (name.StartsWith("CIM_"))
                    {
                        name = name.Substring("CIM_".Length);
                    }

                    string tmpName = name;
                    // Finds a free base name by appending 1, 2 and so on; AddName still adds its
                    // own suffix if the name clashes case-insensitively.
                    for (int i = 0; i < int.MaxValue; i++)
                    {
                        if (!Names.ContainsKey(tmpName))
                        {
                            break;
                        }
                        else
                        {
                            tmpName = name + (i + 1);
                        }
                    }

                    name = AddName(tmpName);


                    // The collection property is emitted as a raw C# snippet, so the result is C#
                    // code whichever language was chosen.
                    code.AppendLine(margin + "public BindingListEx<" + clazz.Name + "> " + name);
                    code.AppendLine(margin + "{");
                    code.AppendLine(margin + "    get");
                    code.AppendLine(margin + "    {");
                    code.AppendLine(margin + "        BindingListEx<" + clazz.Name + "> result = new BindingListEx<" + clazz.Name + ">();");
                    code.AppendLine(margin + "        foreach(ManagementObject mo in ManagementObject.GetRelated(\"" + each.Name + "\"))");
                    code.AppendLine(margin + "        {");
                    code.AppendLine(margin + "            " + clazz.Name + " element = (" + clazz.Name + ")" + createMethod + "( mo , true);");
                    code.AppendLine(margin + "            result.Add(element);");
                    code.AppendLine(margin + "        }");
                    code.AppendLine(margin + "        return result;");
                    code.AppendLine(margin + "    }");
                    code.AppendLine(margin + "}");

                    CodeSnippetTypeMember snippet = new CodeSnippetTypeMember(code.ToString());

                    declaration.Members.Add(snippet);
                }
                // The type is added only after all members are attached; it is added once per
                // call.
                Namespace.ManagementCodeNamespace.Types.Add(declaration);
            }

        }

        /// <summary>
        /// Both generated constructors just pass their arguments on to the base type's matching
        /// constructors.
        /// </summary>
        void AddConstructors()
        {
            AddConstructorWithManagementObject();
        }

        void AddConstructorWithManagementObject()
        {
            CodeTypeDeclaration declaration = CodeTypeDeclaration;
            {
                CodeConstructor constructor = new CodeConstructor();
                constructor.Attributes = MemberAttributes.Public;

                constructor.Parameters.Add(new CodeParameterDeclarationExpression("ManagementObject", "theManagementObject"));

                constructor.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression("theManagementObject"));

                declaration.Members.Add(constructor);
            }
            {
                CodeConstructor constructor = new CodeConstructor();
                constructor.Attributes = MemberAttributes.Public;

                constructor.Parameters.Add(new CodeParameterDeclarationExpression("ManagementObject", "theManagementObject"));
                constructor.Parameters.Add(new CodeParameterDeclarationExpression(typeof(bool), "disposeManagementObject"));

                constructor.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression("theManagementObject"));
                constructor.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression("disposeManagementObject"));

                declaration.Members.Add(constructor);
            }

        }

    }

    /// <summary>
    /// Orders ancestors before descendants, then by depth and then by name, so base types are
    /// emitted before the types derived from them.
    /// </summary>
    class ClassComparer : IComparer<Class>
    {
        #region IComparer<Class> Members

        public int Compare(Class x, Class y)
        {
            // When x is an ancestor of y, x sorts first.
            if (y.DescendsFrom(x))
            {
                return -1;
            }
            if (x.DescendsFrom(y))
            {
                return 1;
            }
            // Classes that aren't related are ordered by inheritance depth, so shallower classes
            // come before deeper ones.
            int result = x.InheritanceLevel - y.InheritanceLevel;
            if (result == 0)
            {
                // Same-depth ties are broken by a culture-sensitive name comparison to keep the
                // ordering repeatable.
                result = string.Compare(x.Name, y.Name);
            }
            return result;
        }

        #endregion
    }
}
