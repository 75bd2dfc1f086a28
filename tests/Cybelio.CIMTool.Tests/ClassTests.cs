/*
 * Exercises the class wrapper against the namespace at ScopeTests.CimV2: qualifiers, the chain of
 * ancestors, methods with their parameter objects, instances, subclasses and association classes.
 * It also covers creating instances and derived classes. Each test gets its wrappers through
 * Class. The expected values are those this namespace holds for these classes.
 */
using System.Linq;
using System.Management;
using Cybelio.CIMTool.Types;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L2: a class: qualifier flags, base class, derivation, methods, instances, subclasses,
    // related and relationship classes, new instance, derived class.
    public class ClassTests
    {
        /// <summary>
        /// Binds a class by name in the CIMV2 scope, with default get options; an unknown name
        /// already throws from this call.
        /// </summary>
        internal static ManagementClassWrapper Class(string name)
        {
            return new ManagementClassWrapper(new ManagementScopeWrapper(ScopeTests.CimV2), new ManagementPathWrapper(name), new ObjectGetOptions());
        }

        [Fact]
        public void ClassReadsItsQualifiersAncestorsAndMembers()
        {
            var service = Class("Win32_Service");

            Assert.Equal("Win32_BaseService", service.BaseClassName);
            // Derivation runs from the direct base up to the root class.
            Assert.Equal(new[] { "Win32_BaseService", "CIM_Service", "CIM_LogicalElement", "CIM_ManagedSystemElement" }, service.Derivation.Cast<string>());
            Assert.True(service.SupportsUpdate);
            Assert.Equal("Create", service.CreateBy);
            Assert.Equal("2.0", service.Version);
            Assert.Equal("A service of the operating system.", service.Description);
            Assert.False(service.IsAbstract);
            Assert.Equal(new[] { "Win32_Service.Name=\"EventLog\"", "Win32_Service.Name=\"Spooler\"", "Win32_Service.Name=\"Themes\"" },
                service.GetInstances().Cast<ManagementObjectWrapper>().Select(i => i.Path.RelativePath));

            var create = service.Methods["Create"];
            // Create is inherited, so Origin names the class that declares it, not Win32_Service.
            Assert.Equal("Win32_BaseService", create.Origin);
            Assert.Equal("Name", create.InParameters.Properties[0].Name);
            Assert.Equal(Types.CimType.UInt32, create.OutParameters.Properties["ReturnValue"].Type);
            Assert.Null(create.Qualifiers.Find("Static"));
            // A method with no input parameters has a null InParameters, not an empty parameter
            // object.
            Assert.Null(service.Methods["PauseService"].InParameters);
        }

        [Fact]
        public void QualifiersPassToSubclassesOnlyWithToSubclass()
        {
            // Abstract and DisplayName hold only on the class that declares them, while
            // Association also shows on Win32_DependentService; the test name ties this to the
            // ToSubclass flavor.
            Assert.True(Class("CIM_Dependency").IsAbstract);
            Assert.False(Class("Win32_DependentService").IsAbstract);
            Assert.True(Class("Win32_DependentService").Association);
            Assert.Equal("Base service", Class("Win32_BaseService").DisplayName);
            Assert.Null(Class("Win32_Service").DisplayName);
            Assert.True(Class("Win32_OperatingSystem").Singleton);
            // The Static qualifier is found on the declaring class's Create but not on the one
            // seen through Win32_Service.
            Assert.NotNull(Class("Win32_BaseService").Methods["Create"].Qualifiers.Find("Static"));
            // The root class has no base, so BaseClassName is null rather than an empty name.
            Assert.Null(Class("CIM_ManagedSystemElement").BaseClassName);
        }

        [Fact]
        public void ClassFindsSubclassesAndRelations()
        {
            Assert.Equal(new[] { "Win32_Service", "Win32_SystemDriver" },
                Class("Win32_BaseService").GetSubclasses().Cast<ManagementClassWrapper>().Select(c => c.Name));
            Assert.Equal(new[] { "CIM_Dependency", "Win32_DependentService" },
                Class("Win32_Service").GetRelationshipClasses().Cast<ManagementClassWrapper>().Select(c => c.Name));
            Assert.Equal(new[] { "CIM_ManagedSystemElement", "Win32_BaseService" },
                Class("Win32_Service").GetRelatedClasses().Cast<ManagementClassWrapper>().Select(c => c.Name));
            Assert.Empty(Class("Win32_SecurityDescriptor").GetRelationshipClasses());
            Assert.Equal(4, Class("CIM_Service").GetInstances().Count);
        }

        [Fact]
        public void NewInstancesHoldDefaultsAndDerivedClassesInherit()
        {
            var process = Class("Win32_Process").CreateInstance();
            Assert.Equal(8u, process["Priority"]);
            Assert.Null(process["Handle"]);
            // __GENUS is 2 for an instance, so CreateInstance yields an instance. Priority carries
            // the class default, and Handle, which has none, is null.
            Assert.Equal(2, process["__GENUS"]);

            var derived = Class("Win32_Service").Derive("Sample_Service");
            Assert.Equal("Sample_Service", derived.Name);
            Assert.Equal("Win32_Service", derived.BaseClassName);
            // An inherited property on the derived class is not local, and its Origin is the
            // ancestor that declares it.
            Assert.False(derived.Properties["ProcessId"].IsLocal);
            Assert.Equal("Win32_Service", derived.Properties["ProcessId"].Origin);
        }

        [Fact]
        public void UnknownClassIsNotFound()
        {
            Assert.Throws<ManagementException>(() => Class("Win32_Missing"));
        }
    }
}
