/*
 * EF6 context on DBConnectionStrings.LuckServerConnStr whose model is assembled from mapping
 * classes found by reflection.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using System.Linq;
using System.Reflection;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;

namespace Luck.Server.Domain
{
    /// <summary>
    /// 数据库上下文
    /// </summary>
    public class ServerDbContext : DbContext
    {
        public ServerDbContext()
            : base(DBConnectionStrings.LuckServerConnStr)
        {
            // SaveChanges then sees edits to tracked entities only after DetectChanges runs or
            // their entries are marked Modified.
            this.Configuration.AutoDetectChangesEnabled = false;
            this.Configuration.ValidateOnSaveEnabled = false;
            this.Configuration.LazyLoadingEnabled = false;
            this.Configuration.ProxyCreationEnabled = false;
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Only types with a namespace whose direct base is EntityTypeConfiguration<T> qualify;
            // deeper subclasses are skipped.
            var typesToRegister = Assembly.GetExecutingAssembly().GetTypes()
            .Where(type => !String.IsNullOrEmpty(type.Namespace))
            .Where(type => type.BaseType != null && type.BaseType.IsGenericType
                && type.BaseType.GetGenericTypeDefinition() == typeof(EntityTypeConfiguration<>));
            foreach (var type in typesToRegister)
            {
                // dynamic binds Add to the concrete generic overload at runtime; each mapping
                // needs a public parameterless constructor.
                dynamic configurationInstance = Activator.CreateInstance(type);
                modelBuilder.Configurations.Add(configurationInstance);
            }
            base.OnModelCreating(modelBuilder);
        }
    }
}
