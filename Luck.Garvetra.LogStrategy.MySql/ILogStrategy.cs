using Luck.Common.Utility;
using System.Collections.Generic;

namespace Luck.Garvetra.LogStrategy.MySql
{
    /// <summary>
    /// 日志策略
    /// </summary>
    public interface ILogStrategy
    {
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="model"></param>
        void WriteLog(LuckLogModel model);

        /// <summary>
        /// 获取分页列表
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">行数</param>
        /// <param name="beginTime">时间戳 起始时间</param>
        /// <param name="endTime">时间戳 结束时间</param>
        /// <param name="userLog">查询条件</param>
        /// <param name="total">记录总数</param>
        /// <returns></returns>
        List<LuckLogModel> GetPaged(int page, int rows, long beginTime, long endTime, LuckLogModel userLog, out int total);

        /// <summary>
        /// 写入用户操作流水日志
        /// </summary>
        /// <param name="model"></param>
        void WriteFlowLog(LuckLogModel model);
    }
}
