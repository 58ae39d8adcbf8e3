// Stand-in for Microsoft.JScript (Mono lacks it): the script global unescape the code calls.
// unescape turns %uXXXX into that UTF-16 unit and %XX into that Latin-1 character; any other
// text, and a % not followed by such hex digits, is kept as it is.
using System.Text;

namespace Microsoft.JScript
{
    public class GlobalObject
    {
        public static string unescape(object @string)
        {
            var s = @string == null ? "undefined" : @string.ToString();
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                int code;
                if (s[i] == '%' && i + 5 < s.Length && s[i + 1] == 'u' && TryHex(s, i + 2, 4, out code))
                {
                    sb.Append((char)code);
                    i += 5;
                }
                else if (s[i] == '%' && i + 2 < s.Length && TryHex(s, i + 1, 2, out code))
                {
                    sb.Append((char)code);
                    i += 2;
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        private static bool TryHex(string s, int start, int length, out int value)
        {
            value = 0;
            for (int i = start; i < start + length; i++)
            {
                int d = s[i] >= '0' && s[i] <= '9' ? s[i] - '0'
                    : s[i] >= 'a' && s[i] <= 'f' ? s[i] - 'a' + 10
                    : s[i] >= 'A' && s[i] <= 'F' ? s[i] - 'A' + 10 : -1;
                if (d < 0) return false;
                value = value * 16 + d;
            }
            return true;
        }
    }
}
