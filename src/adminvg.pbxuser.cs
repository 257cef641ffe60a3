/*
 * Admin page helpers that work against two back ends: the PBX configuration web service, reached
 * through LibManager, and the application's SQL database, reached through the connection string
 * from VGglobal. One path creates a service user on the PBX, picks its feature profile and uploads
 * files to it, then stores its password encrypted in svg_ta_globalsettings; another path renames
 * an existing PBX user. The static WebMethods choose a table and id roles from a panel type code
 * and insert, delete or reorder the links between queues, users, reports, wallboards and call
 * categories. Most methods catch their own exceptions, log them through
 * VGglobal.global_log_to_file and return a status code or default value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Transactions;
using System.Data.SqlClient;
using Microsoft.Win32;

using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Text; //for stringbuilder

using SWConfigDataClientLib;
using SWConfigDataClientLib.Proxies;
using GlobalConfig = SWConfigDataClientLib.Proxies.GlobalConfig;
using Users = SWConfigDataClientLib.Proxies.Users;


using System.Security.Cryptography;
using System.Web;
using System.Web.Services;

using IpPbxBLOB;




public partial class adminvg :  System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Creates the service account on the PBX and returns a status code. The codes are 0 on
    /// success, -1 when the feature profile lookup fails, -2 when none of the three profiles
    /// exists, -4 when the entry still has UserID -1 after Update, and -6 when an exception occurs
    /// while creating the user or storing its password. callID is set before each step so the catch
    /// log names the last step reached; for example, 1030 means usEnum.Update threw.
    /// </summary>
    int add_swyxuser_for_aspxpages(LibManager libManager, int adminProfileID)
    {
        string errormessage = string.Empty;
        int callID = 1000;
        int commandsuccess = 0;

        // Only a placeholder buffer; it is replaced by the encrypted password bytes before use.
        byte[] binpw = new byte[512];

        string password = "CHANGE_ME_PASSWORD";

        try
        {
            callID = 1008;
            GlobalConfig.GlobalConfigItems globalConfigItem = libManager.GetGlobalConfigItems();

            callID = 1009;
            Users.UserEnum usEnum = libManager.GetUserEnum();
            callID = 1010;
            Users.UserEntry userAdmin = new Users.UserEntry();

            callID = 1011;
            userAdmin.SetDefaultValues();


            callID = 1012;
            userAdmin.Name = "VisualGroups Service";
            callID = 1013;
            userAdmin.ShortName = "visgroup";
            callID = 1014;
            userAdmin.LocationID = globalConfigItem.DefautLocationID;
            callID = 1015;
            userAdmin.AdminProfileID = adminProfileID;
            callID = 1016;
            // Reads the Setup/AccessProfile/AllCallsId item from the global configuration and
            // falls back to -1 when it is absent.
            userAdmin.ProfileID = globalConfigItem.ReadGlobalConfigIntItem("Setup", "AccessProfile", "AllCallsId", -1);


            // feature-profiles
            callID = 1017;
            int VG_STANDARD_ID = 0;
            callID = 1018;
            int VG_ENHANCED_ID = 0;
            callID = 1019;
            callID = 1019;
            int VG_DEACTIVATED_ID = 0;
            // Fills the three profile ids by reference; a zero id means that profile was not
            // found. A negative return exits with -1 before any user is created, so nothing on the
            // PBX changes.
            if (GetSmartGroupFeatureProfileIDs(libManager, ref VG_STANDARD_ID, ref VG_ENHANCED_ID, ref VG_DEACTIVATED_ID, ref errormessage) < 0)
            {
                VGglobal.global_log_to_file("admin", string.Format("GetSmartGroupFeatureProfileIDs for queuename {0} returned {1}", "VisualGroups_Administrator", errormessage), 72);

                return -1;
            }
            callID = 1020;
            // Exits with -2 only when all three ids are zero; if any one profile exists, creation
            // goes ahead with it.
            if (VG_STANDARD_ID == 0 && VG_ENHANCED_ID == 0 && VG_DEACTIVATED_ID == 0)
            {
                callID = 1080;
                errormessage = string.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\"");
                callID = 1081;
                VGglobal.global_log_to_file("admin", string.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\" for queuename {0}", "VisualGroups_Administrator"), 72);

                callID = 1082;
                return -2;
            }
            // The profile is chosen in this order: enhanced, then standard, then deactivated. For
            // example, enhanced 0 and standard 7 gives FeatureProfileID 7.
            if (VG_ENHANCED_ID != 0)
            {
                callID = 1083;
                userAdmin.FeatureProfileID = VG_ENHANCED_ID;
                callID = 1084;
            }
            else
            {
                if (VG_STANDARD_ID != 0)
                {
                    callID = 1085;
                    userAdmin.FeatureProfileID = VG_STANDARD_ID;
                }
                else
                {
                    callID = 1085;
                    userAdmin.FeatureProfileID = VG_DEACTIVATED_ID;
                }
                callID = 1086;
            }


            callID = 1021;
            userAdmin.IpPbxLoginAllowed = true;
            callID = 1022;
            userAdmin.AutoLogin = true;
            callID = 1023;
            userAdmin.MobileExtensionEnabled = false;
            callID = 1024;
            userAdmin.SIPLoginAllowed = false;
            callID = 1025;
            userAdmin.WindowsLoginAllowed = false;
            callID = 1026;
            userAdmin.H323LoginAllowed = false;
            callID = 10260;
            userAdmin.Locked = false;
            callID = 10261;
            userAdmin.CodecG729 = true;
            callID = 1027;
            userAdmin.CodecT38 = false;
            callID = 1028;
            userAdmin.CodecTransparent = true;
            callID = 1029;
            userAdmin.Comment = "Automatically created SwyxPLUS VisualGroups account";
            // The same trimmed password is encrypted and stored in the database below, so the two
            // copies must stay identical.
            userAdmin.IpPbxPasswordDecrypted = password.Trim();


            // The entry is only queued in the collection; Update sends it to the server, and
            // UserID is read from the entry afterwards.
            usEnum.PrimaryCollection.Add(userAdmin);
            callID = 1030;
            usEnum.Update();
            callID = 1031;

            // A UserID that is still -1 after Update counts as not created, and the method returns
            // -4 without storing a password.
            if (userAdmin.UserID == -1)
            {
                callID = 1032;
                VGglobal.global_log_to_file("admin", string.Format("Error creating user {0}, already existing, -1.", "VisualGroups_Administrator"), 81);
                callID = 1033;
                commandsuccess = -4;
            }
            else
            {
                callID = 1034;
                int curuserid = userAdmin.UserID;
                callID = 1035;
                VGglobal.global_log_to_file("admin", string.Format("User created {0}, new userid: {1}.", "VisualGroups Service", curuserid), 181, 4);


                callID = 1036;
                // Both upload results are overwritten by the assignment that follows. A failed
                // upload therefore neither changes the returned code nor stops the password from
                // being stored.
                commandsuccess = uploadfiles(libManager, userAdmin.UserID, ref errormessage, false);
                callID = 1037;
                commandsuccess = uploadsoundfiles(libManager, curuserid);

                commandsuccess = 0;
            }
        }
        catch (Exception exx)
        {
            errormessage = string.Format("Error in create_swyx_queueuser {0}.", exx.Message);
            VGglobal.global_log_to_file("admin", string.Format("{2} Error in create user {1}: {0}", exx.Message, "VisualGroups Service", callID), 82);

            commandsuccess = -6;
        }
        // The password row is written only when the user creation branch ended with a non-negative
        // code.
        if (commandsuccess >= 0)
        {
            string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");

            try
            {
                using (SqlConnection conn = new SqlConnection(connectionstring))
                {
                    conn.Open();

                    // The bytes are UTF-8 encoded and then protected with DPAPI using
                    // VGglobal.cds_entropy and CurrentUser scope. Reading them back requires the
                    // same Windows account and the same entropy.
                    binpw = System.Text.Encoding.UTF8.GetBytes(password.Trim());
                    binpw = ProtectedData.Protect(binpw, VGglobal.cds_entropy, DataProtectionScope.CurrentUser);

                    // This is a plain insert under the fixed setting name; there is no check for
                    // an existing row and no update of one.
                    string executestring = string.Format("insert into svg_ta_globalsettings ([settingname], [settingbinvalue]) values ('VisualGroups Service_Password', @parpw) ");

                    using (SqlCommand cmd = new SqlCommand(executestring, conn))
                    {
                        VGglobal.global_log_to_file("admin", executestring, 44, 4);

                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@parpw", binpw);

                        cmd.ExecuteNonQuery();
                    }
                }

            }
            catch (Exception exx)
            {
                errormessage = string.Format("Error in create swyx password in svg_ta-globalsettings {0}.", exx.Message);
                VGglobal.global_log_to_file("admin", string.Format("{2} Error in create swyx password in svg_ta-globalsettings {1}: {0}", exx.Message, "VisualGroups Service", callID), 82);

                commandsuccess = -6;
            }
        }
        VGglobal.global_log_to_file("admin", string.Format("Returning from create_swyx_queueuser: {0}", commandsuccess), 83, 4);


        return commandsuccess;
    }


    /// <summary>
    /// Reads the swyxserver string from the application's key under HKEY_LOCAL_MACHINE. A missing
    /// value gives the GetValue default of an empty string. A missing key makes key2 null, so the
    /// exception is logged and an empty string is returned.
    /// </summary>
    string get_swyxserver_registry_LM()
    {
        string swyxserver = string.Empty;
        try
        {
            RegistryKey key = Registry.LocalMachine;
            RegistryKey key2 = key.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            swyxserver = (string)key2.GetValue("swyxserver", "");
            key2.Close();
            key.Close();
        }
        catch (Exception exx)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in get_language {0}", exx.Message), 576, 4);
        }

        return swyxserver;
    }


    /// <summary>
    /// Returns true only when the swyxserver value exists under the HKEY_LOCAL_MACHINE key; the
    /// content of the value is not examined. A missing key or any read error gives false.
    /// </summary>
    bool use_appooluser_to_cds()
    {
        bool ok = false;
        try
        {
            RegistryKey key = Registry.LocalMachine;
            RegistryKey key2 = key.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            object swyxserver = key2.GetValue("swyxserver");
            if (swyxserver != null) ok = true;
            key2.Close();
            key.Close();
        }
        catch (Exception exx)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in use_appooluser_to_cds {0}", exx.Message), 576, 4);
        }

        return ok;
    }







    /// <summary>
    /// Writes under HKEY_CURRENT_USER, creating the key if needed. The two readers above look only
    /// under HKEY_LOCAL_MACHINE, so they do not see this value.
    /// </summary>
    void set_swyxserver_registry(string swyxserver)
    {
        try
        {
            RegistryKey key = Registry.CurrentUser;
            RegistryKey key2 = key.CreateSubKey(@"SOFTWARE\Swyx\VisualGroups",RegistryKeyPermissionCheck.ReadWriteSubTree);
            key2.SetValue("swyxserver", swyxserver);
            key2.Close();
            key.Close();
        }
        catch (Exception exx)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in setting language", exx.Message), 9123, 4);
        }
    }



    /// <summary>
    /// Counts the rows in svg_ta_queuenames with active = 1. A connection or query error also
    /// returns 0, so a caller cannot tell a failure from an empty result.
    /// </summary>
    int get_number_of_active_queues()
    {
        int retvalue = 0;
        string executestring = string.Empty;

        try
        {
            string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection conn = new SqlConnection(connectionstring))
            {
                conn.Open();

                executestring = string.Format("SELECT count(*) from svg_ta_queuenames where active = 1");
                using (SqlCommand command = new SqlCommand(executestring, conn))
                {
                    retvalue = Convert.ToInt32(command.ExecuteScalar());
                }
            }
        }
        catch (Exception exx)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in determining wizardrouting {0}", exx.Message), 67, 4);
        }
        return retvalue;
    }



    /// <summary>
    /// Acts only when both click coordinates are positive. It then drops the three license values
    /// from the session and starts Timer1 with a 200 ms interval, so a tick follows shortly after
    /// the postback.
    /// </summary>
    protected virtual void Warning_Click(object sender, ImageClickEventArgs e)
    {
        VGglobal.global_log_to_file("admin", string.Format("warning click, clicked {0},{1}", e.X.ToString(), e.Y.ToString()), 3001, 4);
        if (e.X > 0 && e.Y > 0)
        {
            Session.Remove("licenseenhanced");
            Session.Remove("licensenumber");
            Session.Remove("licensesystem");
            Timer1.Interval = 200;
            Timer1.Enabled = true;
        }
    }


    /// <summary>
    /// Runs the version 1.0 upgrade at most once. The work starts only when exactly one
    /// upgrade_script_1_0 row with a null settingvalue exists. A missing row gives a count of 0,
    /// and duplicate rows give more than 1; both skip the upgrade.
    /// </summary>
    void update_scripts_from_version_1_0()
    {
        string errormessage = string.Empty;
        try
        {
            string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection conn = new SqlConnection(connectionstring))
            {
                conn.Open();
                string executestring = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'upgrade_script_1_0' and settingvalue is null");
                VGglobal.global_log_to_file("admin", executestring, 8888, 4);
                int execute_this_version = 0;
                using (SqlCommand command = new SqlCommand(executestring, conn))
                {
                    execute_this_version = Convert.ToInt32(command.ExecuteScalar());
                }

                if (execute_this_version == 1)
                {
                    // The service client uses the credentials kept in the session, so this must
                    // run in a request whose session holds username and password.
                    LibManager lm = new LibManager();
                    lm.AuthenticationMode = SProxyObject.AuthenticationMode.Windows;
                    lm.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                    lm.Username = Convert.ToString(Session["username"]);
                    lm.Password = Convert.ToString(Session["password"]);

                    executestring = string.Format("select swyxuserid from svg_ta_queuenames where active = 1");

                    SqlDataReader rdr;

                    using (SqlCommand command = new SqlCommand(executestring, conn))
                    {
                        command.CommandType = CommandType.Text;
                        rdr = command.ExecuteReader();
                        // The do-while loop visits every active queue. Rows with a null swyxuserid
                        // are skipped, and the others get their files re-uploaded with the final
                        // argument set to true.
                        if (rdr.Read())
                        {
                            do
                            {
                                if (!rdr.IsDBNull(0))
                                {
                                    int swyxuserid = rdr.GetInt32(0);
                                    uploadfiles(lm, swyxuserid , ref errormessage, true);
                                    uploadsoundfiles(lm, swyxuserid);
                                }

                            } while (rdr.Read());
                        }
                        // The reader is closed before the update below runs on the same
                        // connection, because that connection cannot run another command while a
                        // reader is open on it.
                        rdr.Close();
                    }
                    DateTime now = DateTime.Now;
                    // Stamps the row with the local time in year-month-day hour-minute-second
                    // form, every part after the year padded to two digits, so the count above
                    // becomes 0 on later calls. If anything throws before this point, no stamp is
                    // written and the upgrade runs again on the next call.
                    executestring = string.Format("update svg_ta_globalsettings set settingvalue = '{0}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}' where settingname = 'upgrade_script_1_0' and settingvalue is null",now.Year,now.Month,now.Day,now.Hour,now.Minute,now.Second);
                    VGglobal.global_log_to_file("admin", executestring, 8888, 4);
                    using (SqlCommand command = new SqlCommand(executestring, conn))
                    {
                        command.ExecuteNonQuery();
                    }
                }

            }

        }
        catch (Exception exx)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in updating ECRscripts {0}", exx.Message), 1067);
        }
    }



    /// <summary>
    /// Renames the PBX user curuserid to queuename. When no LibManager is passed in, one is built
    /// from the session credentials. It returns 0 when the rename succeeds or when no user matches
    /// the id. It returns -4 when the error message reports a unique key violation, which happens
    /// when the name is already in use, and -6 for any other exception.
    /// </summary>
    int swyx_currentqueueuser_newname(SWConfigDataClientLib.LibManager libManager, string queuename, ref string errormessage,int curuserid)
    {
        int callID = 1000;
        int commandsuccess = 0;
        try
        {
            callID = 1001;
            if (libManager == null)
            {
                callID = 1002;
                libManager = new SWConfigDataClientLib.LibManager();

                callID = 1003;
                libManager.AuthenticationMode = SProxyObject.AuthenticationMode.Windows;
                callID = 1004;
                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                callID = 1005;
                libManager.Username = Convert.ToString(Session["username"]);
                callID = 1006;
                libManager.Password = Convert.ToString(Session["password"]);
                callID = 1007;
            }


            callID = 1008;
            SWConfigDataClientLib.Proxies.Users.UserEnum usEnum = libManager.GetUserEnum();
            VGglobal.global_log_to_file("admin", string.Format("Execute for swyxusernumber: {0} to swyxname {1}", curuserid, queuename), 83, 4);
            // The id filter narrows PrimaryCollection to the matching user, so the loop renames at
            // most the entries for that id. Each entry is saved one at a time with Update(true).
            usEnum.ExecuteIDFilter(curuserid);
            foreach (SWConfigDataClientLib.Proxies.Users.UserEntry userentry in usEnum.PrimaryCollection)
            {
                VGglobal.global_log_to_file("admin", string.Format("Updating: {0} {1} to {2}", userentry.UserID, userentry.Name, queuename), 83, 4);
                userentry.Name = queuename;
                userentry.Update(true);
            }
        }
        catch (Exception exx)
        {
            errormessage = string.Format("Error in swyx_currentqueueuser_newname {0}.", exx.Message);
            VGglobal.global_log_to_file("admin", string.Format("{2} Error in swyx_currentqueueuser_newname {1}: {0}", exx.Message, queuename, callID), 82);
            if (exx.Message.IndexOf("Violation of UNIQUE KEY constraint") >= 0) commandsuccess = -4;
            else commandsuccess = -6;
        }
        VGglobal.global_log_to_file("admin", string.Format("Returning from swyx_currentqueueuser_newname: {0}", commandsuccess), 83, 4);
        return commandsuccess;
    }




    /// <summary>
    /// Deletes one link chosen by paneltype. Each type gives id1 and id2 a different role, as the
    /// statements below show. Any type not listed leaves the text empty, so only a no-action line
    /// is logged. Errors are only logged, because the method returns nothing to the page script.
    /// </summary>
    [WebMethod]
    public static void remove_in_doublepanel(int paneltype, int id1, int id2)
    {
        string executestring = string.Empty;
        string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
        VGglobal.global_log_to_file("admin", string.Format("remove_in_doublepanel {0}-{1}-{2}", paneltype, id1, id2), 2288, 4);

        try
        {
            // Id roles by type. Type 4: id1 is the queue and id2 the user. Type 3: id1 is the user
            // and id2 the queue. Type 1: id2 is a PBX user id, mapped to a local user through
            // svg_ta_users. Types 6, 9 and 109: id1 is the report or wallboard. For example, type
            // 3 with id1 5 and id2 8 removes user 5 from queue 8.
            if (paneltype == 4) executestring = string.Format("delete from svg_ta_queuemembers where userid = {0} and queuenameid = {1}",id2, id1);
            if (paneltype == 104) executestring = string.Format("delete from svg_ta_queuecallcategories where callcategoryid = {0} and queuenameid = {1}", id2, id1);
            if (paneltype == 3) executestring = string.Format("delete from svg_ta_queuemembers where userid = {1} and queuenameid = {0}", id2, id1);
            if (paneltype == 1) executestring = string.Format("delete from svg_ta_queuemembers where queuenameid = {1} and userid in (select userid from svg_ta_users where swyxuserid = {0})", id2, id1);
            if (paneltype == 6) executestring = string.Format("delete from svg_ta_reportqueues where reportid = {1} and queuenameid = {0}", id2, id1);
            if (paneltype == 9) executestring = string.Format("delete from svg_ta_wallboardqueues where wallboardid = {1} and queuenameid = {0}", id2, id1);
            if (paneltype == 109) executestring = string.Format("delete from svg_ta_wallboardusers where wallboardid = {1} and userid = {0}", id2, id1);
            VGglobal.global_log_to_file("admin", executestring, 2364, 4);

            if (executestring != string.Empty)
            {
                using (SqlConnection conn = new SqlConnection(connectionstring))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(executestring, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            else
            {
                VGglobal.global_log_to_file("admin", string.Format("remove_in_doublepanel {0}-{1}-{2}, no action done", paneltype, id1, id2), 2288);
            }

        }
        catch (Exception exx)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in remove_in_doublepanel executestring {0} error {1}", executestring, exx.Message), 2288);
        }
    }




    /// <summary>
    /// Adds a link or enrolls a user. Types 4, 3, 6 and 9 insert one row, with the same id roles as
    /// the delete method. Every other type treats id2 as a PBX user id to add to svg_ta_users. Type
    /// 1 also puts that user into queue id1, and types 1 and 11 can also set the user's skin.
    /// </summary>
    [WebMethod]
    public static void add_in_doublepanel(int paneltype, int id1, int id2,string skin,int aftercallmode)
    {

        string executestring = string.Empty;
        string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
        VGglobal.global_log_to_file("admin", string.Format("add_in_doublepanel {0}-{1}-{2}", paneltype, id1, id2), 2288, 4);

        // The text cannot stay empty in this branch, because every type admitted here sets it; the
        // no-action branch below only applies to the other methods sharing this pattern.
        if ((paneltype == 4) || (paneltype == 3) || (paneltype == 6) || (paneltype == 9))
        {
            if (paneltype == 4) executestring = string.Format("insert into svg_ta_queuemembers  (userid , queuenameid) values  ('{0}' , '{1}')", id2, id1);
            if (paneltype == 3) executestring = string.Format("insert into svg_ta_queuemembers  (userid , queuenameid) values  ('{1}' , '{0}')", id2, id1);
            if (paneltype == 6) executestring = string.Format("insert into svg_ta_reportqueues  (reportid , queuenameid) values  ('{1}' , '{0}')", id2, id1);
            if (paneltype == 9) executestring = string.Format("insert into svg_ta_wallboardqueues  (wallboardid , queuenameid) values  ('{1}' , '{0}')", id2, id1);
            VGglobal.global_log_to_file("admin", executestring, 2365, 4);

            try
            {
                if (executestring != string.Empty)
                {
                    using (SqlConnection conn = new SqlConnection(connectionstring))
                    {
                        conn.Open();

                        using (SqlCommand cmd = new SqlCommand(executestring, conn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                else
                {
                    VGglobal.global_log_to_file("admin", string.Format("add_in_doublepanel {0}-{1}-{2}, no action done", paneltype, id1, id2), 2288);
                }

            }
            catch (Exception exx)
            {
                VGglobal.global_log_to_file("admin", string.Format("Error in add_in_doublepanel executestring {0} error {1}", executestring, exx.Message), 2288);
            }
        }
        else
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionstring))
                {
                    conn.Open();

                    // A result of 0 leads to an insert that copies the id and name from
                    // svg_ta_swyxusers. Any other result reactivates the existing row. In both
                    // cases aftercalltimemode is set to the value passed in.
                    if (check_user_already_in_usertabele(conn, id2) == 0) executestring = string.Format("insert into svg_ta_users ([swyxuserid], [name], [aftercalltimemode])  select swyxuserid, swyxusername, {1} from svg_ta_swyxusers where swyxuserid = {0}", id2,aftercallmode);
                    else executestring = string.Format("update svg_ta_users set [active] = 1 , [aftercalltimemode] = {1} where [swyxuserid] = '{0}'", id2,aftercallmode);
                    VGglobal.global_log_to_file("admin", executestring, 22365, 4);
                    using (SqlCommand cmd = new SqlCommand(executestring, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    // The skin is written to the PBX user's configuration only for types 1 and 11,
                    // and only when a non-empty skin name is given.
                    if (paneltype == 1 || paneltype == 11)
                        if (skin != "") save_skin_for_userid(id2,skin);
                    
                    // And finally make it a member of the specific team directly
                    if (paneltype == 1)
                    {
                        // The local userid is read back on the same connection after the insert or
                        // update above, so a freshly enrolled user is found. Convert.ToInt32 turns
                        // a null result into 0.
                        executestring = string.Format("SELECT userid from svg_ta_users where swyxuserid = {0}",id2);
                        VGglobal.global_log_to_file("admin", executestring, 8888, 4);
                        int userid = 0;
                        using (SqlCommand command = new SqlCommand(executestring, conn))
                        {
                            userid = Convert.ToInt32(command.ExecuteScalar());
                        }

                        executestring = string.Format("insert into svg_ta_queuemembers  (userid , queuenameid) values  ('{0}' , '{1}')", userid, id1);
                        using (SqlCommand cmd = new SqlCommand(executestring, conn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }


            }
            catch (Exception exx)
            {
                VGglobal.global_log_to_file("admin", string.Format("Error in add_in_doublepanel executestring {0} error {1}", executestring, exx.Message), 2288);
            }
        }
    }


    /// <summary>
    /// Inserts or re-sequences a link for types 104, 109 and 9. It first counts the existing pair,
    /// then inserts a row with the sequence when the count is 0, and otherwise updates the
    /// sequence. An unsupported type leaves the command text empty, so the first query throws and
    /// only the error is logged.
    /// </summary>
    [WebMethod]
    public static void add_or_update_in_doublepanel_sequence(int paneltype, int id1, int id2,int sequence)
    {

        int count = 0;
        string executestring = string.Empty;
        string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
        VGglobal.global_log_to_file("admin", string.Format("add_or_update_in_doublepanel_category {0}-{1}-{2}-{3}", paneltype, id1, id2, sequence), 2288, 4);
        try
        {
            using (SqlConnection conn = new SqlConnection(connectionstring))
            {
                conn.Open();
                if (paneltype == 104) executestring = string.Format("select count (*) from [dbo].[svg_ta_queuecallcategories] where queuenameid = {0} and callcategoryid = {1}", id1, id2);
                if (paneltype == 109) executestring = string.Format("select count (*) from [dbo].[svg_ta_wallboardusers] where wallboardid = {0} and userid = {1}", id1, id2);
                if (paneltype == 9) executestring = string.Format("select count (*) from [dbo].[svg_ta_wallboardqueues] where wallboardid = {0} and queuenameid = {1}", id1, id2);
                VGglobal.global_log_to_file("admin", string.Format("Already existing executestring {0}", executestring), 2289, 4);
                using (SqlCommand cmd = new SqlCommand(executestring, conn))
                {
                    count = Convert.ToInt32(cmd.ExecuteScalar());
                }

                // Each else belongs to the inner count test, so only the statement for the given
                // type is chosen. For example, type 9 with count 1 updates the sequence of
                // wallboard id1 and queue id2.
                if (paneltype == 104) if (count == 0) executestring = string.Format("insert into svg_ta_queuecallcategories  (queuenameid , callcategoryid , sequence) values  ('{0}' , '{1}', '{2}')", id1, id2,sequence);
                    else executestring = string.Format("update svg_ta_queuecallcategories set sequence = '{2}' where queuenameid = {0} and callcategoryid = {1} ", id1, id2, sequence);

                if (paneltype == 109) if (count == 0) executestring = string.Format("insert into svg_ta_wallboardusers  (wallboardid , userid , sequence) values  ('{0}' , '{1}', '{2}')", id1, id2, sequence);
                    else executestring = string.Format("update svg_ta_wallboardusers set sequence = '{2}' where wallboardid = {0} and userid = {1} ", id1, id2, sequence);


                if (paneltype == 9) if (count == 0) executestring = string.Format("insert into svg_ta_wallboardqueues  (wallboardid , queuenameid , sequence) values  ('{0}' , '{1}', '{2}')", id1, id2, sequence);
                    else executestring = string.Format("update svg_ta_wallboardqueues set sequence = '{2}' where wallboardid = {0} and queuenameid = {1} ", id1, id2, sequence);

                VGglobal.global_log_to_file("admin", string.Format("Count = {1} executestring {0}",executestring,count), 2289, 4);
                using (SqlCommand cmd = new SqlCommand(executestring, conn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }

            }
        }
        catch (Exception exx)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in add_or_update_in_doublepanel_sequence executestring {0} error {1}", executestring, exx.Message), 2288);
        }

    }

    /// <summary>
    /// Sets the skin name in the PBX user configuration for PBX user id curuserid. The client is
    /// built from the current HttpContext session credentials. callID records the last step
    /// reached, for the error log.
    /// </summary>
    public static void save_skin_for_userid(int curuserid, string skin)
    {
        int callID = 0;
        string logmessage = string.Format("setting skin to {0} for userid {1}", skin, curuserid);
        VGglobal.global_log_to_file("admin", logmessage, 453, 4);
        try
        {
            LibManager libManager = new LibManager();
            callID = 2;
            libManager.AuthenticationMode = SProxyObject.AuthenticationMode.Windows;
            libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
            libManager.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
            libManager.Password = Convert.ToString(HttpContext.Current.Session["Password"]);

            callID = 3;
            Users.UserEnum swUsers = libManager.GetUserEnum();

            swUsers.ExecuteIDFilter(curuserid);

            foreach (Users.UserEntry swUser in swUsers.PrimaryCollection)
            {
                // The configuration blob is decoded into UserSettings, its skin name is replaced,
                // and the re-encoded blob is written back. The other decoded fields are passed
                // through unchanged. An unknown id matches no entry and changes nothing.
                byte[] blob = swUser.GetUserConfigData();
                UserSettings userSetting = new UserSettings();
                userSetting.SetBLOB(blob);
                VGglobal.global_log_to_file("admin", string.Format("userid {0} name {1} skin {2}", swUser.UserID, swUser.Name, userSetting.m_szSkinName), 2033, 4);
                userSetting.m_szSkinName = skin;

                swUser.SetUserConfigData(userSetting.GetBLOB());
            }

        }
        catch (Exception exx)
        {
            logmessage = string.Format("{1} Error in GetUserEnum on CDS  error {0}", exx.Message, callID);
            VGglobal.global_log_to_file("admin", logmessage, 1041);
        }
    }





    /// <summary>
    /// Inserts a queue membership together with a mode and priority; callcrit is stored in the
    /// priority column. Only types 4 and 3 are handled, with the same id roles as the other panel
    /// methods. Any other type only logs that no action was taken.
    /// </summary>
    [WebMethod]
    public static void add_and_update_in_doublepanel(int paneltype, int id1, int id2, int mode, int callcrit)
    {

        string executestring = string.Empty;
        string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
        VGglobal.global_log_to_file("admin", string.Format("add_and_update_in_doublepanel {0}-{1}-{2}-{3}-{4}", paneltype, id1, id2,mode,callcrit), 2288, 4);

        if (paneltype == 4) executestring = string.Format("insert into svg_ta_queuemembers  ([userid] , [queuenameid], [mode], [priority]) values ('{0}', '{1}', '{2}', '{3}')", id2, id1,mode,callcrit);
        if (paneltype == 3) executestring = string.Format("insert into svg_ta_queuemembers  ([userid] , [queuenameid], [mode], [priority]) values ('{1}', '{0}', '{2}', '{3}')", id2, id1,mode,callcrit);

        VGglobal.global_log_to_file("admin", executestring, 2366, 4);


        try
        {
            if (executestring != string.Empty)
            {
                using (SqlConnection conn = new SqlConnection(connectionstring))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand(executestring, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            else
            {
                VGglobal.global_log_to_file("admin", string.Format("add_in_doublepanel {0}-{1}-{2}, no action done", paneltype, id1, id2), 2288);
            }

        }
        catch (Exception exx)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in add_in_doublepanel executestring {0} error {1}", executestring, exx.Message), 2288);
        }


        
    }


}
