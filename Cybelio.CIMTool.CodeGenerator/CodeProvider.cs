using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;
using System.CodeDom;

using Microsoft.CSharp;
using Microsoft.JScript;
using Microsoft.VisualBasic;

namespace Cybelio.CIMTool.CodeGenerator
{
    /// <summary>
    /// Provides access to <see cref="CodeDomProvider"/>
    /// </summary>
    public class CodeProvider : IDisposable
    {
        bool unsignedSupported;
        CodeLanguage language;
        CodeDomProvider codeDomProvider;
        Dictionary<string, string> prefixReplacements;

        /// <summary>
        /// Shared options object, so setting Prefix changes the ManagementPrefix seen by every
        /// holder of these options.
        /// </summary>
        GeneratorOptions generatorOptions;
        /// <summary>
        /// Creates a new <see cref="CodeProvider"/> instance.
        /// </summary>
        /// <param name="theLanguage">
        /// The <see cref="CodeLanguage"/> to use when generating source code.
        /// </param>
        /// <param name="theGeneratorOptions">
        /// The <see cref="GeneratorOptions"/> to use when determining code generation
        /// details.
        /// </param>
        public CodeProvider(CodeLanguage theLanguage, GeneratorOptions theGeneratorOptions)
        {
            language = theLanguage;
            prefixReplacements = new Dictionary<string, string>();
            generatorOptions = theGeneratorOptions;
        }

        #region IDisposable



        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the code dom provider and suppresses finalization of this object.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The provider is a managed object, so it is released only on an explicit Dispose and
            // never from the finalizer.
            if (disposing)
            {
                if (null != codeDomProvider)
                {
                    codeDomProvider.Dispose();
                    // After being released the provider is set to null, so any later access loads
                    // a new one lazily.
                    codeDomProvider = null;
                }
            }
        }

        /// <summary>
        /// Invoked when this object is being removed from memory.
        /// </summary>
        ~CodeProvider()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Gets the <see cref="GeneratorOptions"/> instance that
        /// determines the code that is generated.
        /// </summary>
        public GeneratorOptions GeneratorOptions
        {
            get
            {
                return generatorOptions;
            }
        }

        /// <summary>
        /// Gets the dictionary containing the prefix name mappings.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Replaces prefixes of names with new prefixes defined by
        /// the key/value pairs in the <see cref="PrefixReplacements"/>
        /// collection.
        /// </para>
        /// <para>
        /// The content of the <see cref="PrefixReplacements"/> is used
        /// when the <see cref="PrefixName"/> is called, the prefix 
        /// determined by the replacements is then combined with
        /// the prefix provided by the <see cref="Prefix"/> property.
        /// </para>
        /// </remarks>
        public Dictionary<string, string> PrefixReplacements
        {
            get
            {
                return prefixReplacements;
            }
        }

        /// <summary>
        /// Gets or sets a prefix that is added in information retrieval
        /// calls so that application types can differ from other types
        /// with the same name (from the CIM).
        /// </summary>
        public string Prefix
        {
            get
            {
                return generatorOptions.ManagementPrefix;
            }
            set
            {
                // Assigning the same value again is skipped so the shared options aren't written
                // needlessly.
                if (generatorOptions.ManagementPrefix == value)
                    return;

                generatorOptions.ManagementPrefix = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="CodeLanguage"/> used by this instance.
        /// </summary>
        public CodeLanguage Language
        {
            get
            {
                return language;
            }
        }

        /// <summary>
        /// Gets a <see cref="LanguageOptions"/> value describing the capabilities of
        /// the code generator.
        /// </summary>
        public LanguageOptions LanguageOptions
        {
            get
            {
                if (null == codeDomProvider)
                {
                    LoadCodeDomProvider();
                }
                return codeDomProvider.LanguageOptions;
            }
        }
        /// <summary>
        /// Gets the file extension used by this provider, the extension does not
        /// contain a period (.).
        /// </summary>
        public string FileExtension
        {
            get
            {
                if (null == codeDomProvider)
                {
                    LoadCodeDomProvider();
                }
                return codeDomProvider.FileExtension;
            }
        }

        /// <summary>
        /// Prefixes the name according to the provide prefix and also performs
        /// prefix translations according to the <see cref="PrefixReplacements"/>
        /// dictionary of key/value pairs.
        /// </summary>
        public string PrefixName(string theName)
        {
            string tmpName = theName;
            // Every matching replacement is applied in the dictionary's enumeration order, and
            // each one sees the result of the one before.
            foreach (KeyValuePair<string, string> entry in prefixReplacements)
            {
                if (tmpName.StartsWith(entry.Key))
                {
                    string rest = tmpName.Substring(entry.Key.Length);
                    // An empty replacement just strips the prefix; for example, with Win32_ mapped
                    // to nothing and a prefix of My, "Win32_Disk" becomes "MyDisk".
                    if (!string.IsNullOrWhiteSpace(entry.Value))
                    {
                        tmpName = entry.Value + rest;
                    }
                    else
                    {
                        tmpName = rest;
                    }
                }
            }
            // The management prefix is always added, even when it is empty or null, which just
            // adds nothing.
            tmpName = Prefix + tmpName;
            return tmpName;
        }

        /// <summary>
        /// Prefixes the name according to the provide serialization prefix and also performs
        /// prefix translations according to the <see cref="PrefixReplacements"/>
        /// dictionary of key/value pairs.
        /// </summary>
        public string PrefixSerializationName(string theName)
        {
            string tmpName = theName;
            foreach (KeyValuePair<string, string> entry in prefixReplacements)
            {
                if (tmpName.StartsWith(entry.Key))
                {
                    string rest = tmpName.Substring(entry.Key.Length);
                    if (!string.IsNullOrWhiteSpace(entry.Value))
                    {
                        tmpName = entry.Value + rest;
                    }
                    else
                    {
                        tmpName = rest;
                    }
                }
            }
            // Unlike PrefixName, the serialization prefix is added only when it isn't blank.
            if (!string.IsNullOrWhiteSpace(generatorOptions.SerializationPrefix))
            {
                tmpName = generatorOptions.SerializationPrefix + tmpName;
            }
            return tmpName;
        }

        /// <summary>
        /// Gets a value indicating whether the code provider supports unsigned integer values.
        /// </summary>
        public bool UnsignedSupported
        {
            get
            {
                if (null == codeDomProvider)
                {
                    LoadCodeDomProvider();
                }
                // Only valid after the provider has loaded, because LoadCodeDomProvider is what
                // sets the flag.
                return unsignedSupported;
            }
        }

        void LoadCodeDomProvider()
        {
            if (null == codeDomProvider)
            {
                // A language value outside these cases, such as Mcpp, has no provider here and
                // throws NotSupportedException.
                switch (Language)
                {
                    case CodeLanguage.CSharp:
                        {
                            codeDomProvider = GetCSharpCodeProvider();
                            // Of the three languages, only C# is flagged as supporting unsigned
                            // types.
                            unsignedSupported = true;
                            break;
                        }
                    case CodeLanguage.VB:
                        {
                            codeDomProvider = GetVBCodeProvider();
                            unsignedSupported = false;
                            break;
                        }
                    case CodeLanguage.JScript:
                        {
                            codeDomProvider = GetJScriptCodeProvider();
                            unsignedSupported = false;
                            break;
                        }
                    default:
                        throw new NotSupportedException(string.Format("No code provider for {0}", Language));
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="CodeDomProvider"/> instance used to generate code.
        /// </summary>
        public CodeDomProvider CodeDomProvider
        {
            get
            {
                if (null == codeDomProvider)
                {
                    LoadCodeDomProvider();
                }
                return codeDomProvider;
            }
        }


        /// <summary>
        /// Gets a C# <see cref="Microsoft.CSharp.CSharpCodeProvider"/>
        /// </summary>
        /// <returns>
        /// A new <see cref="Microsoft.CSharp.CSharpCodeProvider"/> instance.
        /// </returns>
        /// <remarks>
        /// <para>
        /// You should consider any exception thrown by this method fatal.
        /// </para>
        /// </remarks>
        public static CodeDomProvider GetCSharpCodeProvider()
        {
            try
            {
                return new CSharpCodeProvider();
            }
            catch (Exception exception)
            {
                // Failures are wrapped so the caller sees which language provider couldn't be
                // created.
                throw new InvalidOperationException("Unable to load the C# code provider.", exception);
            }
        }

        /// <summary>
        /// Gets the C# text of an expression, for example the escaped literal of a string, for
        /// code that is written as snippet text.
        /// </summary>
        public static string GetCSharpText(CodeExpression expression)
        {
            var writer = new System.IO.StringWriter();
            GetCSharpCodeProvider().GenerateCodeFromExpression(expression, writer, null);
            return writer.ToString();
        }

        /// <summary>
        /// Gets a Visual Basic code provider.
        /// </summary>
        /// <returns>
        /// A new <see cref="Microsoft.VisualBasic.VBCodeProvider"/> instance.
        /// </returns>
        /// <remarks>
        /// <para>
        /// You should consider any exception thrown by this method fatal.
        /// </para>
        /// </remarks>
        public static CodeDomProvider GetVBCodeProvider()
        {
            try
            {
                return new VBCodeProvider();
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException("Unable to load the Visual Basic code provider.", exception);
            }
        }


        /// <summary>
        /// Gets a JScript code provider.
        /// </summary>
        /// <returns>
        /// A new <see cref="Microsoft.JScript.JScriptCodeProvider"/> instance.
        /// </returns>
        /// <remarks>
        /// <para>
        /// You should consider any exception thrown by this method fatal.
        /// </para>
        /// </remarks>
        public static CodeDomProvider GetJScriptCodeProvider()
        {
            try
            {
                return new JScriptCodeProvider();
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException("Unable to load the JScript code provider.", exception);
            }
        }
    }
}
