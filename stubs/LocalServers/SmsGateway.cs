// Stand-in for the SMS gateway (stand-in code, not the project's). The project's AppSMSService
// (023) does not talk to a carrier: it queues each text in the server database's SmsTimed table,
// and the gateway sends what is due. This stand-in does the gateway's part on the local server
// database: every two seconds it takes each due row (State 2, SendTime 0 or past), delivers one
// SMS per number by writing DIR/sms/<time>-<seq>-sms.json (mobile, content, account, company),
// moves the row into SmsHis as sent, charges the account's SmsInfo balance and removes the row.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using MySql.Data.MySqlClient;

namespace LocalServers
{
    public static class SmsGateway
    {
        static string _lastError;

        public static void Start()
        {
            new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        var conn = Project.ServerConnectionString();
                        if (conn != null) SendDue(conn);
                        _lastError = null;
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message != _lastError) Console.Error.WriteLine(DateTime.Now.ToString("s") + " sms gateway: " + ex.Message);
                        _lastError = ex.Message;
                    }
                    Thread.Sleep(2000);
                }
            }) { IsBackground = true }.Start();
        }

        public static int SendDue(string connectionString)
        {
            int sent = 0;
            using (var conn = new MySqlConnection(connectionString))
            {
                conn.Open();
                var rows = new List<Dictionary<string, object>>();
                using (var cmd = new MySqlCommand("SELECT * FROM SmsTimed WHERE State=2 AND (SendTime=0 OR SendTime<=@now) ORDER BY ID LIMIT 100", conn))
                {
                    cmd.Parameters.AddWithValue("@now", Project.ToLongValue(DateTime.Now));
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                            rows.Add(Enumerable.Range(0, r.FieldCount).ToDictionary(r.GetName, i => r.IsDBNull(i) ? null : r.GetValue(i), StringComparer.OrdinalIgnoreCase));
                }
                foreach (var row in rows)
                {
                    string S(string n) => row.TryGetValue(n, out var v) && v != null ? v.ToString() : "";
                    var mobiles = S("Mobile").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    using (var tx = conn.BeginTransaction())
                    {
                        var del = new MySqlCommand("DELETE FROM SmsTimed WHERE ID=@id AND State=2", conn, tx);
                        del.Parameters.AddWithValue("@id", row["ID"]);
                        if (del.ExecuteNonQuery() == 0) { tx.Rollback(); continue; }
                        var his = new MySqlCommand(@"INSERT INTO SmsHis (SmsNumber,Gallery,SmsType,SmsCount,Mobile,MobileCount,Content,State,StateInfo,TimedID,CompID,ShopID,CreateTime,CreateTime2,uCompID,uShopID,uStoreID)
VALUES (@SmsNumber,@Gallery,@SmsType,@SmsCount,@Mobile,@MobileCount,@Content,1,@StateInfo,@TimedID,@CompID,@ShopID,@CreateTime,@CreateTime2,@uCompID,@uShopID,@uStoreID)", conn, tx);
                        his.Parameters.AddWithValue("@SmsNumber", S("SmsNumber"));
                        his.Parameters.AddWithValue("@Gallery", S("Gallery_10086"));
                        his.Parameters.AddWithValue("@SmsType", row.TryGetValue("MsgType", out var mt) && mt != null ? mt : 0);
                        his.Parameters.AddWithValue("@SmsCount", row["SmsCount"] ?? 0);
                        his.Parameters.AddWithValue("@Mobile", S("Mobile"));
                        his.Parameters.AddWithValue("@MobileCount", mobiles.Length);
                        his.Parameters.AddWithValue("@Content", S("Content"));
                        his.Parameters.AddWithValue("@StateInfo", "sent to " + mobiles.Length + " number(s) by the local SMS gateway");
                        his.Parameters.AddWithValue("@TimedID", row["ID"]);
                        his.Parameters.AddWithValue("@CompID", row["CompID"] ?? 0);
                        his.Parameters.AddWithValue("@ShopID", row["ShopID"] ?? 0);
                        his.Parameters.AddWithValue("@CreateTime", Project.ToLongValue(DateTime.Now));
                        his.Parameters.AddWithValue("@CreateTime2", DateTime.Now);
                        his.Parameters.AddWithValue("@uCompID", S("uCompID"));
                        his.Parameters.AddWithValue("@uShopID", S("uShopID"));
                        his.Parameters.AddWithValue("@uStoreID", S("uStoreID"));
                        his.ExecuteNonQuery();
                        var charge = new MySqlCommand("UPDATE SmsInfo SET Balance=Balance-@n WHERE SmsNumber=@sn", conn, tx);
                        charge.Parameters.AddWithValue("@n", row["SmsCount"] ?? 0);
                        charge.Parameters.AddWithValue("@sn", S("SmsNumber"));
                        charge.ExecuteNonQuery();
                        tx.Commit();
                    }
                    foreach (var m in mobiles)
                    {
                        Store.Keep("sms", "sms", null, new { mobile = m, content = S("Content"), account = S("SmsNumber"), compId = S("uCompID"), shopId = S("uShopID"), timedId = S("ID"), parts = S("SmsCount") });
                        sent++;
                    }
                }
            }
            return sent;
        }
    }
}
