/*
 * Shapes the entries of the Toya IoT functions JSON file: a product id and name with its list of
 * typed, coded fields.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.Data
{
    public class ToyaIoTFunctionsInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public List<ToyaIoTFunctionsField> field { get; set; }
    }

    public class ToyaIoTFunctionsField
    {
        public string name { get; set; }
        public string type { get; set; }
        public string code { get; set; }
    }
}
