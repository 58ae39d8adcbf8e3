/*
 * One row of a batch point-change log; each Description attribute holds the property's Chinese
 * display label, and Remark is the one labelled as the error message.
 */
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    public class BatchProcessPointLogDataDto
    {
          [Description("会员卡号")]
          public string CardID { get; set; }
          [Description("会员姓名")]
          public string CardName { get; set; }
          [Description("操作类型")]
          public int OperationType { get; set; }
          [Description("变动数量")]
          public decimal ChangeNum { get; set; }
          [Description("错误信息")]
          public string Remark { get; set; }
    }
}
