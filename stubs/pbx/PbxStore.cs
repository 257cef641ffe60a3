// Stand-in for the PBX client library, written for this project (not the maker's code).
// The one in-memory store behind all proxies. It is loaded once from pbx-seed.xml (beside this
// assembly, or the file named by the environment variable PBX_SEED) and changed in memory only.
// Every access takes the lock; the proxies only ever get copies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SWConfigDataClientLib.Proxies.Admin;
using SWConfigDataClientLib.Proxies.FeatureProfiles;
using SWConfigDataClientLib.Proxies.Files;
using SWConfigDataClientLib.Proxies.GlobalConfig;
using SWConfigDataClientLib.Proxies.Groups;
using SWConfigDataClientLib.Proxies.Users;
using Roles = SWConfigDataClientLib.WSConfigManager.BuildInRoles;

namespace SWConfigDataClientLib
{
    /// <summary>
    /// Keeps all of the PBX state (users with passwords and roles, groups, admin and feature
    /// profiles, files, free config items and the mail settings) in one lazily loaded StoreData
    /// object, and the proxy classes reach it only through these internal methods. Sign-in compares
    /// LibManager's Username and Password with the seeded user records, so AuthenticationMode and
    /// WSBaseUrl play no part and no server is contacted. New user ids come from NextUserId, which
    /// starts one past the highest seeded id. Deleting a user also removes it from every group and
    /// drops its non-global files.
    /// </summary>
    internal static class PbxStore
    {
        private sealed class UserRecord
        {
            public int Id;
            public string Name;
            public string ShortName;
            public string Password;
            public HashSet<Roles> RoleSet = new HashSet<Roles>();
            public int LocationId;
            public int AdminProfileId;
            public int ProfileId;
            public int FeatureProfileId;
            public bool IpPbxLoginAllowed;
            public bool AutoLogin;
            public bool MobileExtensionEnabled;
            public bool SipLoginAllowed;
            public bool WindowsLoginAllowed;
            public bool H323LoginAllowed;
            public bool? Locked;
            public bool CodecG729;
            public bool CodecT38;
            public bool CodecTransparent;
            public string Comment;
            public byte[] ConfigData = new byte[0];
        }

        private sealed class GroupRecord
        {
            public int Id;
            public string Name;
            public string InternalName;
            public List<int> Members = new List<int>();
        }

        private sealed class FileRecord
        {
            public string Name;
            public FileScope Scope;
            public PreDefinedFileCategory Category;
            public int UserId;
            public string Description;
            public byte[] Content;
        }

        private sealed class StoreData
        {
            public int DefaultLocationId;
            public int DefaultAdminProfileId;
            public int DefaultFeatureProfileId;
            public SortedDictionary<int, string> AdminProfiles = new SortedDictionary<int, string>();
            public SortedDictionary<int, string> FeatureProfiles = new SortedDictionary<int, string>();
            public SortedDictionary<int, UserRecord> Users = new SortedDictionary<int, UserRecord>();
            public SortedDictionary<int, GroupRecord> Groups = new SortedDictionary<int, GroupRecord>();
            public List<FileRecord> Files = new List<FileRecord>();
            public Dictionary<string, int> AdminUsers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> ConfigItems = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public GlobalConfigEntry Mail = new GlobalConfigEntry();
            public int NextUserId = 1;
        }

        private static readonly object sync = new object();
        private static StoreData data;

        // Loads the seed on first use; a failed load is tried again on the next call.
        private static StoreData Store
        {
            get
            {
                if (data == null)
                    data = Load(FindSeed());
                return data;
            }
        }

        private static string FindSeed()
        {
            string fromEnv = Environment.GetEnvironmentVariable("PBX_SEED");
            if (!string.IsNullOrEmpty(fromEnv))
            {
                if (!File.Exists(fromEnv))
                    throw new FileNotFoundException("PBX_SEED names a seed file that does not exist: " + fromEnv, fromEnv);
                return fromEnv;
            }

            List<string> tried = new List<string>();
            string dir = Path.GetDirectoryName(typeof(LibManager).Assembly.Location);
            tried.Add(Path.Combine(dir ?? string.Empty, "pbx-seed.xml"));
            // A shadow-copied assembly (ASP.NET) lives away from its bin folder; CodeBase still
            // names the original place.
            try
            {
                Uri codeBase = new Uri(typeof(LibManager).Assembly.CodeBase);
                if (codeBase.IsFile)
                    tried.Add(Path.Combine(Path.GetDirectoryName(codeBase.LocalPath) ?? string.Empty, "pbx-seed.xml"));
            }
            catch (Exception)
            {
            }
            foreach (string path in tried.Distinct())
            {
                if (File.Exists(path))
                    return path;
            }
            throw new FileNotFoundException("PBX seed file not found; tried " + string.Join(", ", tried.Distinct()) + ". Set PBX_SEED to its path.");
        }

        private static StoreData Load(string path)
        {
            XElement root = XDocument.Load(path).Root;
            StoreData d = new StoreData();

            XElement defaults = root.Element("defaults");
            if (defaults != null)
            {
                d.DefaultLocationId = IntAttr(defaults, "locationId", 0);
                d.DefaultAdminProfileId = IntAttr(defaults, "adminProfileId", 0);
                d.DefaultFeatureProfileId = IntAttr(defaults, "featureProfileId", 0);
            }

            foreach (XElement e in root.Elements("adminProfiles").Elements("profile"))
                d.AdminProfiles[IntAttr(e, "id", 0)] = (string)e.Attribute("name");
            foreach (XElement e in root.Elements("featureProfiles").Elements("profile"))
                d.FeatureProfiles[IntAttr(e, "id", 0)] = (string)e.Attribute("name");

            foreach (XElement e in root.Elements("users").Elements("user"))
            {
                UserRecord u = new UserRecord();
                u.Id = IntAttr(e, "id", 0);
                u.Name = (string)e.Attribute("name");
                u.ShortName = (string)e.Attribute("shortName") ?? string.Empty;
                u.Password = (string)e.Attribute("password");
                foreach (string role in Words((string)e.Attribute("roles")))
                    u.RoleSet.Add((Roles)Enum.Parse(typeof(Roles), role));
                u.LocationId = d.DefaultLocationId;
                u.AdminProfileId = d.DefaultAdminProfileId;
                u.FeatureProfileId = d.DefaultFeatureProfileId;
                u.IpPbxLoginAllowed = true;
                u.Locked = (bool?)e.Attribute("locked");
                u.Comment = string.Empty;
                string skin = (string)e.Attribute("skin");
                if (skin != null)
                {
                    IpPbxBLOB.UserSettings settings = new IpPbxBLOB.UserSettings();
                    settings.m_szSkinName = skin;
                    u.ConfigData = settings.GetBLOB();
                }
                d.Users[u.Id] = u;
            }
            d.NextUserId = d.Users.Count == 0 ? 1 : d.Users.Keys.Max() + 1;

            foreach (XElement e in root.Elements("groups").Elements("group"))
            {
                GroupRecord g = new GroupRecord();
                g.Id = IntAttr(e, "id", 0);
                g.Name = (string)e.Attribute("name");
                g.InternalName = (string)e.Attribute("internalName") ?? g.Name;
                foreach (string member in Words((string)e.Attribute("members")))
                    g.Members.Add(int.Parse(member, CultureInfo.InvariantCulture));
                d.Groups[g.Id] = g;
            }

            foreach (XElement e in root.Elements("files").Elements("file"))
            {
                FileRecord f = new FileRecord();
                f.Name = (string)e.Attribute("name");
                f.Scope = (FileScope)Enum.Parse(typeof(FileScope), (string)e.Attribute("scope"));
                f.Category = (PreDefinedFileCategory)Enum.Parse(typeof(PreDefinedFileCategory), (string)e.Attribute("category"));
                f.UserId = IntAttr(e, "userId", 0);
                f.Description = string.Empty;
                f.Content = new byte[0];
                d.Files.Add(f);
            }

            foreach (XElement e in root.Elements("configItems").Elements("item"))
                d.ConfigItems[ConfigKey((string)e.Attribute("section"), (string)e.Attribute("key"), (string)e.Attribute("name"))] = (string)e.Attribute("value");

            XElement mail = root.Element("mail");
            if (mail != null)
            {
                d.Mail.mailServer = (string)mail.Attribute("server");
                d.Mail.smtpPort = (int?)mail.Attribute("port");
                d.Mail.smtpUser = (string)mail.Attribute("user");
                d.Mail.useSmtpAuthentication = (bool?)mail.Attribute("useAuthentication");
                d.Mail.smtpWithTls = (bool?)mail.Attribute("useTls");
                d.Mail.voiceMailSenderAddress = (string)mail.Attribute("senderAddress");
            }
            return d;
        }

        private static int IntAttr(XElement e, string name, int defaultValue)
        {
            int? value = (int?)e.Attribute(name);
            return value ?? defaultValue;
        }

        private static string[] Words(string text)
        {
            if (text == null)
                return new string[0];
            return text.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string ConfigKey(string section, string key, string name)
        {
            return (section ?? string.Empty) + "\n" + (key ?? string.Empty) + "\n" + (name ?? string.Empty);
        }

        // Sign-in

        internal static HashSet<Roles> SignIn(string username, string password)
        {
            lock (sync)
            {
                StoreData d = Store;
                if (!string.IsNullOrEmpty(username) && password != null)
                {
                    foreach (UserRecord u in d.Users.Values)
                    {
                        if (u.Password != null && string.Equals(u.Name, username, StringComparison.OrdinalIgnoreCase)
                            && string.Equals(u.Password, password, StringComparison.Ordinal))
                            return new HashSet<Roles>(u.RoleSet);
                    }
                }
                throw new Exception("Login failed: Username or password is incorrect.");
            }
        }

        // Users

        internal static UserEntry GetUser(int userId, LibManager owner)
        {
            lock (sync)
            {
                UserRecord u;
                if (!Store.Users.TryGetValue(userId, out u))
                    return null;
                UserEntry e = new UserEntry();
                e.UserID = u.Id;
                e.Name = u.Name;
                e.ShortName = u.ShortName;
                e.LocationID = u.LocationId;
                e.AdminProfileID = u.AdminProfileId;
                e.ProfileID = u.ProfileId;
                e.FeatureProfileID = u.FeatureProfileId;
                e.IpPbxLoginAllowed = u.IpPbxLoginAllowed;
                e.AutoLogin = u.AutoLogin;
                e.MobileExtensionEnabled = u.MobileExtensionEnabled;
                e.SIPLoginAllowed = u.SipLoginAllowed;
                e.WindowsLoginAllowed = u.WindowsLoginAllowed;
                e.H323LoginAllowed = u.H323LoginAllowed;
                e.Locked = u.Locked ?? false;
                e.CodecG729 = u.CodecG729;
                e.CodecT38 = u.CodecT38;
                e.CodecTransparent = u.CodecTransparent;
                e.Comment = u.Comment;
                e.Owner = owner;
                return e;
            }
        }

        private static bool NameTaken(StoreData d, string name, int exceptId)
        {
            return d.Users.Values.Any(u => u.Id != exceptId && string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static void CheckName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("The user name must not be empty.");
        }

        private static void CopyToRecord(UserEntry e, UserRecord u)
        {
            u.Name = e.Name;
            u.ShortName = e.ShortName ?? string.Empty;
            u.LocationId = e.LocationID;
            u.AdminProfileId = e.AdminProfileID;
            u.ProfileId = e.ProfileID;
            u.FeatureProfileId = e.FeatureProfileID;
            u.IpPbxLoginAllowed = e.IpPbxLoginAllowed;
            u.AutoLogin = e.AutoLogin;
            u.MobileExtensionEnabled = e.MobileExtensionEnabled;
            u.SipLoginAllowed = e.SIPLoginAllowed;
            u.WindowsLoginAllowed = e.WindowsLoginAllowed;
            u.H323LoginAllowed = e.H323LoginAllowed;
            u.Locked = e.Locked;
            u.CodecG729 = e.CodecG729;
            u.CodecT38 = e.CodecT38;
            u.CodecTransparent = e.CodecTransparent;
            u.Comment = e.Comment ?? string.Empty;
            if (e.IpPbxPasswordDecrypted != null)
                u.Password = e.IpPbxPasswordDecrypted;
        }

        // The new user's id, or -1 when the name is taken.
        internal static int AddUser(UserEntry e)
        {
            CheckName(e.Name);
            lock (sync)
            {
                StoreData d = Store;
                if (NameTaken(d, e.Name, 0))
                    return -1;
                UserRecord u = new UserRecord();
                u.Id = d.NextUserId++;
                CopyToRecord(e, u);
                d.Users[u.Id] = u;
                return u.Id;
            }
        }

        internal static void SaveUser(UserEntry e)
        {
            CheckName(e.Name);
            lock (sync)
            {
                StoreData d = Store;
                UserRecord u;
                if (!d.Users.TryGetValue(e.UserID, out u))
                    throw new Exception(string.Format("User {0} does not exist.", e.UserID));
                if (NameTaken(d, e.Name, e.UserID))
                    throw new Exception(string.Format("Violation of UNIQUE KEY constraint 'UQ_Users_Name'. Cannot insert duplicate key. The duplicate key value is ({0}).", e.Name));
                CopyToRecord(e, u);
            }
        }

        internal static void DeleteUser(int userId)
        {
            lock (sync)
            {
                StoreData d = Store;
                if (!d.Users.Remove(userId))
                    throw new Exception(string.Format("User {0} does not exist.", userId));
                foreach (GroupRecord g in d.Groups.Values)
                    g.Members.RemoveAll(m => m == userId);
                d.Files.RemoveAll(f => f.Scope != FileScope.Global && f.UserId == userId);
            }
        }

        internal static byte[] GetUserConfigData(int userId)
        {
            lock (sync)
            {
                UserRecord u;
                if (!Store.Users.TryGetValue(userId, out u))
                    throw new Exception(string.Format("User {0} does not exist.", userId));
                return (byte[])u.ConfigData.Clone();
            }
        }

        internal static void SetUserConfigData(int userId, byte[] configData)
        {
            lock (sync)
            {
                UserRecord u;
                if (!Store.Users.TryGetValue(userId, out u))
                    throw new Exception(string.Format("User {0} does not exist.", userId));
                u.ConfigData = configData == null ? new byte[0] : (byte[])configData.Clone();
            }
        }

        // Groups

        internal static GroupEntry GetGroup(int groupId)
        {
            lock (sync)
            {
                GroupRecord g;
                if (!Store.Groups.TryGetValue(groupId, out g))
                    return null;
                GroupEntry e = new GroupEntry();
                foreach (int member in g.Members)
                    e.MembershipEntryCollection.Add(new MembershipEntry { UserID = member });
                return e;
            }
        }

        // Admin

        internal static AdminProfilePrimaryCollection GetAdminProfiles()
        {
            lock (sync)
            {
                AdminProfilePrimaryCollection c = new AdminProfilePrimaryCollection();
                foreach (KeyValuePair<int, string> p in Store.AdminProfiles)
                    c.Add(new AdminProfileEntry { AdminProfileID = p.Key, Name = p.Value });
                return c;
            }
        }

        internal static void AddAdminUser(string accountName, int adminProfileId)
        {
            if (string.IsNullOrWhiteSpace(accountName))
                throw new ArgumentException("The account name must not be empty.");
            lock (sync)
            {
                StoreData d = Store;
                if (!d.AdminProfiles.ContainsKey(adminProfileId))
                    throw new Exception(string.Format("Admin profile {0} does not exist.", adminProfileId));
                if (d.AdminUsers.ContainsKey(accountName))
                    throw new Exception(string.Format("{0} is already an administrator.", accountName));
                d.AdminUsers[accountName] = adminProfileId;
            }
        }

        internal static UserAdminView1PrimaryCollection GetUserAdminView()
        {
            lock (sync)
            {
                UserAdminView1PrimaryCollection c = new UserAdminView1PrimaryCollection();
                foreach (UserRecord u in Store.Users.Values)
                    c.Add(new UserAdminView1Entry { UserID = u.Id, Name = u.Name, LockedValue = u.Locked });
                return c;
            }
        }

        internal static GroupAdminView1PrimaryCollection GetGroupAdminView()
        {
            lock (sync)
            {
                GroupAdminView1PrimaryCollection c = new GroupAdminView1PrimaryCollection();
                foreach (GroupRecord g in Store.Groups.Values)
                    c.Add(new GroupAdminView1Entry { GroupID = g.Id, Name = g.Name, InternalName = g.InternalName });
                return c;
            }
        }

        // Feature profiles

        internal static List<FeatureProfileEntry> GetFeatureProfiles()
        {
            lock (sync)
            {
                return Store.FeatureProfiles
                    .Select(p => new FeatureProfileEntry { FeatureProfileID = p.Key, Name = p.Value })
                    .ToList();
            }
        }

        // Files

        internal static void AddFile(string name, FileScope scope, PreDefinedFileCategory category, int userId, string description, byte[] content)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("The file name must not be empty.");
            lock (sync)
            {
                StoreData d = Store;
                if (scope != FileScope.Global && !d.Users.ContainsKey(userId))
                    throw new Exception(string.Format("User {0} does not exist.", userId));
                FileRecord f = d.Files.FirstOrDefault(x => x.Scope == scope && x.Category == category && x.UserId == userId
                                                           && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (f == null)
                {
                    f = new FileRecord { Name = name, Scope = scope, Category = category, UserId = userId };
                    d.Files.Add(f);
                }
                f.Description = description ?? string.Empty;
                f.Content = content == null ? new byte[0] : (byte[])content.Clone();
            }
        }

        internal static FileListPrimaryCollection GetFileList(string pattern, FileScope scope, PreDefinedFileCategory category, int userId)
        {
            Regex match = LikePattern(pattern);
            lock (sync)
            {
                FileListPrimaryCollection c = new FileListPrimaryCollection();
                foreach (FileRecord f in Store.Files)
                {
                    if (f.Scope != scope || f.Category != category)
                        continue;
                    if (scope != FileScope.Global && f.UserId != userId)
                        continue;
                    if (match.IsMatch(f.Name))
                        c.Add(new FileListEntry { Name = f.Name });
                }
                return c;
            }
        }

        // SQL LIKE style: '%' any text, '_' one character.
        private static Regex LikePattern(string pattern)
        {
            string p = Regex.Escape(string.IsNullOrEmpty(pattern) ? "%" : pattern).Replace("%", ".*").Replace("_", ".");
            return new Regex("^" + p + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        // Global config

        internal static GlobalConfigItems GetGlobalConfigItems(LibManager owner)
        {
            lock (sync)
            {
                StoreData d = Store;
                return new GlobalConfigItems(owner, d.DefaultLocationId, d.DefaultAdminProfileId);
            }
        }

        internal static string ReadConfigItem(string section, string key, string name)
        {
            lock (sync)
            {
                string value;
                return Store.ConfigItems.TryGetValue(ConfigKey(section, key, name), out value) ? value : null;
            }
        }

        internal static void WriteConfigItem(string section, string key, string name, string value)
        {
            lock (sync)
            {
                Store.ConfigItems[ConfigKey(section, key, name)] = value;
            }
        }

        internal static GlobalConfigEntry GetGlobalConfigEntry()
        {
            lock (sync)
            {
                GlobalConfigEntry m = Store.Mail;
                GlobalConfigEntry copy = new GlobalConfigEntry();
                copy.mailServer = m.mailServer;
                copy.smtpPort = m.smtpPort;
                copy.smtpUser = m.smtpUser;
                copy.useSmtpAuthentication = m.useSmtpAuthentication;
                copy.smtpWithTls = m.smtpWithTls;
                copy.voiceMailSenderAddress = m.voiceMailSenderAddress;
                return copy;
            }
        }
    }
}
