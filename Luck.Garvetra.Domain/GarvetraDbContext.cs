/*
 * Entity Framework 6 context for the Garvetra database on MySQL. It turns off change tracking and
 * lazy loading for speed and registers its table mappings by scanning its own assembly.
 */
using MySql.Data.EntityFramework;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using System.Linq;
using System.Reflection;
namespace Luck.Garvetra.Domain
{
    [DbConfigurationType(typeof(MySqlEFConfiguration))]
    public class GarvetraDbContext : DbContext
    {
        public GarvetraDbContext()
            : base("GarvetraDbContext")
        {
            //提高性能
            Configuration.AutoDetectChangesEnabled = false;
            // With automatic change detection off, edits to tracked entities reach SaveChanges
            // only if their state is set explicitly or DetectChanges is called first.
            Configuration.ValidateOnSaveEnabled = false;
            //关闭延迟加载
            Configuration.LazyLoadingEnabled = false;
            Configuration.ProxyCreationEnabled = false;
            //超时时间
            Database.CommandTimeout = 300;
        }

        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            // Only classes that have a namespace and whose direct base is
            // EntityTypeConfiguration<> are registered. Declaring the instance dynamic lets the
            // matching generic Add overload be chosen at runtime.
            var typesToRegister = Assembly.GetExecutingAssembly().GetTypes()
                .Where(type => !string.IsNullOrEmpty(type.Namespace))
                .Where(type => type.BaseType != null && type.BaseType.IsGenericType
                    && type.BaseType.GetGenericTypeDefinition() == typeof(EntityTypeConfiguration<>));

            foreach (var type in typesToRegister)
            {
                dynamic configurationInstance = System.Activator.CreateInstance(type);
                modelBuilder.Configurations.Add(configurationInstance);
            }
            base.OnModelCreating(modelBuilder);
        }
    }
}
