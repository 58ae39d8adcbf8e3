/*
 * Gives each goods, specification, stock, price-update order, inventory order and supplier entity
 * its own repository type. Each type closes the shared read/write generic base over one entity and
 * ties it to a matching interface. None of them adds a member: the constructor hands a write
 * context and a read context straight to the base, so all querying and saving comes from inherited
 * code. One class exists per entity, and each stays open over the context type.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// The constraint limits TContext to an Entity Framework 6 DbContext from System.Data.Entity,
    /// so an EF Core context does not fit. The new() part lets code that holds only the type create
    /// an instance with no arguments.
    /// </summary>
    public class GoodsSpecsRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsSpecs>,IGoodsSpecsRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        /// <summary>
        /// Both parameters have the same type TContext, so swapping them still compiles. Position
        /// alone decides which one the base gets as the write context and which as the read
        /// context. This constructor checks neither argument for null.
        /// </summary>
        public GoodsSpecsRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class GoodsSpecsValueRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsSpecsValue>,IGoodsSpecsValueRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public GoodsSpecsValueRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// Stock change log rows get a repository of their own, separate from the stock repository
    /// below. Nothing in this class links the two, so a change to one is not reflected in the other
    /// by anything shown here.
    /// </summary>
    public class GoodsStockChangeLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsStockChangeLog>,IGoodsStockChangeLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public GoodsStockChangeLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class GoodsStockRepository<TContext> : GenericRepositoryOfAllowRW<TContext, GoodsStock>,IGoodsStockRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public GoodsStockRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class UpdatePricesOrderDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, UpdatePricesOrderDetail>,IUpdatePricesOrderDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public UpdatePricesOrderDetailRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class UpdatePricesOrderRepository<TContext> : GenericRepositoryOfAllowRW<TContext, UpdatePricesOrder>,IUpdatePricesOrderRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public UpdatePricesOrderRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class InventoryOrderDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, InventoryOrderDetail>,IInventoryOrderDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public InventoryOrderDetailRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class InventoryOrderRepository<TContext> : GenericRepositoryOfAllowRW<TContext, InventoryOrder>,IInventoryOrderRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public InventoryOrderRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// The class declares nothing but a constructor, so whatever ISupplierInfoRepository asks for
    /// has to be met by members inherited from the base.
    /// </summary>
    public class SupplierInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SupplierInfo>,ISupplierInfoRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SupplierInfoRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
}
