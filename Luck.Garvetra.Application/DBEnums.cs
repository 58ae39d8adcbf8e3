namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Column values RestaurantService reads its order details by, under the names it uses.
    /// </summary>
    public static class DBEnums
    {
        /// <summary>Status of a restaurant order: 5 is the order given up (the lists skip it).</summary>
        public enum OrderStatus
        {
            Delete = 5
        }

        /// <summary>OrderFlag of a restaurant order: 2 a collective order (main order and add-ons).</summary>
        public enum OrderFlag
        {
            Multi = 2
        }

        /// <summary>GoodsType of an order line: 1 goods, 3 timed goods (tbl_goods); weighed goods carry no type of their own.</summary>
        public enum GoodsMode
        {
            Material = 1,
            Time = 3,
            Weigh = 6
        }

        /// <summary>SpecsType of goods: 1 goods with several specs.</summary>
        public enum GoodsSpecMode
        {
            ManySpecifi = 1
        }

        /// <summary>ChangeType of a balance log: 6 the balance given by an activity.</summary>
        public enum AccBillTypeMode
        {
            Award = 6
        }

        /// <summary>PointType of a point log: 8 the points given by an activity.</summary>
        public enum PointBillTypeMode
        {
            Award = 8
        }
    }
}
