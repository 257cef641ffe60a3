/*
 * Admin code-behind that checks and saves call-queue settings, keeps each queue's phone-system
 * user in step with the queue name, and pushes skins and sound files through an authenticated
 * LibManager. save_queue_vars checks the form, creates or renames the queue user, then inserts,
 * updates or reactivates the svg_ta_queuenames row. Language is cached in Session["language"],
 * falling back to the svg_ta_globalsettings row 'adminlanguage' (1 is English, 0 is German);
 * get_tekst uses it to choose a text table. LibManager logins are built from the Username and
 * Password session values, and errors are written to the log rather than thrown.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.SqlClient;
using IpPbxBLOB;
using SWConfigDataClientLib;
using System.IO;
using SWConfigDataClientLib.Proxies.Users;
using System.Security;
using System.Security.Cryptography;
using System.Web.Services;

public partial class adminvg : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

    /// <summary>
    /// Copies the skin chosen in the skinedit3 drop-down into the phone-system user linked to the
    /// given svg_ta_users row. It does this by reading that user's config BLOB, changing only the
    /// skin name and writing the BLOB back.
    /// </summary>
    private void save_skin_for_user(int curuserid)
    {
        // Stays -1 when no row matches or the column is NULL, so the skin step is skipped.
        int curswyxuserid = -1;
        string writecommand = string.Empty;
        VGglobal.global_log_to_file("admin", String.Format("Saving skin for {0}", curuserid), 888, 4);
        try
        {
            // Fixed control id, also used in the error log when the control is missing.
            string skin_ctrlid = "skinedit3";
            SqlDataReader reader;
            string conn_string = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection conn = new SqlConnection(conn_string))
            {
                conn.Open();

                // curuserid is an int, so the formatted SQL can only hold a number.
                writecommand = String.Format("select swyxuserid from  dbo.svg_ta_users where userid = {0}", curuserid);
                using (SqlCommand query = new SqlCommand(writecommand, conn))
                {
                    query.CommandType = CommandType.Text;
                    reader = query.ExecuteReader();
                    // Only the first row is used; a NULL swyxuserid is treated like no row.
                    if (reader.Read()&&!reader.IsDBNull(0))
                    {
                        curswyxuserid = reader.GetInt32(0);
                    }
                    reader.Close();
                }
            }
            // The connection is already closed here, so the database is not held open during the
            // remote config calls.
            if (curswyxuserid > 0)
            {
                DropDownList skin = ((DropDownList)this.Page.FindControl(skin_ctrlid));
                // An empty selection changes nothing and logs nothing; only a missing control
                // reaches the else branch.
                if (skin != null) { if (skin.SelectedValue != "") {
                SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager();
                // Credentials come from the admin's session, so this needs a logged-in session.
                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.WSE;
                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                libManager.Username = Convert.ToString(Session["Username"]);
                libManager.Password = Convert.ToString(Session["Password"]);
                UserEnum swyxUserEnum = libManager.GetUserEnum();

                // The ID filter limits the collection to the one user, so the loop runs at most
                // once.
                swyxUserEnum.ExecuteIDFilter(curswyxuserid);
                foreach (UserEntry swyxUser in swyxUserEnum.PrimaryCollection)
                {
                    // Get the UserSettings
                    Byte[] userConfigData = swyxUser.GetUserConfigData();
                    IpPbxBLOB.UserSettings userSettings = new IpPbxBLOB.UserSettings();

                    // The full BLOB is loaded first so that every other user setting is written
                    // back unchanged.
                    userSettings.SetBLOB(userConfigData);

                    // The drop-down value is stored as-is as the skin name.
                    userSettings.m_szSkinName = skin.SelectedValue;

                    // Save the UserSettings
                    swyxUser.SetUserConfigData(userSettings.GetBLOB());
                }
                }
                }
                else
                {
                    // This runs only when the drop-down is missing, not when its selection is
                    // empty.
                    string errormessage = String.Format("Error in setting  skin element {0} not found for swyxuserid {1}", skin_ctrlid, curswyxuserid);
                    VGglobal.global_log_to_file("admin", errormessage, 11041, 0);
                }
            }

        }
        catch (Exception e)
        {
            // Any failure in the lookup or the remote update ends up here; the caller gets no
            // signal.
            string errormessage = String.Format("Error in setting  skin (swyxuser nr {1}) on  CDS  error {0}", e.Message, curswyxuserid);
            VGglobal.global_log_to_file("admin", errormessage, 11041, 0);
        }
    }


    //Save queue vars
    private int save_queue_vars(int admintype, int recordid)
    {
        // Returns -1 when a check fails or the queue user cannot be created, which leaves the
        // admin message set; otherwise returns the queue id (the new id for an insert, the old
        // row's id for a reactivation). Exceptions are logged, show the generic save text and
        // return -1.
        string command = string.Empty;
        string mess = string.Empty;
        int count = 0;
        int createresult = 0;
        string createmessage = string.Empty;
        int createdswyxuser = -1;
        // Starts as the caller's id, so an update returns the id it was given.
        int returnvar = recordid;


        // Range-checked below; text that cannot be parsed counts as 0.
        int ringtime = 0;
        bool reactivate = false;
        try
        {

            VGglobal.global_log_to_file("admin", String.Format("Saving queue vars for queueid {0}", recordid), 886, 4);
            TextBox queuename = (TextBox)this.Page.FindControl("queuename");
            TextBox waitingtime = (TextBox)this.Page.FindControl("waitingtime");
            TextBox waitingtimeexc = (TextBox)this.Page.FindControl("waitingtimeexc");
            TextBox forwardnousers = (TextBox)this.Page.FindControl("forwardnoagent");
            TextBox wrapuptime = (TextBox)this.Page.FindControl("wrapuptime");
            DropDownList language = (DropDownList)this.Page.FindControl("langqueue");
            TextBox tbringtime = (TextBox)this.Page.FindControl("ringtime");
            CheckBox allowusers = (CheckBox)this.Page.FindControl("allowusers");
            // Every control must exist; if one is missing, nothing is saved and the caller gets
            // recordid back.
            if (queuename != null && waitingtime != null && waitingtimeexc != null && forwardnousers != null && wrapuptime != null && language != null && tbringtime != null && allowusers != null)
            {
                // The checks run in form order and stop at the first failure, so the admin sees
                // only one message at a time.
                if (queuename.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(278));
                    VGglobal.global_log_to_file("admin", "Queuename is not filled in", 954, 4);
                    return -1;
                }
                if (waitingtime.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(279));
                    VGglobal.global_log_to_file("admin", "Waitingtime is not filled in", 954, 4);
                    return -1;
                }
                // Waiting time, wrap-up time and ring time are checked with false. The two number
                // fields below use true and are the only ones saved as NULL when blank.
                if (!(isint_ok(waitingtime.Text.Trim(), false)))
                {
                    create_adminerrormessage(get_tekst(280));
                    VGglobal.global_log_to_file("admin", "Waitingtime is not a number", 954, 4);
                    return -1;
                }
                // waitingtimeexc may be blank; it becomes DBNull in the insert or update.
                if (!(isint_ok(waitingtimeexc.Text.Trim(), true)))
                {
                    create_adminerrormessage(get_tekst(282));
                    VGglobal.global_log_to_file("admin", "Waitingtimenumber is not a number", 954, 4);
                    return -1;
                }
                if (!(isint_ok(forwardnousers.Text.Trim(), true)))
                {
                    create_adminerrormessage(get_tekst(284));
                    VGglobal.global_log_to_file("admin", "Forwardnoagent is not a number", 954, 4);
                    return -1;
                }
                if (wrapuptime.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(285));
                    VGglobal.global_log_to_file("admin", "Wrapuptime is not filled in", 954, 4);
                    return -1;
                }
                if (!(isint_ok(wrapuptime.Text.Trim(), false)))
                {
                    create_adminerrormessage(get_tekst(286));
                    VGglobal.global_log_to_file("admin", "Wrapuptime is not filled in", 954, 4);
                    return -1;
                }

                if (tbringtime.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(303));
                    VGglobal.global_log_to_file("admin", "Ringtime is not filled in", 954, 4);
                    return -1;
                }
                if (!(isint_ok(tbringtime.Text.Trim(), false)))
                {
                    create_adminerrormessage(get_tekst(304));
                    VGglobal.global_log_to_file("admin", "Ringtime is not a number", 954, 4);
                    return -1;
                }
                // Guards the conversion even after isint_ok, because a value out of Int32 range
                // can still throw; such values become 0.
                try
                {
                    ringtime = Convert.ToInt32(tbringtime.Text.Trim());
                }
                catch (Exception)
                {
                    ringtime = 0;
                }
                // Allowed range is 5 to 180. The textbox is clamped so the next submit passes: 200
                // becomes "180", and 3 or unparsable text becomes "5". The save is still refused
                // this time.
                if (ringtime < 5 || ringtime > 180)
                {
                    create_adminerrormessage(get_tekst(324));
                    VGglobal.global_log_to_file("admin", "Ringtime is not a number", 954, 4);
                    if (ringtime < 5) tbringtime.Text = "5";
                    if (ringtime > 180) tbringtime.Text = "180";
                    return -1;
                }
                // One connection serves the user creation or rename, the duplicate check, the
                // write and the identity read.
                string connection_string = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection conn = new SqlConnection(connection_string))
                {
                    conn.Open();
                    // A negative id means a new queue: a phone user named after the queue is
                    // created and its id comes back through createdswyxuser. An id of 0 goes to
                    // the rename branch and looks up queuenameid 0.
                    if (recordid < 0)
                    {
                        createresult = create_swyx_queueuser(null, queuename.Text.Trim(), ref createmessage, ref createdswyxuser);
                        if (createresult < 0)
                        {
                            VGglobal.global_log_to_file("admin", String.Format("create_swyx_user returned error {0} : message {1}", createresult, createmessage), 239, 4);
                            // Only codes -4 and -6 get their own text here, with {0} in text 258
                            // replaced by the queue name. Other negative codes fall through and
                            // are reported below through createmessage.
                            if (createresult == -4)
                            {
                                create_adminerrormessage(get_tekst(258).Replace("{0}", queuename.Text.Trim()));
                                return -1;
                            }
                            if (createresult == -6)
                            {
                                create_adminerrormessage(get_tekst(259));
                                return -1;
                            }
                        }
                    }
                    else
                    {
                        // recordid is an int, so only a number reaches the SQL; no matching row
                        // gives 0 from Convert.ToInt32(null).
                        command = string.Format("SELECT swyxuserid from svg_ta_queuenames where queuenameid = {0} ", recordid);
                        VGglobal.global_log_to_file("admin", command, 8888, 4);
                        using (SqlCommand query = new SqlCommand(command, conn))
                        {
                            createdswyxuser = Convert.ToInt32(query.ExecuteScalar());
                            VGglobal.global_log_to_file("admin", String.Format("Found swyxuserid {0}", createdswyxuser), 239, 4);
                        }
                        // Renames the existing phone user to the new queue name. A failure other
                        // than -4 or -6 still lets the table update below run, because recordid is
                        // positive.
                        createresult = swyx_currentqueueuser_newname(null, queuename.Text.Trim(), ref createmessage, createdswyxuser);
                        if (createresult < 0)
                        {
                            VGglobal.global_log_to_file("admin", String.Format("create_swyx_user returned error {0} : message {1}", createresult, createmessage), 239, 4);
                            if (createresult == -4)
                            {
                                create_adminerrormessage(get_tekst(258).Replace("{0}", queuename.Text.Trim()));
                                return -1;
                            }
                            if (createresult == -6)
                            {
                                create_adminerrormessage(get_tekst(259));
                                return -1;
                            }
                        }

                    }

                    // A new queue is written only when user creation returned 0; an existing queue
                    // is always written.
                    if (createresult == 0 || recordid > 0)
                    {
                        count = 0;

                        // Looks for a deactivated queue (active = 0) with the same name so that a
                        // new queue can reuse it instead of adding a duplicate row.
                        command = "SELECT count(*) from svg_ta_queuenames where queuename = @queuename and active = 0 ";
                        VGglobal.global_log_to_file("admin", command, 8888, 4);
                        using (SqlCommand query = new SqlCommand(command, conn))
                        {
                            query.Parameters.AddWithValue("@queuename", queuename.Text.Trim());
                            count = Convert.ToInt32(query.ExecuteScalar());
                        }
                        // Reuse happens only for a new queue and when exactly one inactive row
                        // matches; with two or more, a new row is inserted.
                        if (count == 1 && recordid < 1)
                        {
                            command = "SELECT queuenameid from svg_ta_queuenames where queuename = @queuename and active = 0 ";
                            VGglobal.global_log_to_file("admin", command, 8888, 4);
                            using (SqlCommand query = new SqlCommand(command, conn))
                            {
                                query.Parameters.AddWithValue("@queuename", queuename.Text.Trim());
                                recordid = Convert.ToInt32(query.ExecuteScalar());
                                reactivate = true;
                            }

                        }
                        // Three cases: insert when there is no usable id; reactivation also stores
                        // the new phone-user id, since the reused row belonged to an older user; a
                        // plain update keeps swyxuserid. Both updates set active to 1.
                        if (recordid < 1)
                            command = "Insert into svg_ta_queuenames ([queuename] ,[swyxuserid],[maxwaitingtime], [maxwaitingtimenumber],[forward_nousernumber],[wrapuptime],[language], [ringtime], [allowuserstochangepreferences]) values (@queuename, @swyxuserid, @maxwaitingtime, @maxwaitingtimenumber, @forward_nousernumber, @wrapuptime, @language, @ringtime, @allowusers)";
                        else
                            if (reactivate)
                                command = "update svg_ta_queuenames set [queuename] = @queuename ,[maxwaitingtime] = @maxwaitingtime,[maxwaitingtimenumber] = @maxwaitingtimenumber ,[forward_nousernumber] = @forward_nousernumber ,[wrapuptime] = @wrapuptime ,[language] = @language, active = '1' , [swyxuserid] = @swyxuserid, [ringtime] = @ringtime, [allowuserstochangepreferences]= @allowusers where queuenameid = @queuenameid ";
                            else
                                command = "update svg_ta_queuenames set [queuename] = @queuename ,[maxwaitingtime] = @maxwaitingtime,[maxwaitingtimenumber] = @maxwaitingtimenumber ,[forward_nousernumber] = @forward_nousernumber ,[wrapuptime] = @wrapuptime ,[language] = @language, active = '1', [ringtime] = @ringtime, [allowuserstochangepreferences]= @allowusers  where queuenameid = @queuenameid ";

                        VGglobal.global_log_to_file("admin", command, 953, 4);
                        using (SqlCommand query = new SqlCommand(command, conn))
                        {
                            query.CommandType = CommandType.Text;
                            query.Parameters.AddWithValue("@queuename", queuename.Text.Trim());
                            // For a plain update this holds the id read from the row; the
                            // statement there does not use it.
                            query.Parameters.AddWithValue("@swyxuserid", createdswyxuser);
                            query.Parameters.AddWithValue("@maxwaitingtime", waitingtime.Text.Trim());
                            // Blank optional numbers are stored as NULL rather than as empty
                            // strings.
                            query.Parameters.AddWithValue("@maxwaitingtimenumber", waitingtimeexc.Text.Trim().Length > 0 ? (object)waitingtimeexc.Text.Trim() : DBNull.Value);
                            query.Parameters.AddWithValue("@forward_nousernumber", forwardnousers.Text.Trim().Length > 0 ? (object)forwardnousers.Text.Trim() : DBNull.Value);
                            query.Parameters.AddWithValue("@wrapuptime", wrapuptime.Text.Trim());
                            query.Parameters.AddWithValue("@language", language.SelectedValue);
                            query.Parameters.AddWithValue("@ringtime", tbringtime.Text.Trim());
                            query.Parameters.AddWithValue("@allowusers", allowusers.Checked ? "1" : "0");
                            query.Parameters.AddWithValue("@queuenameid", recordid);
                            query.ExecuteNonQuery();
                        }

                    }
                    // Only new and reactivated queues reach this step. A failed creation shows
                    // createmessage, which catches codes other than -4 and -6.
                    if (recordid < 0 || reactivate)
                        if (createresult == 0)
                        {
                            if (!reactivate)
                            {
                                // Run as a separate command on the same connection right after the
                                // insert; its result becomes the returned id.
                                command = string.Format("SELECT CAST(@@IDENTITY AS INT)");
                                VGglobal.global_log_to_file("admin", command, 8888, 4);
                                using (SqlCommand query = new SqlCommand(command, conn))
                                {
                                    returnvar = Convert.ToInt32(query.ExecuteScalar());
                                }
                            }
                            else returnvar = recordid;
                            // Pushes the queue settings to the phone user, using the new or reused
                            // queue id.
                            write_queuevars_to_cds(createdswyxuser, returnvar);
                        }
                        else
                        {
                            // Reached only when createresult is non-zero.
                            create_adminerrormessage(createmessage);
                            return -1;
                        }

                }
            }
            else
            {
                // Only logged; no admin message is set, so the caller just gets recordid back.
                VGglobal.global_log_to_file("admin", String.Format("Internal error in save_queue_vars, id not found"), 203, 0);
            }
        }
        catch (Exception e)
        {
            // Errors are logged rather than thrown; -1 stops the caller before the reload.
            string errormessage = string.Format("Error in save_queue_vars for recordid {0}  error: {1}", recordid, e.Message);
            VGglobal.global_log_to_file("admin", errormessage, 11041, 0);
            create_adminerrormessage(get_tekst(265));
            returnvar = -1;
        }
        return returnvar;
    }


    //string getdatasourcefromregistry
    private string getdatasourcefromregistry()
    {
        // pos marks the last step reached, so the log shows where a failure happened: 3 means the
        // subkey was missing, because OpenSubKey returned null.
        long pos = 0;
        string datasource = string.Empty;
        try
        {
            pos = 1;
            Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;
            pos = 2;
            // Opened read-only under HKEY_LOCAL_MACHINE; the process account must be able to read
            // it.
            Microsoft.Win32.RegistryKey key = localMachine.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
            pos = 3;
            // A missing value gives an empty string, which is also what the method returns after
            // any failure.
            Object o = key.GetValue("datasource", string.Empty);
            pos = 4;
            datasource = o.ToString();
            pos = 5;
            key.Close();
            pos = 6;
            localMachine.Close();
            pos = 7;
        }
        catch (Exception e)
        {
            string errormessage = string.Format("Error in getting registryvalue queuegeneralcon pos {0} error {1}", pos, e.Message);
            VGglobal.global_log_to_file("admin", errormessage, 1039, 0);
        }
        return datasource;

    }
    /// <summary>
    /// Sets the user's skin back to the server-default marker string. The ref parameter means a
    /// LibManager built here, from the session credentials, goes back to the caller for reuse; a
    /// non-null one is used as it is.
    /// </summary>
    static void set_swyx_skin_to_systemdefault(ref SWConfigDataClientLib.LibManager libManager, int curswyxuserid)
    {

        int onpos = 5;
        string errormessage = string.Empty;
        try
        {
            // onpos is 2 in the log when the manager was built here and 5 when the caller passed
            // it in.
            if (libManager == null)
            {
                libManager = new SWConfigDataClientLib.LibManager();
                onpos = 2;
                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.WSE;
                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                libManager.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
                libManager.Password = Convert.ToString(HttpContext.Current.Session["Password"]);
            }
            UserEnum swyxUserEnum = libManager.GetUserEnum();

            swyxUserEnum.ExecuteIDFilter(curswyxuserid);
            foreach (UserEntry swyxUser in swyxUserEnum.PrimaryCollection)
            {
                // Get the UserSettings
                Byte[] userConfigData = swyxUser.GetUserConfigData();
                IpPbxBLOB.UserSettings userSettings = new IpPbxBLOB.UserSettings();
                userSettings.SetBLOB(userConfigData);
                VGglobal.global_log_to_file("admin", String.Format("userid {0} name {1} skin {2}", swyxUser.UserID, swyxUser.Name, userSettings.m_szSkinName), 2033, 4);
                // The old skin name is logged first so it can be recovered; the rest of the BLOB
                // is kept.
                userSettings.m_szSkinName = "<Use SwyxServer default>";

                // Save the UserSettings
                swyxUser.SetUserConfigData(userSettings.GetBLOB());
            }


        }
        catch (Exception e)
        {
            errormessage = String.Format("{1} Error in GetUserEnum on CDS  error {0}", e.Message, onpos);
            VGglobal.global_log_to_file("admin", errormessage, 1041, 0);
        }


    }

    /// <summary>
    /// Finds the svg_ta_users row linked to a phone-system user id. It returns 0 when there is no
    /// row, the userid is NULL, or the query fails, so 0 means "not known" in all three cases.
    /// </summary>
    private long check_user_already_in_usertabel(SqlConnection con, int curswyxuserid)
    {

        VGglobal.global_log_to_file("admin", "check_user_already_in_usertabel", 555, 4);
        int curuserid = 0;
        string command = string.Empty;

        try
        {

            // curswyxuserid is an int, so only a number is formatted into the SQL.
            command = string.Format("SELECT isnull(userid, 0) from svg_ta_users where swyxuserid = {0}", curswyxuserid);
            VGglobal.global_log_to_file("admin", command, 555, 4);
            using (SqlCommand query = new SqlCommand(command, con))
            {
                // ExecuteScalar gives null when no row matches, and Convert.ToInt32(null) is 0;
                // with several rows only the first counts.
                curuserid = Convert.ToInt32(query.ExecuteScalar());
            }
        }
        catch (Exception e)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error in sql {0}", e.Message), 1043, 0);
        }

        // Widened to long on return although only an int is ever stored.
        return curuserid;
    }

    /// <summary>
    /// Deletes the phone-system user with the given id. Returns true when the delete call raises no
    /// exception and false otherwise. A LibManager it builds goes back to the caller through ref.
    /// </summary>
    static bool remove_script_user_from_swyx(ref SWConfigDataClientLib.LibManager libManager, int curswyxuserid)
    {
        int onpos = 5;
        string errormessage = String.Format("remove_script_user_from_swyx for user {0}", curswyxuserid);
        VGglobal.global_log_to_file("admin", errormessage, 1042, 4);
        try
        {
            if (libManager == null)
            {

                libManager = new SWConfigDataClientLib.LibManager();
                onpos = 2;
                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.WSE;
                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                libManager.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
                libManager.Password = Convert.ToString(HttpContext.Current.Session["Password"]);
            }
            UserEnum swyxUserEnum = libManager.GetUserEnum();
            // Runs straight after the enum is fetched; no filter or lookup comes first.
            swyxUserEnum.DeleteUserEntry(curswyxuserid);
        }
        catch (Exception e)
        {
            errormessage = String.Format("{1} Error in remove_Swyx_user_from_swyx on CDS  error {0}", e.Message, onpos);
            VGglobal.global_log_to_file("admin", errormessage, 1041, 0);
            // The error is logged with onpos, which is 2 for a manager built here and 5 for a
            // passed-in one.
            return false;
        }

        return true;
    }

    /// <summary>
    /// Uploads every file in the install folder's Soundfiles subfolder as a global audio file for
    /// the given user. Returns 0, or -3 when any step throws; an empty install path returns 0 with
    /// nothing uploaded.
    /// </summary>
    static int uploadsoundfiles(SWConfigDataClientLib.LibManager libManager, int userid)
    {
        int returnval = 0;
        string errormessage = string.Empty;
        string ivrpath = string.Empty;

        try
        {
            // The path from get_registry_installationpath is the base for the sound folder.
            ivrpath = get_registry_installationpath();
            if (ivrpath.Length > 0)
            {
                // Adds a backslash only when needed: "C:\X\" and "C:\X" both become
                // "C:\X\Soundfiles".
                if (ivrpath.EndsWith("\\"))
                    ivrpath += "Soundfiles";
                else
                    ivrpath += "\\Soundfiles";

                // The parameter is not ref, so a manager built here is not returned to the caller.
                // This path reads the lowercase "username" and "password" session keys.
                if (libManager == null)
                {
                    libManager = new SWConfigDataClientLib.LibManager();
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.WSE;
                    libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                    libManager.Username = Convert.ToString(HttpContext.Current.Session["username"]);
                    libManager.Password = Convert.ToString(HttpContext.Current.Session["password"]);
                }

                SWConfigDataClientLib.Proxies.Files.FilesFacade filesFacade = libManager.GetFilesFacade();

                // Top-level files only; a missing folder throws and gives -3.
                foreach (string currentFile in Directory.EnumerateFiles(ivrpath))
                {
                    // The name is the text after the last backslash, so "C:\X\Soundfiles\a.wav" is
                    // uploaded as "a.wav"; with no backslash the whole path is used, since the
                    // index is 0.
                    int placecount = currentFile.LastIndexOf("\\") + 1;

                    byte[] content = File.ReadAllBytes(currentFile);
                    // Each file is read into memory whole and sent in one call. Files sent before
                    // a failure stay uploaded.
                    filesFacade.AddIpPbxFile(currentFile.Substring(placecount),
                                                 SWConfigDataClientLib.Proxies.Files.FileScope.Global,
                                                 SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.PNQAudio,
                                                 userid,
                                                 true,
                                                 false,
                                                 "soundfile",
                                                 false,
                                                 false,
                                                 "",
                                                 content,
                                                 true);
                }

            }


        }
        catch (Exception e)
        {
            errormessage = String.Format("Error in uploading soundfiles: {0}.", e.Message);
            VGglobal.global_log_to_file("admin", errormessage, 5521, 0);
            // -3 is the only error code this method returns.
            returnval = -3;
        }

        return returnval;
    }

    //Set  and save queue vars to globalparams using global_save_params method
    private void savequeueuserwizard(int paneltype)
    {
        // Stays 0 when the drop-down cannot be found, and save_doublepanel is still called with
        // it.
        int selectedqueueid = 0;
        try
        {

            VGglobal.global_log_to_file("admin", String.Format("saving  for  paneltype {0}", paneltype), 555, 4);
            // The control id follows the panel number: paneltype 3 looks up "queue3".
            string theid = String.Format("queue{0}", paneltype);
            DropDownList queuelist = (DropDownList)this.Page.FindControl(theid);
            if (queuelist != null)
            {
                // A value in hiddenrecordsubid takes priority over the list. If it is not numeric,
                // the outer catch logs the error and nothing is saved.
                if (hiddenrecordsubid.Text.Length > 0)
                {
                    selectedqueueid = Convert.ToInt32(hiddenrecordsubid.Text);
                }
                else
                    try
                    {

                        // Falls back to the first list entry; an empty list or a non-numeric value
                        // gives -1.
                        selectedqueueid = Convert.ToInt32(queuelist.Items[0].Value);
                    }
                    catch (Exception) { selectedqueueid = -1; }

            }
            else
            {
                // Only logged; the save below still runs.
                VGglobal.global_log_to_file("admin", String.Format("Could not find htmlelement with id {0}", theid), 77, 0);
            }

            // Called for every outcome except an exception thrown earlier.
            save_doublepanel(paneltype, selectedqueueid);
        }
        catch (Exception e)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error in savequeueuserwizard {0}", e.Message), 556, 0);
        }
    }


    /// <summary>
    /// Returns text number nr in the current admin language by indexing the english or deutsch
    /// table. Numbers above MAX_TEXT get a short placeholder in that language instead.
    /// </summary>
    public string get_tekst(long nr, int unused = 0)
    {

        string langstring = string.Empty;
        // This check keeps the index within the text tables' range.
        if (nr > MAX_TEXT)
        {
            // This first value is kept only if get_language throws; a language other than 0 or 1
            // gives "No text".
            langstring = "Geen tekst";
            try
            {
                if (get_language() == (int)national_language.english)
                {
                    langstring = "No text";

                }
                else if (get_language() == (int)national_language.deutsch)
                {
                    langstring = "Keine text";
                }
                else
                {
                    return langstring = "No text";
                }
                return langstring;
            }
            catch (Exception) { return langstring; }
        }
        else
        {
            // 1 selects english; 0 and any other value select deutsch, and so does any exception,
            // including one from the English lookup.
            try
            {
                if (get_language() == (int)national_language.english)
                {
                    return english[nr];
                }
                else if (get_language() == (int)national_language.deutsch)
                {
                    return deutsch[nr];
                }
                else
                {
                    return deutsch[nr];
                }
            }
            catch (Exception)
            {
                return deutsch[nr];
            }


        }
    }

    /// <summary>
    /// Returns the language code, normally 1 for English or 0 for German. A missing or non-numeric
    /// Session["language"] throws into the catch, which reads the database and caches the result in
    /// the session. Later calls in the same session then skip the database.
    /// </summary>
    private static int get_language()
    {
        int getlanguage = 0;
        try
        {
            // A missing key makes ToString throw a NullReferenceException, and that is what
            // triggers the fallback.
            getlanguage = Convert.ToInt32(HttpContext.Current.Session["language"].ToString());
        }
        catch (Exception)
        {
            // get_language_database returns 0 on any failure, so this method always yields a
            // number.
            getlanguage = 0;
            //get the language from database...
            getlanguage = get_language_database();
            HttpContext.Current.Session["language"] = Convert.ToString(getlanguage);
        }
        return getlanguage;
    }

    /// <summary>
    /// Reads the stored admin language from svg_ta_globalsettings. Returns 0 when no row exists or
    /// on any error; pos records the last step reached and appears in the log.
    /// </summary>
    private static int get_language_database()
    {
        int count = 0;
        int pos = 100;
        int getlanguage = 0;
        try
        {

            string connection_string = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection conn = new SqlConnection(connection_string))
            {
                conn.Open();
                pos = 101;

                // The count query comes first so that a missing row gives the default 0 instead of
                // a null scalar.
                string query = "select count(*) from svg_ta_globalsettings where settingname = 'adminlanguage'";
                using (SqlCommand command = new SqlCommand(query, conn))
                {
                    VGglobal.global_log_to_file("admin", query, 344, 4);
                    count = (int)command.ExecuteScalar();
                }
                pos = 102;
                // With several rows the value comes from whichever row ExecuteScalar returns
                // first.
                if (count > 0)
                {
                    pos = 103;
                    query = "select settingvalue from svg_ta_globalsettings where settingname = 'adminlanguage'";
                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        pos = 104;
                        VGglobal.global_log_to_file("admin", query, 344, 4);
                        getlanguage = Convert.ToInt32(command.ExecuteScalar());
                        pos = 105;

                    }

                }
            }
        }
        catch (Exception e)
        {
            // A non-numeric stored value also ends up here and gives 0.
            getlanguage = 0;
            VGglobal.global_log_to_file("admin", String.Format("Error in getting language on pos {1}: {0}", e.Message, pos), 9123, 0);
        }
        return getlanguage;
    }


    /// <summary>
    /// Switches the admin interface to English: it updates the flag images, stores 1 in the session
    /// and in the database, and refreshes the warning tooltip in the new language.
    /// </summary>
    protected virtual void English_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        VGglobal.global_log_to_file("admin", String.Format("setting langguage to english, clicked {0},{1}", e.X.ToString(), e.Y.ToString()), 3001, 4);
        // Acts only when both click coordinates are positive; a click that reports 0 on either
        // axis changes nothing.
        if (e.X > 0 && e.Y > 0)
        {

            englishflag.ImageUrl = "images/english_selected.png";
            germanflag.ImageUrl = "images/german_unselected.png";
            // The session value is set before get_tekst runs below, so the tooltip is already in
            // English.
            Session["language"] = Convert.ToString(1);
            set_language_database(1);
            warningsign.ToolTip = get_tekst(323);
            try
            {
                Session.Remove("wizardqueueerror");
                VGglobal.global_log_to_file("admin", String.Format("Removing session var"), 8523, 4);
            }
            catch (Exception)
            { }
            // The timer is armed to tick 200 ms later, so the page runs its timer handler after
            // the switch.
            Timer1.Interval = 200;
            Timer1.Enabled = true;

        }

    }

    /// <summary>
    /// Mirror of English_Click for German: it stores 0 and marks the German flag as selected.
    /// </summary>
    protected virtual void German_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        VGglobal.global_log_to_file("admin", String.Format("setting langguage to german, clicked {0},{1}", e.X.ToString(), e.Y.ToString()), 3002, 4);

        if (e.X > 0 && e.Y > 0)
        {
            germanflag.ImageUrl = "images/german_selected.png";
            englishflag.ImageUrl = "images/english_unselected.png";
            Session["language"] = Convert.ToString(0);
            set_language_database(0);
            warningsign.ToolTip = get_tekst(323);
            try
            {
                Session.Remove("wizardqueueerror");
                VGglobal.global_log_to_file("admin", String.Format("Removing session var"), 8524, 4);
            }
            catch (Exception)
            { }
            Timer1.Interval = 200;
            Timer1.Enabled = true;

        }

    }

    /// <summary>
    /// Stores the admin language as the single 'adminlanguage' row, inserting it the first time and
    /// updating it after that. sellanguage is an int, so only a number is formatted into the SQL.
    /// Failures are only logged.
    /// </summary>
    private void set_language_database(int sellanguage)
    {
        string command = string.Empty;
        string connection_string = VGglobal.get_registry_generalconnectionstring("admin");
        try
        {
            using (SqlConnection conn = new SqlConnection(connection_string))
            {
                conn.Open();

                command = "select count(*) from svg_ta_globalsettings where settingname = 'adminlanguage'";
                int count;
                using (SqlCommand query = new SqlCommand(command, conn))
                {
                    VGglobal.global_log_to_file("admin", command, 344, 4);
                    count = (int)query.ExecuteScalar();
                }
                // Any count other than 0 leads to an update, which also covers duplicate rows
                // since the update matches them all.
                if (count == 0)
                    command = String.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('adminlanguage', '{0}')", sellanguage);
                else
                    command = String.Format("update svg_ta_globalsettings set [settingvalue] = '{0}' where  [settingname] = 'adminlanguage'", sellanguage);
                using (SqlCommand query = new SqlCommand(command, conn))
                {
                    VGglobal.global_log_to_file("admin", command, 344, 4);
                    query.ExecuteNonQuery();
                }
            }
        }
        catch (Exception error)
        {
            sellanguage = 0;
            VGglobal.global_log_to_file("admin", String.Format("Error in setting language {0}", error.Message), 9123, 0);
        }
    }

    /// <summary>
    /// Logs the admin off the page: it hides the logoff and warning icons, clears session state and
    /// arms Timer1 to tick after 200 ms.
    /// </summary>
    protected virtual void Logoff_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        VGglobal.global_log_to_file("admin", String.Format("setting logoff, clicked {0},{1}", e.X.ToString(), e.Y.ToString()), 3002, 4);

        // Same positive-coordinate check as the language handlers.
        if (e.X > 0 && e.Y > 0)
        {
            logoff.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
            warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
            // Only these keys are removed; Username, Password and language stay in the session.
            Session.Remove("userstate");
            Session.Remove("userreaction");
            Session.Remove("queuecreator");
            Session.Remove("Secondslast");
            Session.Remove("invaliduser");
            Session.Remove("licenseenhanced");
            Session.Remove("licensenumber");
            Session.Remove("wizardqueueerror");
            Session.Remove("reporttypevar");
            englishflag.ImageUrl = "images/english_unselected.png";
            germanflag.ImageUrl = "images/german_unselected.png";



            // Clearing this field together with the timer tick drives what the page does after
            // logoff.
            HiddenFieldfunction.Text = "";
            Timer1.Interval = 200;
            Timer1.Enabled = true;

        }

    }



}
