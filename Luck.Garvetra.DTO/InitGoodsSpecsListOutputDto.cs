/*
 * Pairs a list of GoodsSpecs entities with a separate TotalNum, which need not equal the list's
 * Count.
 */
using Luck.Garvetra.Domain.Entities;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    public class InitGoodsSpecsListOutputDto
    {
        public List<GoodsSpecs> GoodsSpecsList { get; set; }

        public int TotalNum { get; set; }
    }
}
