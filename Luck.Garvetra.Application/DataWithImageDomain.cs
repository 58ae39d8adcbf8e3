namespace Luck.Garvetra.Application
{
    /// <summary>
    /// A reply's data with the image domain beside it, so the client puts the domain before the
    /// stored image paths.
    /// </summary>
    public class DataWithImageDomain<T, TDomain>
    {
        public DataWithImageDomain(T data, TDomain imageDomain)
        {
            Data = data;
            ImageDomain = imageDomain;
        }

        public T Data { get; set; }
        public TDomain ImageDomain { get; set; }
    }
}
