// The answer of the JPush push API as the oil-payment notice reads it (the code names it in
// Jiguang.JPush.Model): {"sendno":"0","msg_id":"..."} or {"error":{"code":..,"message":".."}}.
namespace Jiguang.JPush.Model
{
    public class OilJPushResult
    {
        public string sendno { get; set; }
        public OilJPushError error { get; set; }
    }

    public class OilJPushError
    {
        public int code { get; set; }
        public string message { get; set; }
    }
}
