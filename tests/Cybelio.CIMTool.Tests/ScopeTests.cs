/*
 * Opens namespaces through ManagementScopeWrapper and checks what they list: child namespaces,
 * classes without the double-underscore system classes, and connection state. GetScopeData exports
 * a namespace to Data objects. These are sent through a data contract round trip before the checks
 * on base classes, subclasses, related classes, properties and nested namespaces. GetHierarchy
 * builds a tree of Win32 classes. Connection failures are expected to surface as
 * ManagementException. Other test classes reuse CimV2 as their scope path.
 */
using System.Linq;
using System.Management;
using Cybelio.CIMTool.Types;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L1: a namespace: connect, child namespaces, classes, export to Data, Win32 class hierarchy.
    public class ScopeTests
    {
        /// <summary>
        /// The path is upper case, and the exported Path is compared against it exactly, so case is
        /// kept.
        /// </summary>
        internal const string CimV2 = @"\\.\ROOT\CIMV2";

        [Fact]
        public void ScopeListsChildNamespacesAndClassesWithoutSystemClasses()
        {
            var scope = new ManagementScopeWrapper(CimV2);

            Assert.Equal("CIMV2", scope.Name);
            Assert.Equal(@"\\.\ROOT\CIMV2\Applications", scope.Namespaces.Single().Path.Path);
            Assert.Equal("Sample_Application", scope.Namespaces.Single().Classes.Single().Name);
            Assert.Contains(scope.Classes, c => c.Name == "Win32_Service");
            Assert.DoesNotContain(scope.Classes, c => c.Name.StartsWith("__"));
            // IsConnected is true after Namespaces and Classes were read, without an explicit
            // Connect call.
            Assert.True(scope.IsConnected);
        }

        [Fact]
        public void ExportedScopeSurvivesDataContractSerialization()
        {
            var data = DataTests.RoundTrip(ManagementScopeWrapper.GetScopeData(CimV2));

            Assert.Equal(CimV2, data.Path);
            Assert.Equal(@"\\.\ROOT\CIMV2\Applications", data.Namespaces.Single().Path);
            var baseService = data.Classes.Single(c => c.Name == "Win32_BaseService");
            Assert.Equal("CIM_Service", baseService.BaseClass);
            Assert.Equal(new[] { "Win32_Service", "Win32_SystemDriver" }, baseService.SubClasses);
            Assert.Contains("Win32_BaseService", baseService.RelatedClasses);
            var errorControl = baseService.Properties.Single(p => p.Name == "ErrorControl");
            Assert.Equal(Data.CimType.UInt16, errorControl.Type);
            Assert.True(errorControl.IsLocal);
            Assert.Equal("CIMTYPE", errorControl.Qualifiers[0].Name);
            // A root class exports an empty BaseClass string, not null.
            Assert.Empty(data.Classes.Single(c => c.Name == "CIM_ManagedSystemElement").BaseClass);
            Assert.Equal("CIMv2", ManagementScopeWrapper.GetRootData().Name);

            // Namespaces made by "instance of __Namespace" in a MOF, each listed once and each opened.
            Assert.Equal(new[] { @"\\.\ROOT\CIMV2", @"\\.\ROOT\DEFAULT", @"\\.\ROOT\Shop" }, ManagementScopeWrapper.GetScopeData(@"\\.\ROOT").Namespaces.Select(n => n.Path).OrderBy(p => p));
            Assert.Equal(@"\\.\ROOT\Shop\Archive", ManagementScopeWrapper.GetScopeData(@"\\.\ROOT\Shop").Namespaces.Single().Path);
            // Archive holds no classes, so its exported Classes list is empty, not null.
            Assert.Empty(ManagementScopeWrapper.GetScopeData(@"\\.\ROOT\Shop\Archive").Classes);
        }

        [Fact]
        public void HierarchyRootsAreWin32ClassesWhoseParentIsNotOne()
        {
            var hierarchy = DataTests.RoundTrip(new ManagementScopeWrapper(CimV2).GetHierarchy());

            // The roots are compared in a fixed order that is not alphabetical, so changing how
            // classes are enumerated or sorted breaks this assert. Win32_Service and
            // Win32_SystemDriver are not roots because their parent, Win32_BaseService, is a Win32
            // class.
            Assert.Equal(new[] { "Win32_BaseService", "Win32_SecurityDescriptor", "Win32_DependentService", "Win32_LogicalDisk",
                "Win32_OperatingSystem", "Win32_ProcessStartup", "Win32_Process" }, hierarchy.children.Select(h => h.name));
            Assert.Equal(new[] { "Win32_Service", "Win32_SystemDriver" }, hierarchy.children[0].children.Select(h => h.name));
        }

        [Fact]
        public void MissingNamespaceOrOtherServerFailsToConnect()
        {
            Assert.Throws<ManagementException>(() => new ManagementScopeWrapper(@"\\.\ROOT\Missing").Classes);
            Assert.Throws<ManagementException>(() => new ManagementScopeWrapper(@"\\.\ROOT\Missing").Namespaces);
            // A remote server name fails to connect. The localhost name with a lower-case path
            // connects without throwing.
            Assert.Throws<ManagementException>(() => new ManagementScopeWrapper(@"\\elsewhere\ROOT\CIMV2").Connect());
            new ManagementScopeWrapper(@"\\localhost\root\default").Connect();
        }
    }
}
