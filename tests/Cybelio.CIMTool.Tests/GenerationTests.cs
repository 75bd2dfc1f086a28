/*
 * Runs the code generator over a namespace and checks the text it emits. Generate sets the naming
 * options and builds the Namespace tree. It generates and writes the management code, then the
 * serialization code, and returns both texts with the storage namespace name. The tests look for
 * declarations, enum bodies and attributes in that text. One test compiles the serialization code
 * in memory and round-trips a derived object through a serializer built for the root type; another
 * runs the VB and JScript providers.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Cybelio.CIMTool.CodeGenerator;
using Cybelio.CIMTool.Types;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L10: generate wrapper code for a namespace in C#, VB or JScript.
    public class GenerationTests
    {
        // Management and serialization code, made as GenerateCodeMenuItem_Click makes them.
        // The third string is the storage code namespace's name.
        internal static string[] Generate(CodeLanguage language, string scopePath = ScopeTests.CimV2)
        {
            // The scope's Name, CIMV2 for the default path, becomes the last part of each
            // generated namespace, as the asserts on Cybelio.CIMTool.Generated.Mgmt.CIMV2 show.
            var scope = new ManagementScopeWrapper(scopePath);
            var options = new GeneratorOptions
            {
                RootManagementNamespace = "Cybelio.CIMTool.Generated.Mgmt",
                ManagementNamespace = scope.Name,
                ManagementPrefix = "IIs",
                RootSerializationNamespace = "Cybelio.CIMTool.Generated.Mgmt." + scope.Name,
                SerializationNamespace = "Types",
                SerializationPrefix = "IIsS",
                RootStorageNamespace = "Cybelio.CIMTool.Generated.Mgmt." + scope.Name,
                StorageNamespace = "Storage",
                StoragePrefix = "IIsStg",
            };
            // The provider is disposed when the block ends, so all three results are turned into
            // strings inside it.
            using (var codeProvider = new CodeProvider(language, options))
            {
                // C bracing puts each brace on its own line, which the multi-line expected
                // snippets rely on.
                var codeGeneratorOptions = new CodeGeneratorOptions { BracingStyle = "C" };
                var root = new Namespace(codeProvider, scope);
                // Management code is generated and written out before serialization code is
                // generated; the storage namespace is only read for its name.
                root.GenerateManagementCode();
                var management = new StringWriter();
                codeProvider.CodeDomProvider.GenerateCodeFromNamespace(root.ManagementCodeNamespace, management, codeGeneratorOptions);
                root.GenerateSerializationCode();
                var serialization = new StringWriter();
                codeProvider.CodeDomProvider.GenerateCodeFromNamespace(root.SerializationNamespace.SerializationCodeNamespace, serialization, codeGeneratorOptions);
                return new[] { management.ToString(), serialization.ToString(), root.StorageNamespace.StorageCodeNamespace.Name };
            }
        }

        static string Enum(string code, string name)
        {
            // Captures the text between the braces of the named enum, drops spaces, splits on
            // commas and line breaks and rejoins with commas, so "Read = 1,\r\n Write = 2" becomes
            // "Read=1,Write=2".
            string body = Regex.Match(code, @"enum " + name + @"\s*\{([^}]*)\}").Groups[1].Value;
            return string.Join(",", body.Replace(" ", "").Split(new[] { ',', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void CSharpCodeHoldsClassesFactoryEnumsAndKnownTypes()
        {
            string[] code = Generate(CodeLanguage.CSharp);
            string management = code[0], serialization = code[1];

            Assert.Contains("namespace Cybelio.CIMTool.Generated.Mgmt.CIMV2\n", management);
            Assert.Contains("public class IIsWin32LogicalDisk : IIsCIMLogicalDevice", management);
            Assert.Contains("public IIsWin32LogicalDisk(ManagementObject theManagementObject, bool disposeManagementObject)", management);
            Assert.Contains("public System.Nullable<ulong> Size", management);
            Assert.Contains("public IIsSWin32LogicalDiskDriveTypeValues? DriveType", management);
            Assert.Contains("[System.ComponentModel.DisplayNameAttribute(\"StartupInfo\")]\n        public IIsWin32ProcessStartup StartupInfo", management);
            Assert.Contains("[System.ComponentModel.DisplayNameAttribute(\"Antecedent\")]\n        public IIsCIMManagedSystemElement Antecedent", management);
            Assert.Contains("public string[] MUILanguages", management);
            // The count of case labels in the management code, 15, pins how many class names the
            // factory switch maps to wrapper classes.
            Assert.Equal(15, Regex.Matches(management, "case \"").Count);
            Assert.Contains("case \"Win32_LogicalDisk\":\n                        result = new IIsWin32LogicalDisk(", management);

            Assert.Contains("namespace Cybelio.CIMTool.Generated.Mgmt.CIMV2.Types\n", serialization);
            Assert.Equal("Cybelio.CIMTool.Generated.Mgmt.CIMV2.Storage", code[2]);
            // A serialization base class lists its subclasses as known types, which lets a
            // serializer for the base read derived objects.
            Assert.Contains("[KnownTypeAttribute(typeof(IIsSWin32LogicalDisk))]\n    public class IIsSCIMLogicalDevice : IIsSCIMLogicalElement", serialization);
            Assert.Contains("private List<IIsSCIMLogicalDevicePowerManagementCapabilitiesValues> powerManagementCapabilities;", serialization);
            Assert.Contains("public TimeSpan? SystemUpTime", serialization);
            Assert.Contains("[System.FlagsAttribute()]\n    public enum IIsSWin32LogicalDiskAccessMaskFlags", serialization);
            Assert.DoesNotContain("Microsoft.VisualBasic", management + serialization);
        }

        [Fact]
        public void GenerationRulesNameTypesMembersAndValues()
        {
            string[] code = Generate(CodeLanguage.CSharp);

            Assert.Contains("public class IIsWin32Service : IIsWin32BaseService", code[0]);
            // A class with no base derives from BaseElement, and lists of related objects take the
            // plural of the unprefixed class name, like BaseServices.
            Assert.Contains("public class IIsWin32ProcessStartup : BaseElement", code[0]);
            Assert.Contains("public class IIsSWin32Service : IIsSWin32BaseService", code[1]);
            Assert.Contains("public BindingListEx<IIsWin32BaseService> BaseServices", code[0]);
            Assert.Contains("public BindingListEx<IIsCIMManagedSystemElement> ManagedSystemElements", code[0]);
            // Version comes out as Version1, the suffix AddName gives to a name that is already
            // taken.
            Assert.Contains("public string Version1", code[0]);
            Assert.Equal("Unknown=0,NoRootDirectory=1,RemovableDisk=2,LocalDisk=3,NetworkDrive=4,CompactDisc=5,RAMDisk=6",
                Enum(code[1], "IIsSWin32LogicalDiskDriveTypeValues"));
            Assert.Equal("Other=1,Unknown=2,Running=3,Warning=4,InTest=5", Enum(code[1], "IIsSCIMLogicalDeviceAvailabilityValues"));
            Assert.Equal("Unknown=0,Workstation=1,DomainController=2,Server=3", Enum(code[1], "IIsSWin32OperatingSystemProductTypeValues"));
            // A flags enum lists only the bits the property defines, so its values can skip, as
            // Execute=16 follows Write=2.
            Assert.Equal("Read=1,Write=2,Execute=16", Enum(code[1], "IIsSWin32LogicalDiskAccessMaskFlags"));
            Assert.Equal("CaseSensitiveSearch=1,CasePreservedNames=2,UnicodeOnDisk=4,PersistentACLs=8",
                Enum(code[1], "IIsSWin32LogicalDiskFileSystemFlagsFlags"));

            string[] shop = Generate(CodeLanguage.CSharp, @"\\.\ROOT\Shop");
            // Gaps between values are kept (Zero=0,Two=2), repeated names get AddName suffixes,
            // and negative values such as All=-1 survive.
            Assert.Equal("Zero=0,Two=2", Enum(shop[1], "IIsSShopItemModeValues"));
            Assert.Equal("A=1,C=8", Enum(shop[1], "IIsSShopItemOptionsFlags"));
            Assert.Equal("Reserved=0,Reserved1=1,Unknown=2", Enum(shop[1], "IIsSShopItemGradeValues"));
            Assert.Equal("Low=0,All=-1", Enum(shop[1], "IIsSShopItemLevelValues"));
            // Quotes and line breaks in a description are escaped inside the generated attribute
            // string.
            Assert.Contains("[System.ComponentModel.DisplayNameAttribute(\"Mode\")]\n        [System.ComponentModel.DescriptionAttribute(\"The \\\"mode\\\".\\nSet by hand.\")]\n        public IIsSShopItemModeValues? Mode", shop[0]);
        }

        [Fact]
        public void VisualBasicAndJScriptRunToTheEnd()
        {
            string[] vb = Generate(CodeLanguage.VB);
            Assert.Contains("Imports Microsoft.VisualBasic", vb[0]);
            Assert.Contains("Imports Microsoft.VisualBasic", vb[1]);
            Assert.Contains("Public Class IIsSWin32Service\n        Inherits IIsSWin32BaseService", vb[1]);

            string[] js = Generate(CodeLanguage.JScript);
            Assert.Contains("package Cybelio.CIMTool.Generated.Mgmt.CIMV2\n", js[0]);
            Assert.Contains("public class IIsWin32Service extends IIsWin32BaseService", js[0]);
            Assert.Contains("public function get FreeSpace() : System.Nullable<ulong>\n        {\n            return this.GetNullableUInt64(\"FreeSpace\");", js[0]);
            Assert.Contains("System.FlagsAttribute() public enum IIsSWin32LogicalDiskAccessMaskFlags", js[1]);
            Assert.Contains("Execute = 16\n", js[1]);

            // Either creating an Mcpp provider or reading its FileExtension throws
            // NotSupportedException; the lambda covers both.
            Assert.Throws<NotSupportedException>(() => new CodeProvider(CodeLanguage.Mcpp, new GeneratorOptions()).FileExtension);
        }

        [Fact]
        public void SerializationCodeCompilesAndRoundTripsDerivedClasses()
        {
            string serialization = Generate(CodeLanguage.CSharp)[1];
            // The serialization code must compile against only System.dll and
            // System.Runtime.Serialization.dll; warnings are allowed, errors are not.
            var parameters = new CompilerParameters(new[] { "System.dll", "System.Runtime.Serialization.dll" }) { GenerateInMemory = true };
            CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, serialization);
            Assert.DoesNotContain(results.Errors.Cast<CompilerError>(), e => !e.IsWarning);

            Type root = results.CompiledAssembly.GetType("Cybelio.CIMTool.Generated.Mgmt.CIMV2.Types.IIsSCIMManagedSystemElement");
            Type service = results.CompiledAssembly.GetType("Cybelio.CIMTool.Generated.Mgmt.CIMV2.Types.IIsSWin32Service");
            object value = Activator.CreateInstance(service);
            // ProcessId is set as a uint, 42u, to match the type of the generated property.
            service.GetProperty("ProcessId").SetValue(value, 42u);
            // The serializer is built for the root type, so reading back an IIsSWin32Service
            // depends on the chain of KnownType attributes that starts at the root.
            var serializer = new DataContractSerializer(root);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                object back = serializer.ReadObject(stream);
                Assert.IsType(service, back);
                Assert.Equal(42u, service.GetProperty("ProcessId").GetValue(back));
            }
        }
    }
}
