using System.Text;

namespace PerfectTube.Helpers
{
    public static class MD5
    {
        public static string GetMd5String(string text)
        {
            var hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text ?? ""));
            var builder = new StringBuilder();
            foreach (var b in hash)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
