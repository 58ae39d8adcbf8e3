namespace Luck.Garvetra.Application
{
    /// <summary>
    /// SMS template values as the callers compare and send them: IsAble 1 (enabled), and the key of
    /// the delivery notice (the "FHTX" template, 收货人姓名|快递公司|快递单号).
    /// </summary>
    public static class SMSMsgTemplateEnum
    {
        public const int 启用 = 1;
        public const string Deliver = "FHTX";
    }
}
