using System.ComponentModel;
using System.Linq;
using Cybelio.CIMTool.Types;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L4: run a WQL query and bind its rows (columns from the first row).
    public class QueryTests
    {
        static ManagementObjectCollectionWrapper Rows(string query)
        {
            var scope = new ManagementScopeWrapper(ScopeTests.CimV2);
            using (var searcher = new ManagementObjectSearcherWrapper(scope, new ObjectQueryWrapper(query)))
            {
                return searcher.Get();
            }
        }

        static string[] Names(string query)
        {
            return Rows(query).Select(r => r.GetString("Name")).ToArray();
        }

        [Fact]
        public void QueryRowsBindWithColumnsFromTheFirstRow()
        {
            var rows = Rows("select * from Win32_Service where State = 'running' and ProcessId > 2000");

            var row = Assert.IsType<ManagementObjectWrapper>(rows.Single());
            Assert.Equal("Spooler", row["Name"]);
            PropertyDescriptorCollection columns = ((ITypedList)rows).GetItemProperties(null);
            Assert.Equal(row.Properties.Count, columns.Count);
            Assert.Equal(2332u, columns["ProcessId"].GetValue(row));
            Assert.Equal(typeof(uint), columns["ProcessId"].PropertyType);
        }

        [Fact]
        public void WhereJoinsComparisonsWithAndOrNot()
        {
            Assert.Equal(new[] { "EventLog", "Themes" }, Names("SELECT * FROM Win32_Service WHERE NOT (ProcessId > 1500 AND ProcessId < 3000)"));
            Assert.Equal(new[] { "Spooler", "Themes" }, Names("select Name from Win32_Service where ProcessId >= 2332 or Started = false"));
            Assert.Equal(new[] { "EventLog", "Spooler", "Themes", "disk" }, Names("select * from CIM_Service where Name <> \"x\""));
            Assert.Equal(new[] { "System" }, Names("select * from Win32_Process where CommandLine is null"));
            Assert.Equal(new[] { "svchost.exe" }, Names("select * from Win32_Process where CommandLine is not null and ProcessId != 4"));
            Assert.Equal(2, Rows("select Name, State from Win32_Service where Name = 'Themes'").Single().Properties.Count);
            Assert.Equal(new[] { "CIM_Service" }, Rows("select * from meta_class where __CLASS = 'CIM_Service'")
                .Cast<ManagementClassWrapper>().Select(c => c.Name));
        }

        [Fact]
        public void SearcherKeepsItsQueryAndScope()
        {
            var scope = new ManagementScopeWrapper(ScopeTests.CimV2);
            var searcher = new ManagementObjectSearcherWrapper(scope, new WqlObjectQueryWrapper("select * from Win32_Process"), null);
            Assert.IsType<WqlObjectQueryWrapper>(searcher.Query);
            Assert.Equal("WQL", searcher.Query.QueryLanguage);
            Assert.Equal("CIMV2", searcher.Scope.Name);
            Assert.Equal(2, searcher.Get().Count);
        }

        [Fact]
        public void InvalidQueryOrClassGivesNoRows()
        {
            Assert.Empty(Rows("select from Win32_Service"));
            Assert.Empty(Rows("select * from Win32_Service where Name ="));
            Assert.Empty(Rows("select * from Win32_Missing"));
            Assert.Empty(Rows("select Missing from Win32_Service"));
        }
    }
}
