// Stand-in for the key class Unity IAP's obfuscator generates (UnityEngine.Purchasing.Security.GooglePlayTangle): holds no key.
namespace UnityEngine.Purchasing.Security
{
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
