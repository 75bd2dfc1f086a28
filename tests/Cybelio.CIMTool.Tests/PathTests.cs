/*
 * Checks that ManagementPathWrapper splits a WMI object path into server, namespace, class and
 * relative path, and that editing one part rewrites the full path while keeping the other parts.
 * The first test edits a clone, so the original can be checked afterward to confirm it did not
 * change. The second test covers paths that hold only a namespace or only a class.
 */
using Cybelio.CIMTool.Types;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L6: paths: parse and edit server, namespace, class, relative path.
    public class PathTests
    {
        [Fact]
        public void PathParsesAndEditsItsParts()
        {
            // The quoted key value holds backslashes and a colon. The asserts below expect them to
            // stay inside RelativePath and not to move the namespace boundary.
            var path = new ManagementPathWrapper(@"\\.\root\cimv2:Win32_DependentService.Dependent=""A:\\b"",Index=1");

            Assert.Equal(".", path.Server);
            Assert.Equal(@"\\.\root\cimv2", path.NamespacePath);
            Assert.Equal("Win32_DependentService", path.ClassName);
            Assert.Equal(@"Win32_DependentService.Dependent=""A:\\b"",Index=1", path.RelativePath);
            Assert.True(path.IsInstance);
            Assert.False(path.IsClass);

            // The clone is turned into a class path, and the original must still be an instance
            // path, as the check after it confirms.
            var clone = path.Clone();
            clone.SetAsClass();
            Assert.True(clone.IsClass);
            Assert.True(path.IsInstance);
            clone.ClassName = "Win32_Service";
            clone.Server = "host";
            Assert.Equal(@"\\host\root\cimv2:Win32_Service", clone.Path);
            clone.SetAsSingleton();
            Assert.True(clone.IsSingleton);
            // The singleton form is the class name followed by =@, with no key list.
            Assert.Equal("Win32_Service=@", clone.RelativePath);
            clone.NamespacePath = @"root\default";
            Assert.Equal(@"root\default:Win32_Service=@", clone.ToString());
            clone.RelativePath = "Sample_Setting.Name=\"Theme\"";
            Assert.Equal("Sample_Setting", clone.ClassName);
        }

        [Fact]
        public void NamespaceAndClassPathsStandAlone()
        {
            var ns = new ManagementPathWrapper(@"\\.\ROOT\CIMV2");
            Assert.Equal(@"\\.\ROOT\CIMV2", ns.NamespacePath);
            Assert.Equal("", ns.ClassName);
            var cls = new ManagementPathWrapper("Win32_Service");
            Assert.Equal("", cls.NamespacePath);
            Assert.True(cls.IsClass);
            Assert.Equal(@"\\.\root\cimv2", ManagementPathWrapper.DefaultPath.Path);
        }
    }
}
