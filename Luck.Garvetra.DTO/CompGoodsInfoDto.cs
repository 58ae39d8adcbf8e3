/*
 * Carries a goods record's ID, name, class name, integer type codes with a GoodsTypeName text
 * beside GoodsType, and an IsWeighable flag.
 */
namespace Luck.Garvetra.DTO
{
	public class CompGoodsInfoDto
	{
		public string Id
		{
			get; set;
		}
		public string GoodsName
		{
			get; set;
		}

		public int GoodsType
		{
			get; set;
		}

		public int SpecsType
		{
			get; set;
		}

		public int IsWeighable
		{
			get; set;
		}


		public string GoodsTypeName { get; set; }

		public string ClassName
		{
			get; set;
		}



	}
}
