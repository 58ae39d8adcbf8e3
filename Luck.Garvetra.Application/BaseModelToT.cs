namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Two records logged as one value: a settings row and the rows it carries (the mini-program
    /// home setting and its business hours).
    /// </summary>
    public class BaseModelToT<TBase, T>
    {
        public BaseModelToT(TBase baseModel, T model)
        {
            BaseModel = baseModel;
            Model = model;
        }

        public TBase BaseModel { get; set; }
        public T Model { get; set; }
    }
}
