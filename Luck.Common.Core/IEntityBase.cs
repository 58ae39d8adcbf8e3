namespace Luck.Common.Core
{
    /// <summary>An entity with an Id of type TPrimaryKey.</summary>
    public interface IEntityBase<TPrimaryKey>
    {
        TPrimaryKey Id { get; set; }
    }

    /// <summary>An entity with an int Id.</summary>
    public interface IEntityBase : IEntityBase<int>
    {
    }
}
