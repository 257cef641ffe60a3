// Stand-in for the PBX client library, written for this project (not the maker's code).
// LibManager is the entry point: set the sign-in values, then every call that needs the server
// checks them against the users of the in-memory store (see PbxStore.cs).
using System;
using System.Collections.Generic;

namespace SWConfigDataClientLib
{
    public static class SProxyObject
    {
        public enum AuthenticationMode
        {
            Windows,
            WindowsAuthentication,
            WindowsIntegrated,
            NTLM,
            BasicAuthentication,
            PLAIN,
            WSE,
            AdminUI,
            SWYX_INTERNAL
        }
    }

    public static class WSConfigManager
    {
        public enum BuildInRoles
        {
            UserAdminRW,
            LicenseAdminRO,
            ServerPropertyAdminRW,
            SecurityAdminLevel5,
            ActiveCallsAdminRO
        }
    }

    public class LibManager
    {
        public static readonly SProxyObject.AuthenticationMode AuthenticationModeWindows = SProxyObject.AuthenticationMode.Windows;

        public SProxyObject.AuthenticationMode AuthenticationMode { get; set; }
        public string WSBaseUrl { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        // Checks the sign-in values and gives the roles of the signed-in user. Nothing is
        // contacted before the first call; the check is repeated on every call, so a changed
        // Username or Password takes effect at once.
        internal HashSet<WSConfigManager.BuildInRoles> CheckSignIn()
        {
            return PbxStore.SignIn(Username, Password);
        }

        public bool HasCurrentUserRole(WSConfigManager.BuildInRoles role)
        {
            return CheckSignIn().Contains(role);
        }

        // The stand-in holds no licence: after the sign-in check it always refuses.
        public int GetLicenseCount(string feature)
        {
            CheckSignIn();
            throw new Exception("No licence available for " + feature);
        }

        public Proxies.Users.UserEnum GetUserEnum()
        {
            CheckSignIn();
            return new Proxies.Users.UserEnum(this);
        }

        public Proxies.Groups.GroupEnum GetGroupEnum()
        {
            CheckSignIn();
            return new Proxies.Groups.GroupEnum(this);
        }

        public Proxies.FeatureProfiles.FeatureProfileEnum GetFeatureProfileEnum()
        {
            CheckSignIn();
            return new Proxies.FeatureProfiles.FeatureProfileEnum(this);
        }

        public Proxies.Admin.AdminFacade GetAdminFacade()
        {
            CheckSignIn();
            return new Proxies.Admin.AdminFacade(this);
        }

        public Proxies.Files.FilesFacade GetFilesFacade()
        {
            CheckSignIn();
            return new Proxies.Files.FilesFacade(this);
        }

        public Proxies.GlobalConfig.GlobalConfigItems GetGlobalConfigItems()
        {
            CheckSignIn();
            return PbxStore.GetGlobalConfigItems(this);
        }

        public Proxies.GlobalConfig.GlobalConfigEntry GetGlobalConfigEntry()
        {
            CheckSignIn();
            return PbxStore.GetGlobalConfigEntry();
        }
    }
}

namespace SWConfigDataClientLib.Data
{
    // Sort order for the enumerations; the stand-in always lists by id.
    public class OrderByList
    {
    }
}
