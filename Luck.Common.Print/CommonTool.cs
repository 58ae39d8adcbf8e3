/*
 * Builds the goods name shown on receipts by appending a bracketed label chosen from the goods
 * type. GetGoodsName works from an order detail. For type 1 or an unknown type it prefers the spec
 * name, then a weighing label, then a plain label. GetGoodsNameStr takes the name and type
 * directly and never looks at specs or weighing.
 */
using Luck.Garvetra.DTO;

namespace Luck.Common.Print
{
    /// <summary>
    /// 通用方法
    /// </summary>
    public class CommonTool
    {
        /// <summary>
        /// 获取商品名称
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static string GetGoodsName(OrderDetailPrintOutputDto dto)
        {
            string sGoodsName = string.Empty;
            // Types 2 to 5 map to fixed labels regardless of specs, so a type-5 item that has a
            // spec name still shows the type-5 label.
            switch (dto.GoodsType)
            {
                case 2:
                    sGoodsName = $"{dto.GoodsName}({"服务"})";
                    break;
                case 3:
                    sGoodsName = $"{dto.GoodsName}({"计时"})";
                    break;
                case 4:
                    sGoodsName = $"{dto.GoodsName}({"计次"})";
                    break;
                case 5:
                    sGoodsName = $"{dto.GoodsName}({"套餐"})";
                    break;
                case 1:
                default:
                    // Example: goods name Tea with spec 500ml gives Tea(500ml). With no spec and
                    // IsWeighable equal to 1, the name gets the weighing label instead. Any other
                    // IsWeighable value falls through to the plain label.
                    if (!string.IsNullOrEmpty(dto.SpecsName))
                    {
                        sGoodsName = $"{dto.GoodsName}({dto.SpecsName})";
                    }
                    else if (dto.IsWeighable == 1)
                    {
                        sGoodsName = $"{dto.GoodsName}({"称重"})";
                    }
                    else
                    {
                        sGoodsName = $"{dto.GoodsName}({"普通"})";
                    }
                    break;
            }
            return sGoodsName;
        }

        public static string GetGoodsNameStr(string GoodsName,int GoodsType)
        {
            string sGoodsName = string.Empty;
            switch (GoodsType)
            {         
                case 2:
                    sGoodsName = $"{GoodsName}({"服务"})";
                    break;
                case 3:
                    sGoodsName = $"{GoodsName}({"计时"})";
                    break;
                case 4:
                    sGoodsName = $"{GoodsName}({"计次"})";
                    break;
                case 5:
                    sGoodsName = $"{GoodsName}({"套餐"})";
                    break;
                case 1:                  
                default:
                    sGoodsName = $"{GoodsName}({"普通"})";
                    break;
            }
            return sGoodsName;
        }
    }
}
