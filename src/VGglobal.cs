/*
 * Shared helpers of the admin page: logging to a file, the settings read from the program's
 * registry key in HKLM, the entropies for ProtectedData, the service user
 * VG_License_user on the phone system and the license query. Every method catches its own errors,
 * because most of them are called from catch and finally blocks.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using Microsoft.Win32;
using SWConfigDataClientLib;

public enum UserType { DirectoryGroup = 3, QueueGroup = 4, CallGroup = 6, RingGroup = 9, WorkFlow = 104 }

public enum LogPrioLabel { ERROR = 0, CRITICAL = 0, DEBUG = 4 }

public enum national_language { deutsch = 0, english = 1 }

public static class VGglobal
{
    public enum LoggingLevel { Errors = 0, Debug = 4 }

    public enum log_type { Err_query = 90001, err_tracert, err_general, event_programflow, event_tool }

    public enum authenticationmode { authentication_restapi_swyx = 100 }

    // Messages with a level above this are not written.
    public static int verbosity_level = 4;
    public static long APPLICATION_LOGLEVEL_ID = 4;

    public static readonly byte[] smtp_entropy = { 83, 77, 84, 80, 18, 7, 64, 200, 31, 9, 112, 45 };
    public static readonly byte[] ldap_entropy = { 76, 68, 65, 80, 91, 3, 17, 240, 66, 8, 130, 27 };
    public static readonly byte[] cds_entropy = { 67, 68, 83, 33, 14, 99, 210, 5, 71, 160, 2, 58 };

    const string registrykey = @"SOFTWARE\Swyx\VisualGroups";
    const string licenseusername = "VG_License_user";
    static readonly object loglock = new object();

    /// <summary>
    /// Appends one line to App_Data\log\{module}_{yyyyMMdd}.log below the web root. Never throws.
    /// </summary>
    public static void global_log_to_file(string module, string message, int id, long level = 0)
    {
        if (level > verbosity_level)
            return;
        try
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "log");
            lock (loglock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, string.Format("{0}_{1:yyyyMMdd}.log", module, DateTime.Now)),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3}{4}", DateTime.Now, level, id, message, Environment.NewLine));
            }
        }
        catch (Exception)
        {
        }
    }

    static string get_registry_value(string module, RegistryKey hive, string name)
    {
        string value = string.Empty;
        try
        {
            using (RegistryKey key = hive.OpenSubKey(registrykey, RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (key != null)
                    value = Convert.ToString(key.GetValue(name, string.Empty));
            }
        }
        catch (Exception e)
        {
            global_log_to_file(module, string.Format("Error in getting registryvalue {0} error {1}", name, e.Message), 1039, 0);
        }
        return value;
    }

    /// <summary>The SQL Server connection string, registry value generalconnectionstring.</summary>
    public static string get_registry_generalconnectionstring(string module)
    {
        return get_registry_value(module, Registry.LocalMachine, "generalconnectionstring");
    }

    /// <summary>The phone system address: the one stored at login (HKCU), else the machine's.</summary>
    public static string get_registry_swyxadmin(string module)
    {
        string server = get_swyxserver_registry_cu(module);
        return server != string.Empty ? server : get_registry_value(module, Registry.LocalMachine, "swyxserver");
    }

    public static string get_swyxserver_registry_cu(string module)
    {
        return get_registry_value(module, Registry.CurrentUser, "swyxserver");
    }

    /// <summary>Empty selects the client library for creating queue users.</summary>
    public static string get_registry_swyxapiuserdomain(string module, bool localmachine)
    {
        return get_registry_value(module, localmachine ? Registry.LocalMachine : Registry.CurrentUser, "swyxapiuserdomain");
    }

    static LibManager session_libmanager(string username, string password)
    {
        LibManager libManager = new LibManager();
        libManager.AuthenticationMode = SProxyObject.AuthenticationMode.WSE;
        libManager.WSBaseUrl = get_registry_swyxadmin("admin");
        libManager.Username = username;
        libManager.Password = password;
        return libManager;
    }

    static LibManager session_libmanager()
    {
        return session_libmanager(Convert.ToString(System.Web.HttpContext.Current.Session["username"]),
                                  Convert.ToString(System.Web.HttpContext.Current.Session["password"]));
    }

    /// <summary>
    /// Looks up the service user VG_License_user on the phone system and returns its id, group and
    /// name. False when it does not exist or the lookup fails.
    /// </summary>
    public static bool get_swyxuserinfo(string module, ref int userid, ref string group, ref string shortname)
    {
        try
        {
            SWConfigDataClientLib.Proxies.Admin.UserDeviceSmallMap map;
            foreach (SWConfigDataClientLib.Proxies.Admin.UserAdminView1Entry entry in session_libmanager().GetAdminFacade().GetUserAdminView1(false, out map))
            {
                if (string.Compare(entry.Name, licenseusername, true) == 0)
                {
                    userid = entry.UserID;
                    group = string.Empty;
                    shortname = entry.Name;
                    return true;
                }
            }
            global_log_to_file(module, "VG_License_user not found", 1090, 4);
        }
        catch (Exception e)
        {
            global_log_to_file(module, string.Format("Error in get_swyxuserinfo {0}", e.Message), 1091, 0);
        }
        return false;
    }

    /// <summary>
    /// Creates the service user VG_License_user with the given login and returns its id.
    /// </summary>
    public static bool create_swyxuser_and_swyxpassword_choice(string module, ref int userid, string username, string password)
    {
        try
        {
            SWConfigDataClientLib.Proxies.Users.UserEnum userEnum = session_libmanager(username, password).GetUserEnum();
            SWConfigDataClientLib.Proxies.Users.UserEntry entry = new SWConfigDataClientLib.Proxies.Users.UserEntry();
            entry.SetDefaultValues();
            entry.Name = licenseusername;
            entry.Comment = "Service user of the call queues";
            userEnum.PrimaryCollection.Add(entry);
            userEnum.Update();
            userid = entry.UserID;
            global_log_to_file(module, string.Format("VG_License_user created with id {0}", userid), 1092, 4);
            return userid > 0;
        }
        catch (Exception e)
        {
            global_log_to_file(module, string.Format("Error in create_swyxuser_and_swyxpassword_choice {0}", e.Message), 1093, 0);
        }
        return false;
    }

    /// <summary>
    /// Reads the mirrored group members from SQL Server into members ("id,id,..."). Returns 0, or
    /// -1 when the database cannot be read.
    /// </summary>
    public static int get_groupinfo(string module, ref string members)
    {
        try
        {
            using (SqlConnection conn = new SqlConnection(get_registry_generalconnectionstring(module)))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("select swyxuserid from dbo.svg_ta_swyxgroupmembers", conn))
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    members = string.Empty;
                    while (reader.Read())
                        members += (members.Length > 0 ? "," : "") + reader.GetInt32(0);
                }
            }
            return 0;
        }
        catch (Exception e)
        {
            global_log_to_file(module, string.Format("Error in get_groupinfo {0}", e.Message), 1094, 0);
            return -1;
        }
    }

    /// <summary>
    /// Reads the licenses from the phone system: enhanced edition, enhanced and standard queue
    /// counts and the system count. A refused license leaves false and zeros.
    /// </summary>
    public static void get_licenses_glob(string module, int question, int userid, ref bool enhanced, ref int licensenumberenhanced, ref int licensenumberstandard, ref int licensesystem)
    {
        enhanced = false;
        licensenumberenhanced = 0;
        licensenumberstandard = 0;
        licensesystem = 0;
        try
        {
            LibManager libManager = session_libmanager();
            licensenumberenhanced = libManager.GetLicenseCount("Enhanced");
            licensenumberstandard = libManager.GetLicenseCount("Standard");
            enhanced = licensenumberenhanced > 0;
        }
        catch (Exception e)
        {
            global_log_to_file(module, string.Format("License for question {0} user {1} refused: {2}", question, userid, e.Message), 1095, 0);
        }
    }
}
