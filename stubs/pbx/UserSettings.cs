// Stand-in for the PBX client library, written for this project (not the maker's code).
// A user's config data blob. The stand-in's blob holds only the skin name, as UTF-8 text;
// an empty blob means no skin name ("").
using System.Text;

namespace IpPbxBLOB
{
    public class UserSettings
    {
        public string m_szSkinName = string.Empty;

        public void SetBLOB(byte[] blob)
        {
            m_szSkinName = (blob == null || blob.Length == 0) ? string.Empty : Encoding.UTF8.GetString(blob);
        }

        public byte[] GetBLOB()
        {
            return Encoding.UTF8.GetBytes(m_szSkinName ?? string.Empty);
        }
    }
}
