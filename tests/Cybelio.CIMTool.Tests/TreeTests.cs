/*
 * Builds the WPF tree model from Wpf.Types.CIMTool and checks its node layout, labels and links.
 * The root holds a Classes node, which is empty here, and a Namespaces node. Each namespace node
 * holds child Namespaces and Classes, and each class node holds descendants, properties,
 * qualifiers, related classes and inherits. Tests check that classes are sorted with Base and
 * Descendants linked both ways, and that properties and qualifiers show their values. They also
 * check that a reference property resolves to a class node and that nodes reach their namespace's
 * ManagementScope for queries.
 */
using System.Linq;
using Cybelio.CIMTool.Types;
using Cybelio.CIMTool.Wpf.Types;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // P2 and the model side of P4-P6: the tree the WPF window shows over Types.CIMTool.
    public class TreeTests
    {
        static NamespaceNode CimV2()
        {
            // Items[1] is the Namespaces node, because index 0 is Classes, as the first test
            // asserts. Each call builds a new tool, so tests share no nodes.
            var namespaces = (NamespacesNode)new Wpf.Types.CIMTool().Items[1];
            return namespaces.Items.Single(n => n.Name == "CIMV2");
        }

        static string[] Names(System.Collections.IEnumerable nodes)
        {
            // Compares nodes by GetDisplayLabel, not by Name.
            return nodes.Cast<NodeBase>().Select(n => n.GetDisplayLabel()).ToArray();
        }

        [Fact]
        public void RootShowsClassesAndNamespacesDownToAClassesParts()
        {
            var tool = new Wpf.Types.CIMTool();
            Assert.Equal("Root", tool.GetDisplayLabel());
            Assert.Equal(new[] { "Classes", "Namespaces" }, Names(tool.Items));
            Assert.Empty(((ClassesNode)tool.Items[0]).Items);
            var namespaces = (NamespacesNode)tool.Items[1];
            Assert.Equal(new[] { "CIMV2", "DEFAULT", "Shop" }, Names(namespaces.Items));

            NamespaceNode cimv2 = namespaces.Items[0];
            // Inside a namespace the order is Namespaces then Classes, the reverse of the root's
            // Classes then Namespaces.
            Assert.Equal(new[] { "Namespaces", "Classes" }, Names(cimv2.Items));
            Assert.Equal(new[] { "Applications" }, Names(cimv2.Namespaces.Items));
            ClassNode service = cimv2.Classes.Items.Single(c => c.Name == "Win32_Service");
            Assert.Equal(new[] { "Descendants", "Properties", "Qualifiers", "Related Classes", "Inherits" }, Names(service.Items));
        }

        [Fact]
        public void ClassesAreSortedWithInheritanceBothWays()
        {
            var classes = CimV2().Classes.Items;
            // The class list must already be in the order OrderBy gives with the default string
            // comparer.
            Assert.Equal(classes.Select(c => c.Name).OrderBy(n => n), classes.Select(c => c.Name));
            Assert.DoesNotContain(classes, c => c.Name.StartsWith("__"));

            ClassNode baseService = classes.Single(c => c.Name == "Win32_BaseService");
            // Base must be the same ClassNode instance that appears in the list, not a copy, hence
            // Assert.Same.
            Assert.Same(baseService, classes.Single(c => c.Name == "Win32_Service").Base);
            Assert.Equal(new[] { "Win32_Service", "Win32_SystemDriver" }, baseService.Descendants.Select(c => c.Name));
            Assert.Null(classes.Single(c => c.Name == "CIM_ManagedSystemElement").Base);
            Assert.Contains("CIM_Service>Win32_BaseService", classes.Where(c => c.Base != null).Select(c => c.Base.Name + ">" + c.Name));
        }

        [Fact]
        public void ClassShowsOwnPropertiesQualifiersAndRelatedClasses()
        {
            var classes = CimV2().Classes.Items;
            ClassNode service = classes.Single(c => c.Name == "Win32_Service");

            // Only these four properties are listed, and Name, the key that is not local to
            // Win32_Service, is not among them.
            Assert.Equal(new[] { "ProcessId", "DelayedAutoStart", "WaitHint", "CheckPoint" }, service.Properties.Select(p => p.Name));
            Assert.Equal(new[] { "CIMTYPE", "read", "write" }, Names(service.Properties[1].Items));
            Assert.Equal("uint32", service.Properties[0].Qualifiers.Find("CIMTYPE").Value);
            Assert.True(service.SupportsUpdate);
            Assert.Equal("Create", service.Qualifiers.Find("CreateBy").Value);

            var valueMap = (Qualifier)classes.Single(c => c.Name == "Win32_BaseService").Properties.Single(p => p.Name == "ErrorControl").Items
                .Cast<NodeBase>().Single(q => q.GetDisplayLabel() == "ValueMap");
            Assert.Equal("\"0\",\"1\",\"2\",\"3\"", valueMap.Value);
            // Setting Value to a string array stores it as quoted, comma-joined text, so { "4" }
            // reads back as "4" in quotes.
            valueMap.Value = new[] { "4" };
            Assert.Equal("\"4\"", valueMap.Value);
            Assert.Equal(new[] { "CIM_ManagedSystemElement", "Win32_BaseService" }, service.Items.OfType<RelatedClassesNode>().Single().Items.Select(c => c.Name));
        }

        [Fact]
        public void PropertyValueResolvesReferencesToTheirClassNode()
        {
            var classes = CimV2().Classes.Items;
            ClassNode dependency = classes.Single(c => c.Name == "CIM_Dependency");
            PropertyNode antecedent = dependency.Properties.Single(p => p.Name == "Antecedent");
            // The reference property's Value is the ClassNode of CIM_ManagedSystemElement from the
            // same class list, not the text of the reference.
            Assert.Same(classes.Single(c => c.Name == "CIM_ManagedSystemElement"), antecedent.Value);
            Assert.Equal("8", classes.Single(c => c.Name == "Win32_Process").Properties.Single(p => p.Name == "Priority").Value);
            // Priority shows its value as the text "8", while Handle is expected to show an empty
            // string.
            Assert.Equal("", classes.Single(c => c.Name == "Win32_Process").Properties.Single(p => p.Name == "Handle").Value);
        }

        [Fact]
        public void NodesReachTheirScopeForQueriesAndGeneratedCode()
        {
            NamespaceNode cimv2 = CimV2();
            ClassNode disk = cimv2.Classes.Items.Single(c => c.Name == "Win32_LogicalDisk");
            // disk.Parent gives the namespace node, whose ManagementScope runs the query for that
            // class.
            using (var searcher = new ManagementObjectSearcherWrapper(disk.Parent.ManagementScope, new ObjectQueryWrapper("select * from " + disk.Name)))
            {
                Assert.Equal(new[] { "C:", "D:" }, searcher.Get().Select(r => r.GetString("DeviceID")));
            }
            Assert.Equal(@"\\.\ROOT\CIMV2", cimv2.ManagementScope.Path.Path);
            // The namespace's scope is expected to have privileges enabled.
            Assert.True(cimv2.ManagementScope.Options.EnablePrivileges);
            // GetManagementScopePath returns the child namespace's full path as a string.
            Assert.Equal(@"\\.\ROOT\CIMV2\Applications", cimv2.Namespaces.Items[0].GetManagementScopePath());
        }
    }
}
