/*
 * Records one specification key/value pairing for a good. It persists a detail row through the
 * repository, then adds a DTO for it, with the key and value names filled in, to a list the caller
 * supplies. If no matching list entry exists yet, it also appends an in-memory list entry and its
 * DTO. The caller owns all four collections and reads them after the calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Common.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Common.Extensions;
using Luck.Garvetra.LogStrategy;
using Omu.ValueInjecter;
using System.IO;

namespace Luck.Garvetra.Application
{
    public partial class GoodsInfoService : ServiceBase
    {

        private void BuildSpecs(string goodId, int num, string specsId, string key, string value, List<Domain.Entities.GoodsSpecsKey> keyList, List<Domain.Entities.GoodsSpecsValue> valueList, List<GoodsSpecsDetailDto> gsdList, List<GoodsSpecsListDto> gslList, List<Domain.Entities.GoodsSpecsList> listList)
        {
            var gsd = new GoodsSpecsDetail();
            gsd.GoodsSpecsID = specsId;
            gsd.SpecsKeyID = key;
            gsd.SpecsValueID = value;
            gsd.CompID = this._WorkContext.CompID;
            gsd.SoftNum = num;
            gsd.Id = IdWorker.Current.nextId(false, 0L);
            this._GoodsSpecsDetailRepository.Create(gsd);
            var gsddto = new GoodsSpecsDetailDto();
            gsddto.InjectFrom(gsd);
            // The key must match exactly one entry in keyList, and the value exactly one in
            // valueList, or these lookups throw.
            gsddto.SpecsKeyName = keyList.SingleOrDefault(z => z.Id == key).SpecsName;
            gsddto.SpecsValueName = valueList.SingleOrDefault(z => z.Id == value).SpecsValue;
            gsdList.Add(gsddto);

            if (!listList.Any(x => x.GoodsID == goodId && x.CompID == this._WorkContext.CompID && x.SpecsKeyID == key && x.SpecsValueID == value && x.SoftNum == num))
            {
                var gsl = new GoodsSpecsList();
                gsl.Id = IdWorker.Current.nextId(false, 0L);
                gsl.GoodsID = goodId;
                gsl.SpecsKeyID = gsd.SpecsKeyID;
                gsl.SpecsValueID = gsd.SpecsValueID;
                gsl.CompID = this._WorkContext.CompID;
                gsl.SoftNum = num;
                listList.Add(gsl);

                var gslDto = new GoodsSpecsListDto();
                gslDto.InjectFrom(gsl);
                // Reuses the names resolved above instead of searching the lists again.
                gslDto.SpecsKeyName = gsddto.SpecsKeyName;
                gslDto.SpecsValueName = gsddto.SpecsValueName;
                gslList.Add(gslDto);
            }
        }
    }
}
