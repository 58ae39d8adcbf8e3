/*
 * Stores per-company values of custom fields, each tied to a custom field and to the object it
 * describes by ModelID. UpdateCustomfieldValue updates the value for a field and object if it
 * already exists, or creates it using the field's FieldType from CustomFieldsService, then commits
 * through the shared unit of work. GetCustomFieldValList reads an object's values and can narrow
 * them by field type.
 */
using Luck.Server.Application;

using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;

using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public class CustomFieldValueService : ServiceBase
    {
        private readonly ICustomFieldValueRepository _CustomFieldValueRepository;

        public CustomFieldValueService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // The repository uses the unit of work's write and read contexts, so Update and Create
            // only stage changes until _UnitOfWork.Commit runs.
            _CustomFieldValueRepository = new CustomFieldValueRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 更新自定义字段值
        /// </summary>
        /// <param name="customfieldId">自定义字段ID</param>
        /// <param name="customfieldValue">字段值</param>
        /// <param name="memId">所属对象ID</param>
        public ToClientJson UpdateCustomfieldValue(string customfieldId, string customfieldValue, string memId)
        {
            var json = new ToClientJson(0, "");
            // The lookup is scoped to the current company, so the same field and object ID under
            // another company is never matched.
            var preValue = _CustomFieldValueRepository.Find(p => p.CompID == _WorkContext.CompID && p.CustomID == customfieldId && p.ModelID == memId);
            if (preValue != null)
            {
                preValue.ModelValue = customfieldValue;
                _CustomFieldValueRepository.Update(preValue);
            }
            else
            {
                // A value is created only if the field ID appears in
                // CustomFieldsService.GetAllList; for an unknown ID nothing is staged, yet Commit
                // still runs below.
                var customField = new CustomFieldsService(_WorkContext).GetAllList().Where(p => p.Id == customfieldId).FirstOrDefault();
                if (customField != null)
                {
                    var insertVal = new CustomFieldValue();
                    insertVal.Id = IdWorker.Current.nextId();
                    insertVal.CustomID = customfieldId;
                    insertVal.CompID = _WorkContext.CompID;
                    insertVal.CustomType = customField.FieldType;
                    insertVal.ModelID = memId;
                    insertVal.ModelValue = customfieldValue;
                    _CustomFieldValueRepository.Create(insertVal);
                }
            }
            // Status is 1 or 0 from Commit alone, whichever branch ran above.
            json.status = _UnitOfWork.Commit() ? 1 : 0;
            return json;
        }

        /// <summary>
        /// 获取自定义字段值列表
        /// </summary>
        /// <returns></returns>
        public  List<CustomFieldValue> GetCustomFieldValList(string modelId, int type = 0)
        {
            var model = _CustomFieldValueRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.ModelID == modelId);

            // A type of 0 means no filter; any other value keeps only values whose CustomType
            // equals it.
            if (type != 0)
            {
                model = model.Where(p => p.CustomType == type);
            }
            return model.ToList();
        }
    }
}
