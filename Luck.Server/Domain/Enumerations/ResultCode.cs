namespace Luck.Server.Domain.Enumerations
{
    /// <summary>Reply codes (Lan/zh_CN.config) under the names the deposit, customer-service and member-report actions use.</summary>
    public static class ResultCode
    {
        public const string Success = "000000";
        public const string SUCCESS = "000000";
        public const string NETWORK_ERROR = "009900";
        public const string PARAM_ERROR_D = "990001";
        public const string PARAM_ERROR_R = "990002";
        public const string ParameterError = "009901";
        public const string BuessFail = "009902";
        public const string NoAccountData = "100001";
        public const string OrderAbsences = "900102";
    }
}
