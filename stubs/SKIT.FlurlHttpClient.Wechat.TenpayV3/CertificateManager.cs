// Stand-in for SKIT.FlurlHttpClient.Wechat.TenpayV3 (not served): where the client would keep the
// WeChat Pay platform certificates that verify answers. This stand-in does not verify answers (see
// WechatTenpayClient), so the code only creates one and hands it to the options.
namespace SKIT.FlurlHttpClient.Wechat.TenpayV3.Settings
{
    public abstract class CertificateManager
    {
    }

    public class InMemoryCertificateManager : CertificateManager
    {
    }
}
