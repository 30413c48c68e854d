// Stand-in for the key class Unity IAP's obfuscator generates (UnityEngine.Purchasing.Security.AppleTangle): holds no key.
namespace UnityEngine.Purchasing.Security
{
    public class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
