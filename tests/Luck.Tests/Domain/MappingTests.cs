using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Luck.Garvetra.Domain;
using Xunit;

namespace Luck.Tests.Domain
{
    /// <summary>
    /// The business model as GarvetraDbContext builds it from the mapping classes it finds in its
    /// assembly: each entity on its own table, with the key the code's SQL and lookups use.
    /// </summary>
    public class MappingTests
    {
        static MappingTests()
        {
            // As the API's start does: the business databases are made by the schema scripts,
            // never by Entity Framework.
            Database.SetInitializer<GarvetraDbContext>(null);
        }

        private static EntitySetBase[] StoreSets()
        {
            using (var context = new GarvetraDbContext())
            {
                var workspace = ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace;
                return workspace.GetItems<EntityContainer>(DataSpace.SSpace).Single().BaseEntitySets.ToArray();
            }
        }

        private static EntitySetBase Table(string table) => StoreSets().Single(s => (string)s.MetadataProperties["Table"].Value == table);

        [Fact]
        public void Every_mapped_entity_has_a_table_of_its_own()
        {
            var tables = StoreSets().Select(s => ((string)s.MetadataProperties["Table"].Value).ToLowerInvariant()).ToList();

            Assert.True(tables.Count > 200);
            Assert.Equal(tables.Count, tables.Distinct().Count());
        }

        [Theory]
        [InlineData("tbl_order_log", "Id,CreateTime")]
        [InlineData("tbl_order_detail", "Id,CreateTime")]
        [InlineData("tbl_topup_log", "Id")]
        [InlineData("tbl_recharge_count_log", "Id")]
        [InlineData("tbl_member_money_log", "Id")]
        [InlineData("tbl_order_freeze_log", "TodoId")]
        public void Orders_and_logs_are_keyed_as_the_code_finds_them(string table, string key)
        {
            var set = Table(table);

            Assert.Equal(key, string.Join(",", set.ElementType.KeyMembers.Select(m => m.Name)));
        }
    }
}
