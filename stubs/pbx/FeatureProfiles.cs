// Stand-in for the PBX client library, written for this project (not the maker's code).
// Feature profiles: ExecuteAllFilter fills PrimaryCollection with every profile.
using System.Collections.ObjectModel;

namespace SWConfigDataClientLib.Proxies.FeatureProfiles
{
    public class FeatureProfileEnum
    {
        private readonly LibManager owner;
        private readonly FeatureProfilePrimaryCollection primary = new FeatureProfilePrimaryCollection();

        internal FeatureProfileEnum(LibManager owner)
        {
            this.owner = owner;
        }

        public FeatureProfilePrimaryCollection PrimaryCollection
        {
            get { return primary; }
        }

        // The order list is not used: the profiles come in id order.
        public void ExecuteAllFilter(Data.OrderByList orderBy)
        {
            owner.CheckSignIn();
            primary.Clear();
            foreach (FeatureProfileEntry entry in PbxStore.GetFeatureProfiles())
                primary.Add(entry);
        }
    }

    public class FeatureProfilePrimaryCollection : Collection<FeatureProfileEntry>
    {
    }

    public class FeatureProfileEntry
    {
        public int FeatureProfileID { get; internal set; }
        public string Name { get; internal set; }
    }
}
