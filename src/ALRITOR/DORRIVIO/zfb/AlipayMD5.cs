/*
 * Produces and checks MD5 signatures by appending the key to the string to sign, encoding that in
 * the named charset and hashing it to 32 lowercase hex characters. Verify recomputes the signature
 * through Sign and compares it with the supplied one.
 */
using System.Text;
using System.Security.Cryptography;
using System.Web;

namespace ALRITOR.DORRIVIO.zfb
{
    public class AlipayMD5
    {
        public AlipayMD5() { }

        /// <summary>
        /// 签名字符串
        /// </summary>
        /// <param name="prestr">需要签名的字符串</param>
        /// <param name="key">密钥</param>
        /// <param name="_input_charset">编码格式</param>
        /// <returns>签名结果</returns>
        public static string Sign(string prestr, string key, string _input_charset)
        {
            StringBuilder sb = new StringBuilder(32);

            prestr = prestr + key;
            MD5 md5 = new MD5CryptoServiceProvider();
            // The charset name must be known to Encoding.GetEncoding or it throws; the same text
            // encoded in different charsets gives different digests.
            byte[] t = md5.ComputeHash(Encoding.GetEncoding(_input_charset).GetBytes(prestr));
            for (int i = 0; i < t.Length; i++)
            {
                // PadLeft keeps leading zeros: byte 0x0a formats as "a" and becomes "0a", so the
                // result always has 32 characters.
                sb.Append(t[i].ToString("x").PadLeft(2, '0'));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="prestr">需要签名的字符串</param>
        /// <param name="sign">签名结果</param>
        /// <param name="key">密钥</param>
        /// <param name="_input_charset">编码格式</param>
        /// <returns>验证结果</returns>
        public static bool Verify(string prestr, string sign, string key, string _input_charset)
        {
            string mysign = Sign(prestr, key, _input_charset);
            // Exact ordinal string comparison, so a signature in uppercase hex or with surrounding
            // spaces does not match.
            if (mysign == sign)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
