// Stand-in for the PBX client library, written for this project (not the maker's code).
// Users: an enumeration whose PrimaryCollection is filled by ExecuteIDFilter; entries added to it
// are created by Update(). A UserEntry read from the store is a copy; Update(bool) writes it back.
using System;
using System.Collections.ObjectModel;

namespace SWConfigDataClientLib.Proxies.Users
{
    public class UserPrimaryCollection : Collection<UserEntry>
    {
    }

    public class UserEnum
    {
        private readonly LibManager owner;
        private readonly UserPrimaryCollection primary = new UserPrimaryCollection();

        internal UserEnum(LibManager owner)
        {
            this.owner = owner;
        }

        public UserPrimaryCollection PrimaryCollection
        {
            get { return primary; }
        }

        // Replaces the contents of PrimaryCollection with the user of this id (none if unknown).
        public void ExecuteIDFilter(int userId)
        {
            owner.CheckSignIn();
            primary.Clear();
            UserEntry entry = PbxStore.GetUser(userId, owner);
            if (entry != null)
                primary.Add(entry);
        }

        // Creates every entry added to PrimaryCollection and fills its UserID; a name that is
        // already taken gives UserID -1. Entries read from the store are saved.
        public void Update()
        {
            owner.CheckSignIn();
            foreach (UserEntry entry in primary)
            {
                if (entry.Owner == null)
                {
                    entry.UserID = PbxStore.AddUser(entry);
                    if (entry.UserID > 0)
                        entry.Owner = owner;
                }
                else
                {
                    PbxStore.SaveUser(entry);
                }
            }
        }

        // Deletes the user at once.
        public void DeleteUserEntry(int userId)
        {
            owner.CheckSignIn();
            PbxStore.DeleteUser(userId);
        }
    }

    public class UserEntry
    {
        public int UserID { get; internal set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public int LocationID { get; set; }
        public int AdminProfileID { get; set; }
        public int ProfileID { get; set; }
        public int FeatureProfileID { get; set; }
        public bool IpPbxLoginAllowed { get; set; }
        public bool AutoLogin { get; set; }
        public bool MobileExtensionEnabled { get; set; }
        public bool SIPLoginAllowed { get; set; }
        public bool WindowsLoginAllowed { get; set; }
        public bool H323LoginAllowed { get; set; }
        public bool Locked { get; set; }
        public bool CodecG729 { get; set; }
        public bool CodecT38 { get; set; }
        public bool CodecTransparent { get; set; }
        public string Comment { get; set; }
        // Write only in effect: entries read from the store leave it null, and null keeps the
        // stored password.
        public string IpPbxPasswordDecrypted { get; set; }

        // The manager the entry came from; null for an entry not created yet.
        internal LibManager Owner { get; set; }

        public UserEntry()
        {
            SetDefaultValues();
        }

        public void SetDefaultValues()
        {
            UserID = 0;
            Name = string.Empty;
            ShortName = string.Empty;
            LocationID = 0;
            AdminProfileID = 0;
            ProfileID = 0;
            FeatureProfileID = 0;
            IpPbxLoginAllowed = false;
            AutoLogin = false;
            MobileExtensionEnabled = false;
            SIPLoginAllowed = false;
            WindowsLoginAllowed = false;
            H323LoginAllowed = false;
            Locked = false;
            CodecG729 = false;
            CodecT38 = false;
            CodecTransparent = false;
            Comment = string.Empty;
            IpPbxPasswordDecrypted = null;
        }

        // Saves the entry (a rename included). A name taken by another user throws.
        public void Update(bool flag)
        {
            CheckStored();
            Owner.CheckSignIn();
            PbxStore.SaveUser(this);
        }

        public byte[] GetUserConfigData()
        {
            CheckStored();
            Owner.CheckSignIn();
            return PbxStore.GetUserConfigData(UserID);
        }

        // Saves the config data at once.
        public void SetUserConfigData(byte[] data)
        {
            CheckStored();
            Owner.CheckSignIn();
            PbxStore.SetUserConfigData(UserID, data);
        }

        private void CheckStored()
        {
            if (Owner == null || UserID <= 0)
                throw new InvalidOperationException("The user entry is not stored; add it to a UserEnum and call Update() first.");
        }
    }
}
