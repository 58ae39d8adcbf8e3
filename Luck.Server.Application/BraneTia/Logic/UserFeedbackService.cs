/*
 * Stores and reads user feedback tickets in SQL Server. Comments creates a ticket row in
 * UserFeedback plus its first FeedbackMessage row. ReplyMessage appends further messages to a
 * ticket by its ID, and CloseWorkOrder moves the ticket's State from 0 to 2. GetWorkOrder,
 * GetMessage and GetCommonProblem page their tables with ROW_NUMBER, turning a 1-based page number
 * and a page size into an inclusive row range.
 */
using Dapper;
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Common.Utility;
using Luck.Garvetra.Data;
using Luck.Common.Extensions;
using Luck.Server.DTO;
using Luck.Server.Domain;
using Luck.Common.Log4Net;

namespace BraneTia.Logic {
    /// <summary>
    /// 用户意见反馈
    /// </summary>
    public class UserFeedbackService
    {
        /// <summary>
        /// One helper per instance, bound to the feedback database. Comments opens its own
        /// SqlConnection on the same connection string instead of using it.
        /// </summary>
        private ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(Luck.Common.Core.DatabaseType.SqlServer, DBConnectionStrings.UserFeedbackDbContext);
        #region 用户意见反馈方法
        /// <summary>
        /// 新增工单
        /// </summary>
        /// <param name="inputDto"></param>
        public Luck.Garvetra.Core.ToResultJson Comments(FeedbackInputDto inputDto)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into UserFeedback(");
            strSql.Append("Code,Name,[Phone],[Version],[CreateTime],Message,State,MasterID,MessageType)");
            strSql.Append(" values (");
            strSql.Append("@Code,@Name,@Phone,@Version,@CreateTime,@Message,@State,@MasterID,@MessageType)");
            // select @@IDENTITY returns the identity value created on this connection. That value
            // becomes the ticket ID and is used as the FID of the first message.
            strSql.Append(";select @@IDENTITY");
            SqlParameter[] spArray = {
                                        new SqlParameter("@Code", SqlDbType.VarChar,100),
                                        new SqlParameter("@Name", SqlDbType.VarChar,100),
                                        new SqlParameter("@Phone", SqlDbType.VarChar,50),
                                        new SqlParameter("@Version", SqlDbType.Int,4),
                                        new SqlParameter("@CreateTime", SqlDbType.DateTime),
                                        new SqlParameter("@Message", SqlDbType.VarChar,1000),
                                        new SqlParameter("@State", SqlDbType.Int,4),
                                        new SqlParameter("@MasterID", SqlDbType.VarChar,50),
                                        new SqlParameter("@MessageType", SqlDbType.Int,4)
                                        };
            spArray[0].Value = inputDto.Code;
            spArray[1].Value = inputDto.Name;
            spArray[2].Value = inputDto.Phone;
            // Version, State and CreateTime are not taken from the input: every ticket gets
            // version 5, state 0 and the server's local time.
            spArray[3].Value = 5;
            spArray[4].Value = DateTime.Now;
            spArray[5].Value = inputDto.Message;
            spArray[6].Value = 0;
            spArray[7].Value = inputDto.MasterID;
            spArray[8].Value = inputDto.MessageType;
            using (var db = new SqlConnection(DBConnectionStrings.UserFeedbackDbContext))
            {
                if (db.State != ConnectionState.Open)
                {
                    db.Open();
                }
                SqlCommand cmd = new SqlCommand(strSql.ToString(), db);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddRange(spArray);
                // ExecuteScalar runs the insert and the identity select as one batch and yields
                // the new ID as text.
                var obj = cmd.ExecuteScalar().ToString();
                if (obj == null)
                {
                    return new ToResultJson(0, "009902");
                }
                else
                {
                    int fId = Convert.ToInt32(obj);
                    StringBuilder strSqlMessage = new StringBuilder();
                    strSqlMessage.Append("insert into FeedbackMessage(");
                strSqlMessage.Append("FID,Message,[Type],[KeFuID],[KeFuName],ReplyTime)");
                strSqlMessage.Append(" values (");
                strSqlMessage.Append("@FID,@Message,@Type,@KeFuID,@KeFuName,@ReplyTime)");
                    SqlParameter[] spMessageArray = {
                                        new SqlParameter("@FID", SqlDbType.Int,4),
                                        new SqlParameter("@Message", SqlDbType.VarChar,1000),
                                        new SqlParameter("@Type", SqlDbType.Int,4),
                                        new SqlParameter("@KeFuID", SqlDbType.Int,4),
                                        new SqlParameter("@KeFuName", SqlDbType.VarChar,50),
                                        new SqlParameter("@ReplyTime", SqlDbType.DateTime)
                                        };
                    // The first message repeats the ticket text with Type 0, KeFuID 0 and an empty
                    // KeFuName, the same values ReplyMessage writes.
                    spMessageArray[0].Value = fId;
                    spMessageArray[1].Value = inputDto.Message;
                    spMessageArray[2].Value = 0;
                    spMessageArray[3].Value = 0;
                    spMessageArray[4].Value = "";
                    spMessageArray[5].Value = DateTime.Now;
                    // The message insert reuses the open connection and runs after the ticket row
                    // is already written. The two statements are not wrapped in a transaction.
                    SqlCommand msgcmd = new SqlCommand(strSqlMessage.ToString(), db);
                    msgcmd.CommandType = CommandType.Text;
                    msgcmd.Parameters.AddRange(spMessageArray);
                    // Success requires at least one inserted message row; otherwise 009902 is
                    // returned even though the ticket row exists.
                    if (msgcmd.ExecuteNonQuery() > 0)
                    {
                        return new ToResultJson(1, "000000");
                    }
                    else {
                        return new ToResultJson(0, "009902");
                    }
                }
            }
        }

        /// <summary>
        /// 获得工单列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public List<FeedbackOutputDto> GetWorkOrder(int page, int rows, out int total,FeedbackFilterDto inputDto)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            total = 0;
            // For example, page 3 with rows 20 gives start 41 and end 60. BETWEEN is inclusive, so
            // a page holds at most 20 rows.
            int start = (page - 1) * rows + 1;
            int end = start - 1 + rows;//结束位置
            // Row numbers are assigned after the Code and MasterID filter, so each page holds
            // that user's tickets only.
            string sqlPager = "SELECT * FROM (select *, ROW_NUMBER () OVER (ORDER BY ID) AS RowId FROM UserFeedback WHERE Code=@Code and MasterID=@MasterID) AS b WHERE	b.RowId BETWEEN @start AND @end ";
            parameters.AddOrReplace("start", start);
            parameters.AddOrReplace("end", end);
            parameters.AddOrReplace("Code", inputDto.Code);
            parameters.AddOrReplace("MasterID", inputDto.MasterID);
            // total is set to 0 above and then assigned by GetPaged through its out parameter.
            return _ServerDapperHelper.Instance.GetPaged<FeedbackOutputDto>(sqlPager, out total, parameters);
        }

        /// <summary>
        /// 获得消息列表
        /// </summary>
        /// <param name="fId"></param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<FeedbackMessageOutputDto> GetMessage(int fId,int page, int rows, out int total)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            total = 0;
            int start = (page - 1) * rows + 1;
            int end = start - 1 + rows;//结束位置
            // As in GetWorkOrder, numbering covers only the messages that pass the FID filter.
            string sqlPager = "SELECT * FROM (select *, ROW_NUMBER () OVER (ORDER BY ID) AS RowId FROM FeedbackMessage WHERE FID=@fId) AS b WHERE	b.RowId BETWEEN @start AND @end ";
            parameters.AddOrReplace("start", start);
            parameters.AddOrReplace("end", end);
            parameters.AddOrReplace("fId", fId);
            return _ServerDapperHelper.Instance.GetPaged<FeedbackMessageOutputDto>(sqlPager, out total, parameters);
        }
        /// <summary>
        /// 回复消息
        /// </summary>
        /// <param name="fId"></param>
        /// <param name="message"></param>
        public Luck.Garvetra.Core.ToResultJson ReplyMessage(int fId,string message)
        {
            FeedbackMessageDto inputDto = new FeedbackMessageDto();
            inputDto.FID = fId;
            inputDto.Message = message;
            inputDto.Type = 0;
            inputDto.KeFuID = 0;
            inputDto.KeFuName = "";
            inputDto.ReplyTime = DateTime.Now;
            // The reply is written through the Dapper helper rather than a raw SqlCommand. A
            // return above 0 counts as success, and anything else gives 009902.
            if (_ServerDapperHelper.Instance.Add<FeedbackMessageDto>(inputDto, "FeedbackMessage", "id") > 0)
            {
                return new ToResultJson(1, "000000");
            }
            else {
                return new ToResultJson(0, "009902");
            }
        }
        
        /// <summary>
        /// 关闭工单
        /// </summary>
        /// <param name="fId"></param>
        public Luck.Garvetra.Core.ToResultJson CloseWorkOrder(int fId)
        {
            var feedbackDto = _ServerDapperHelper.Instance.Single<FeedbackDto>($"select * from UserFeedback where ID={fId}");
            // A missing ticket gives code 009903, which is distinct from the 009902 returned when
            // the update touches no row.
            if (feedbackDto == null)
            {
                return new ToResultJson(0, "009903");
            }
            // Comments creates tickets with State 0; closing sets 2.
            feedbackDto.State = 2;
            // Only the State column is written, limited to the row with this ID, so the other
            // fields read above are not written back.
            if (_ServerDapperHelper.Instance.Update<FeedbackDto>(feedbackDto, "UserFeedback", $"ID={fId}",new string[] { "State" }) > 0)
            {
                return new ToResultJson(1, "000000");
            }
            else {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 获取常见问题
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public List<CommonProblemDto> GetCommonProblem(int version,int page, int rows, out int total)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            total = 0;
            // For example, page 1 with rows 10 covers rows 1 to 10.
            int start = (page - 1) * rows + 1;
            int end = start - 1 + rows;//结束位置
            // The total is counted separately because this query pages with Get, not GetPaged, and
            // numbers rows after the Version filter, like the other lists.
            List<int> versiontotal = _ServerDapperHelper.Instance.Get<int>(string.Format("select count (1) FROM CommonProblem WHERE Version='{0}'", version));
            // If Get returns null, the method returns null with total left at 0, so callers must
            // handle a null list.
            if (versiontotal != null)
            {
                total = versiontotal[0];
                string sqlPager = "SELECT * FROM (select *, ROW_NUMBER () OVER (ORDER BY ID) AS RowId FROM CommonProblem WHERE Version=@version) AS b WHERE	b.RowId BETWEEN @start AND @end  ";
                parameters.AddOrReplace("start", start);
                parameters.AddOrReplace("end", end);
                parameters.AddOrReplace("version", version);
                // Get returns just this page; total comes from the count query above, so on a
                // short last page it exceeds the rows returned.
                return _ServerDapperHelper.Instance.Get<CommonProblemDto>(sqlPager, parameters);
            }
            else {
                return null;
            }
        }
        #endregion
    }
}
