namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Two results handed back together in one reply's data (a payment's start and the order it
    /// pays), serialized as Item1 and Item2 as a tuple is.
    /// </summary>
    public class Mix<T1, T2>
    {
        public Mix(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1 { get; private set; }

        public T2 Item2 { get; private set; }
    }
}
