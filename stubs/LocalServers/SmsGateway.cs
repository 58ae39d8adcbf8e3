// Stand-in for the SMS gateway (stand-in code, not the project's). The project's AppSMSService
// (Luck.Garvetra.SMS) does not talk to a carrier: it queues each text in the server database's SmsTimed table,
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

        /// <summary>The tables as the server database names them (its letter case), with their columns.</summary>
        static Dictionary<string, (string Name, HashSet<string> Columns)> Tables(MySqlConnection conn)
        {
            var tables = new Dictionary<string, (string, HashSet<string>)>(StringComparer.OrdinalIgnoreCase);
            using (var cmd = new MySqlCommand("SELECT TABLE_NAME, COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA=DATABASE() AND LOWER(TABLE_NAME) IN ('smstimed','smshis','smsinfo')", conn))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    var t = r.GetString(0);
                    if (!tables.TryGetValue(t, out var entry)) tables[t] = entry = (t, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
                    entry.Item2.Add(r.GetString(1));
                }
            return tables;
        }

        public static int SendDue(string connectionString)
        {
            int sent = 0;
            using (var conn = new MySqlConnection(connectionString))
            {
                conn.Open();
                var tables = Tables(conn);
                if (!tables.TryGetValue("SmsTimed", out var timed)) return 0;
                var rows = new List<Dictionary<string, object>>();
                using (var cmd = new MySqlCommand("SELECT * FROM `" + timed.Name + "` WHERE State=2 AND (SendTime=0 OR SendTime<=@now) ORDER BY ID LIMIT 100", conn))
                {
                    cmd.Parameters.AddWithValue("@now", Project.ToLongValue(DateTime.Now));
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                            rows.Add(Enumerable.Range(0, r.FieldCount).ToDictionary(r.GetName, i => r.IsDBNull(i) ? null : r.GetValue(i), StringComparer.OrdinalIgnoreCase));
                }
                foreach (var row in rows)
                {
                    string S(string n) => row.TryGetValue(n, out var v) && v != null ? v.ToString() : "";
                    object O(string n, object dflt) => row.TryGetValue(n, out var v) && v != null ? v : dflt;
                    var mobiles = S("Mobile").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    using (var tx = conn.BeginTransaction())
                    {
                        var del = new MySqlCommand("DELETE FROM `" + timed.Name + "` WHERE ID=@id AND State=2", conn, tx);
                        del.Parameters.AddWithValue("@id", row["ID"]);
                        if (del.ExecuteNonQuery() == 0) { tx.Rollback(); continue; }
                        if (tables.TryGetValue("SmsHis", out var his))
                        {
                            // The history row, in the columns the table has.
                            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                            {
                                ["SmsNumber"] = S("SmsNumber"),
                                ["Gallery"] = S("Gallery_10086"),
                                ["SmsType"] = O("MsgType", 0),
                                ["SmsCount"] = O("SmsCount", 0),
                                ["Mobile"] = S("Mobile"),
                                ["MobileCount"] = mobiles.Length,
                                ["Content"] = S("Content"),
                                ["State"] = 1,
                                ["StateInfo"] = "sent to " + mobiles.Length + " number(s) by the local SMS gateway",
                                ["TimedID"] = row["ID"],
                                ["CompID"] = O("CompID", 0),
                                ["ShopID"] = O("ShopID", 0),
                                ["CreateTime"] = Project.ToLongValue(DateTime.Now),
                                ["CreateTime2"] = DateTime.Now,
                                ["uCompID"] = S("uCompID"),
                                ["uShopID"] = S("uShopID"),
                                ["uStoreID"] = S("uStoreID"),
                            }.Where(kv => his.Columns.Contains(kv.Key)).ToList();
                            var insert = new MySqlCommand("INSERT INTO `" + his.Name + "` (" + string.Join(",", values.Select(kv => "`" + kv.Key + "`")) + ") VALUES (" + string.Join(",", values.Select((kv, i) => "@p" + i)) + ")", conn, tx);
                            for (int i = 0; i < values.Count; i++) insert.Parameters.AddWithValue("@p" + i, values[i].Value);
                            insert.ExecuteNonQuery();
                        }
                        if (tables.TryGetValue("SmsInfo", out var info))
                        {
                            var charge = new MySqlCommand("UPDATE `" + info.Name + "` SET Balance=Balance-@n WHERE SmsNumber=@sn", conn, tx);
                            charge.Parameters.AddWithValue("@n", O("SmsCount", 0));
                            charge.Parameters.AddWithValue("@sn", S("SmsNumber"));
                            charge.ExecuteNonQuery();
                        }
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
