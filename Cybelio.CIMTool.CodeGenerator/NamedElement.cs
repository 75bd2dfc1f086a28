using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.CodeDom;
using System.CodeDom.Compiler;

namespace Cybelio.CIMTool.CodeGenerator
{
    /// <summary>
    /// Represents a code model element
    /// </summary>
    /// <remarks>
    /// The <see cref="NamedElement"/> class provides basic functionality to
    /// manage names in a hierarchical manner.
    /// </remarks>
    public class NamedElement
    {
        /// <summary>
        /// Maps each raw key passed to AddName onto the unique identifier generated for it within
        /// this element's scope.
        /// </summary>
        private readonly Dictionary<string, string> names;
        NamedElement parent;
        string name;
        string key;

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedElement"/> class.
        /// </summary>
        public NamedElement()
        {
            names = new Dictionary<string, string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedElement"/> class.
        /// </summary>
        /// <param name="theParent">The object's parent <see cref="NamedElement"/>.</param>
        public NamedElement(NamedElement theParent)
            : this()
        {
            parent = theParent;
        }

        /// <summary>
        /// Gets the names used in scope relative to this element.
        /// </summary>
        public Dictionary<string, string> Names
        {
            get
            {
                return this.names;
            }
        }

        /// <summary>
        /// Gets the parent of this <see cref="NamedElement"/>
        /// </summary>
        public NamedElement Parent
        {
            get
            {
                return parent;
            }
        }

        /// <summary>
        /// Gets the <see cref="CodeProvider"/> used.
        /// </summary>
        /// <remarks>
        /// <para>
        /// To locate the <see cref="CodeProvider"/> used in this instances scope,
        /// the code determines whether the <see cref="Parent"/> instance is
        /// <c>null</c>, then returns <c>null</c>.
        /// </para>
        /// <para>
        /// If the <see cref="Parent"/> instance isn't <c>null</c>, the property 
        /// invokes <see cref="Parent"/> recursively until the <see cref="CodeProvider"/> 
        /// is found.
        /// </para>
        /// </remarks>
        public virtual CodeProvider CodeProvider
        {
            get
            {
                if (null != Parent)
                {
                    // Walks up to the root; only an override on an ancestor supplies a provider,
                    // and a detached element gets null.
                    return Parent.CodeProvider;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets the <see cref="CodeDomProvider"/> used.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The <see cref="CodeDomProvider"/> is obtained from the
        /// <see cref="CodeProvider"/> used in this instances scope.
        /// </para>
        /// </remarks>
        public virtual CodeDomProvider CodeDomProvider
        {
            get
            {
                // Throws NullReferenceException when no ancestor supplies a CodeProvider.
                return CodeProvider.CodeDomProvider;
            }
        }


        /// <summary>
        /// Gets or sets the name of this object.
        /// </summary>
        /// <value>
        /// The name of the instance 
        /// </value>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name == value)
                    return;

                name = value;
            }
        }

        /// <summary>
        /// Gets or sets the key by which this <see cref="NamedElement"/> instance
        /// is identified in the CIM model.
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                if (key == value)
                    return;

                key = value;
                // A name that is still empty falls back to the key, so an element always has a
                // usable name once its key is set.
                if (string.IsNullOrWhiteSpace(name))
                {
                    name = key;
                }
            }
        }

        
        /// <summary>
        /// Determines whether the specified name is already in use within this 
        /// <see cref="NamedElement"/> instance.
        /// </summary>
        /// <param name="theName">The name to search for.</param>
        /// <returns>
        /// <c>true</c> if the specified name exists; otherwise, <c>false</c>.
        /// </returns>
        public bool NameExists(string theName)
        {
            foreach (string eachName in names.Values)
            {
                // The comparison ignores case, so "Size" and "size" clash; this keeps the names
                // usable in case-insensitive languages such as Visual Basic.
                if (string.Compare(eachName, theName, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Invoked to ensure that references are resolved before code generation starts.
        /// </summary>
        public virtual void ResolveReferences()
        {

        }

        /// <summary>
        /// Invoked to ensure that duplicate entries are merged before code generation starts.
        /// </summary>
        public virtual void ResolveDuplicates()
        {

        }

        /// <summary>
        /// Invoked to allow code to be generated.
        /// </summary>
        public virtual void GenerateManagementCode()
        {

        }
        /// <summary>
        /// Invoked to generate serialization code.
        /// </summary>
        public virtual void GenerateSerializationCode()
        {

        }


        /// <summary>
        /// Determines whether the specified name is system defined. This means that
        /// the name is a C# keyword, or system defined
        /// </summary>
        /// <param name="theName">The name to check.</param>
        /// <returns>
        /// <c>true</c> if the specified  name is system defined; otherwise, <c>false</c>.
        /// </returns>
        public bool IsSystemDefined(string theName)
        {
            // Checks the exact spelling only, since the keyword lookup is case-sensitive.
            if (CSharpKeyWords.IsKeyWord(theName))
                return true;

            if (
                string.Compare(theName, PrefixName("BaseElement"), true) == 0 ||
                string.Compare(theName, PrefixName("BaseCollection"), true) == 0 ||
                string.Compare(theName, PrefixName("BaseEnumerator"), true) == 0 ||
                string.Compare(theName, "System", true) == 0 ||
                string.Compare(theName, "Path", true) == 0 ||
                string.Compare(theName, "ManagementObject", true) == 0 ||
                string.Compare(theName, "Management", true) == 0
                )
            {
                return true;
            }

            {
                // Reserves any name that matches a type in the System namespace of the core
                // library, such as String, so generated types don't hide it.
                Type type = typeof(System.Object).Assembly.GetType("System." + theName, false);
                if (null != type)
                {
                    return true;
                }
            }

            {
                // Reserves the names of the System.Management types used by the generated
                // wrappers.
                Type type = typeof(System.Management.ManagementClass).Assembly.GetType("System.Management." + theName, false);
                if (null != type)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Converts <paramref name="theName"/> to the form used in the associated
        /// management namespace.
        /// </summary>
        /// <param name="theName">The element name to convert.</param>
        /// <returns>The management name.</returns>
        public virtual string PrefixName(string theName)
        {
            return theName;
        }

        /// <summary>
        /// Making sure the key's are unique.
        /// </summary>
        /// <remarks>The <paramref name="key"/> will be modified
        /// until a key that doesn't already exist is found.</remarks>
        public string AddName(string key)
        {
            // An empty key would leave nothing to build from and would make tmpKey[0] fail, so it
            // is rejected early.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException("AddName");
            }
            int i = 0;

            // Tries the trimmed key, then the key with 1, 2 and so on appended, until a candidate
            // is both unused and not reserved.
            for (; ; )
            {
                string tmpKey = key.Trim();
                if (i != 0)
                {
                    tmpKey = tmpKey + i.ToString();
                }
                StringBuilder builder = new StringBuilder();
                // An identifier cannot start with a digit, so "32Bit" becomes "C32Bit".
                if (char.IsDigit(tmpKey[0]))
                {
                    builder.Append('C');
                }

                bool capital = true;
                foreach (char c in tmpKey)
                {
                    // Spaces and underscores are dropped and the next character is capitalised, so
                    // "free_space" becomes "FreeSpace".
                    if (char.IsWhiteSpace(c) || c == '_')
                    {
                        capital = true;
                        continue;
                    }
                    else if (c == '/')
                    {
                        // A slash becomes the word Or, so "Read/Write" becomes "ReadOrWrite".
                        builder.Append("Or");
                        continue;
                    }
                    else if (c == '\\' || c == '-' || c == '(' || c == ')')
                    {
                        continue;
                    }

                    if (capital)
                    {
                        builder.Append(Char.ToUpper(c));
                    }
                    else
                    {
                        builder.Append(c);
                    }
                    capital = false;
                }
                string name = builder.ToString();
                name = PrefixName(name);
                // Prefixing comes before validation so the final identifier, not the raw one, is
                // checked for clashes.
                name = CodeDomProvider.CreateValidIdentifier(name);
                if (!NameExists(name))
                {
                    if (!IsSystemDefined(name))
                    {
                        // A raw key added again keeps its first entry; its new name is kept
                        // under that name.
                        names[names.ContainsKey(key) ? name : key] = name;
                        return name;
                    }
                }
                i++;
            }
        }
    }
}
