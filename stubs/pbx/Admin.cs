// Stand-in for the PBX client library, written for this project (not the maker's code).
// Admin facade: admin profiles, admin users, and the user and group overviews.
using System.Collections.ObjectModel;

namespace SWConfigDataClientLib.Proxies.Admin
{
    public class AdminFacade
    {
        private readonly LibManager owner;

        internal AdminFacade(LibManager owner)
        {
            this.owner = owner;
        }

        public AdminProfilePrimaryCollection GetAdminProfilesView()
        {
            owner.CheckSignIn();
            return PbxStore.GetAdminProfiles();
        }

        // Gives the account (a user or a Windows account name) the admin profile. Throws for an
        // unknown profile or an account that already has admin rights.
        public void AddAdminUser(string accountName, int adminProfileId)
        {
            owner.CheckSignIn();
            PbxStore.AddAdminUser(accountName, adminProfileId);
        }

        // All users; the device map is always empty in the stand-in.
        public UserAdminView1PrimaryCollection GetUserAdminView1(bool flag, out UserDeviceSmallMap map)
        {
            owner.CheckSignIn();
            map = new UserDeviceSmallMap();
            return PbxStore.GetUserAdminView();
        }

        public GroupAdminView1PrimaryCollection GetGroupAdminView1()
        {
            owner.CheckSignIn();
            return PbxStore.GetGroupAdminView();
        }
    }

    public class AdminProfileEntry
    {
        public int AdminProfileID { get; internal set; }
        public string Name { get; internal set; }
    }

    public class AdminProfilePrimaryCollection : Collection<AdminProfileEntry>
    {
    }

    public class UserAdminView1Entry
    {
        internal bool? LockedValue;

        public int UserID { get; internal set; }
        public string Name { get; internal set; }

        public bool IsLockedNull
        {
            get { return !LockedValue.HasValue; }
        }

        // A null lock flag reads as false.
        public bool Locked
        {
            get { return LockedValue ?? false; }
        }
    }

    public class UserAdminView1PrimaryCollection : Collection<UserAdminView1Entry>
    {
    }

    public class UserDeviceSmallMap
    {
    }

    public class GroupAdminView1Entry
    {
        public int GroupID { get; internal set; }
        public string Name { get; internal set; }
        public string InternalName { get; internal set; }
    }

    public class GroupAdminView1PrimaryCollection : Collection<GroupAdminView1Entry>
    {
    }
}
