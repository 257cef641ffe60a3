// Stand-in for the PBX client library, written for this project (not the maker's code).
// Groups: ExecuteIDFilter fills PrimaryCollection with the group and its members.
using System.Collections.ObjectModel;

namespace SWConfigDataClientLib.Proxies.Groups
{
    public class GroupEnum
    {
        private readonly LibManager owner;
        private readonly GroupPrimaryCollection primary = new GroupPrimaryCollection();

        internal GroupEnum(LibManager owner)
        {
            this.owner = owner;
        }

        public GroupPrimaryCollection PrimaryCollection
        {
            get { return primary; }
        }

        // Replaces the contents of PrimaryCollection with the group of this id (none if unknown).
        public void ExecuteIDFilter(int groupId)
        {
            owner.CheckSignIn();
            primary.Clear();
            GroupEntry entry = PbxStore.GetGroup(groupId);
            if (entry != null)
                primary.Add(entry);
        }
    }

    public class GroupPrimaryCollection : Collection<GroupEntry>
    {
    }

    public class GroupEntry
    {
        private readonly MembershipCollection members = new MembershipCollection();

        public MembershipCollection MembershipEntryCollection
        {
            get { return members; }
        }
    }

    public class MembershipCollection : Collection<MembershipEntry>
    {
    }

    public class MembershipEntry
    {
        public int UserID { get; internal set; }
    }
}
