/*
 * Server-side page methods for an admin screen, plus helpers they share. The database methods read
 * a connection string from the registry, open their own SqlConnection and run one text command
 * built with string.Format. check_user_already_in_usertabele is the exception and uses a
 * connection the caller has already opened. The membership queries return a compact
 * "<paneltype>X<id>Y..." string, and the save methods return "code:id:message" with the message
 * from get_tekst_static, which picks a text table by the current language.
 * create_swyx_queueuser_static uses a SWConfigDataClientLib LibManager to create a locked
 * telephony user for a queue and then upload its files.
 */
#region Using Directives

using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Printing;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using SWConfigDataClientLib;
using SWConfigDataClientLib.Proxies;
using SWConfigDataClientLib.Proxies.Users;
using System.Web.Services.Protocols;

#endregion

public partial class adminvg : System.Web.UI.Page
{
    #region Web Methods

    /// <summary>
    /// Sets the mode and priority (callcrit) of one queue membership row; the panel type decides
    /// which id is the user and which is the queue. Failures are only logged, so the caller gets no
    /// sign that the update did not happen.
    /// </summary>
    [WebMethod]
    public static void update_in_doublepanel(int paneltype, int id1, int id2,int mode, int callcrit)
    {
        //form paneltype 4 is another type of form with switched queue to users than 3!
        string executestring = string.Empty;
        string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
        VGglobal.global_log_to_file("admin", string.Format("update_in_doublepanel {0}-{1}-{2}-{3}-{4}", paneltype, id1, id2, mode, callcrit), 2288, 4);
        // Panel type 4: id2 is the userid and id1 the queuenameid, e.g. (4, 7, 12, 1, 3) updates
        // userid 12 in queue 7 to mode 1, priority 3.
        if (paneltype == 4)
            executestring = string.Format("update svg_ta_queuemembers  set mode = {2} , priority = {3} where userid = {0} and  queuenameid= {1}", id2, id1, mode, callcrit);
        // Panel type 3 swaps them: id1 is the userid and id2 the queuenameid, so (3, 7, 12, ...)
        // updates userid 7 in queue 12.
        if (paneltype == 3)
            executestring = string.Format("update svg_ta_queuemembers  set mode = {2} , priority = {3} where userid = {1} and  queuenameid= {0}", id2, id1, mode, callcrit);

        VGglobal.global_log_to_file("admin", executestring, 2366, 4);

        try
        {
            // Any panel type other than 3 or 4 leaves the command empty, and only the "no action"
            // log line below is written.
            if (executestring != string.Empty)
            {
                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand(executestring, con))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();

                    }
                }
            }
            else
            {
                VGglobal.global_log_to_file("admin", string.Format("add_in_doublepanel {0}-{1}-{2}, no action done", paneltype, id1, id2), 2288, 0);
            }

        }
        catch (System.Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in add_in_doublepanel executestring {0} error {1}", executestring, ex.Message), 2288, 0);
        }
    }

    /// <summary>
    /// Stamps the session with the current activity time as whole seconds since a fixed UTC
    /// reference instant.
    /// </summary>
    [WebMethod]
    public static void something_done()
    {
        // The int cast truncates fractional seconds; the span stays well inside int range for
        // decades after the reference.
        TimeSpan diff = DateTime.UtcNow - new DateTime(2017, 1, 1);
        int lastseconds = (int)diff.TotalSeconds;
        // Stored as a string under the session key "Secondslast", so readers must convert it back
        // to a number.
        System.Web.HttpContext.Current.Session["Secondslast"] = Convert.ToString(lastseconds);
        VGglobal.global_log_to_file("admin", string.Format("setting session to {0}", lastseconds), 2288, 4);
    } //something_done

    /// <summary>
    /// Lists the swyxuserid values of one group, tagged with the panel type so the page can tell
    /// which panel the answer belongs to. There is no try/catch, so a database error propagates to
    /// the caller of the web method.
    /// </summary>
    [WebMethod]
    public static string swyxgroupmembers(int groupnr, int paneltype)
    {
        string marked = "";

        VGglobal.global_log_to_file("admin", string.Format("Getting groupnumbers for {0}", groupnr), 32288, 4);

        string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");

        using (SqlConnection con = new SqlConnection(connectionstring))
        {
            con.Open();
            string sql = string.Format("select swyxuserid from  dbo.svg_ta_swyxgroupmembers where swyxgroupid = {0}", groupnr);


            using (SqlCommand cmd = new SqlCommand(sql, con))
            {
                cmd.CommandType = CommandType.Text;
                SqlDataReader dr = cmd.ExecuteReader();

                // The first row starts the result with the panel type, and later rows only append.
                if (dr.Read())
                {
                    if (!dr.IsDBNull(0))
                    {
                        // Example: paneltype 3 with rows 12 and 45 gives "3X12YX45Y"; each id sits
                        // between an X and a Y, and NULL ids are skipped.
                        marked = Convert.ToString(paneltype) + "X" + dr.GetInt32(0) + "Y";
                    }
                    while (dr.Read())
                    {
                        if (!dr.IsDBNull(0))
                        {
                            marked = marked + "X" + dr.GetInt32(0) + "Y";
                        }
                    }
                    while (dr.Read())
                    {
                    }
                }
                else
                {
                    // No rows yields just the panel type plus "X", e.g. "3X", so the page still
                    // learns which panel to clear.
                    marked = Convert.ToString(paneltype) + "X";
                }
                dr.Close();
            }
        }
        return marked;

    } //swyxgroupmembers

    /// <summary>
    /// Returns the localized text number nr, logging both the request and the resolved text.
    /// </summary>
    [WebMethod]
    public static string create_error_message(long nr)
    {
        string tekst = string.Empty;

        VGglobal.global_log_to_file("admin", string.Format("[WebMethod] create_error_message for text {0}", nr), 1000, 4);
        tekst = get_tekst_static(nr);
        VGglobal.global_log_to_file("admin", string.Format("[WebMethod] create_error_message for text {0}: {1}", nr, tekst), 1000, 4);
        return tekst;
    } //create_error

    /// <summary>
    /// Same lookup and logging as create_error_message, under its own log label.
    /// </summary>
    [WebMethod]
    public static string create_strat_message(long nr)
    {
        string tekst = string.Empty;

        VGglobal.global_log_to_file("admin", string.Format("[WebMethod] create_strat_message for text {0}", nr), 1000, 4);
        tekst = get_tekst_static(nr);
        VGglobal.global_log_to_file("admin", string.Format("[WebMethod] create_strat_message for text {0}: {1}", nr, tekst), 1000, 4);
        return tekst;
    } //create_strat_message

    /// <summary>
    /// Looks up text nr and fills its "{0}" placeholder with inject.
    /// </summary>
    [WebMethod]
    public static string create_error_message_par(long nr, string inject)
    {
        string tekst = string.Empty;

        VGglobal.global_log_to_file("admin", string.Format("[WebMethod] create_error_message_par for text {0} with inject {1}", nr, inject), 1000, 4);
        // Replace substitutes every literal "{0}": a text "Queue {0} exists" with inject "Sales"
        // becomes "Queue Sales exists". A text without the placeholder is returned unchanged.
        tekst = get_tekst_static(nr).Replace("{0}", inject);
        VGglobal.global_log_to_file("admin", string.Format("[WebMethod] create_error_message_par for text {0}: {1}", nr, tekst), 1000, 4);
        return tekst;
    } //create_error_message_par
    /// <summary>
    /// Plain lookup without the logging the other message methods do.
    /// </summary>
    [WebMethod]
    public static string create_save_message(long nr)
    {
        return get_tekst_static(nr);
    } //create_save

    /// <summary>
    /// Resolves a text number to a string in the user's language; every path that ends in a table
    /// lookup reads the english or deutsch table indexed by nr.
    /// </summary>
    private static string get_tekst_static(long nr)
    {
        string tekst = string.Empty;


        // Numbers above MAX_TEXT never touch the tables and get a "no text" placeholder instead;
        // nr equal to MAX_TEXT still takes the lookup path.
        if (nr > MAX_TEXT)
        {
            // The Dutch placeholder is kept only if get_language throws; otherwise the switch
            // replaces it.
            tekst = "Geen tekst";
            try
            {
                switch (get_language())
                {
                    case (int)national_language.english:
                        tekst = "No text";
                        break;
                    case (int)national_language.deutsch:
                        tekst = "Keine text";
                        break;
                    default:
                        tekst = "No text";
                        break;
                }
                return tekst;
            }
            catch (System.Exception)
            {
                return tekst;
            }
        }
        else
        {
            try
            {
                // Only English selects the english table; German and every other language value
                // read the deutsch table.
                switch (get_language())
                {
                    case (int)national_language.english:
                        return english[nr];
                    case (int)national_language.deutsch:
                        return deutsch[nr];
                    default:
                        return deutsch[nr];
                }


            }
            catch (System.Exception)
            {
                // If the language lookup or the indexing throws, the deutsch table is tried again,
                // and an exception from this retry propagates.
                return deutsch[nr];
            }
        }
    } //get_tekst

    /// <summary>
    /// Same result format as swyxgroupmembers, but for the members of a queue, translated from
    /// internal userid to swyxuserid.
    /// </summary>
    [WebMethod]
    public static string queuemembersswyxuserid(int queuenameid, int paneltype)
    {
        string marked = "";

        VGglobal.global_log_to_file("admin", string.Format(" queuemembersswyxuserid: Getting queuemembers for {0}", queuenameid), 32288, 4);
        // Errors are caught and logged, so the method then returns whatever was built so far: ""
        // if the failure came before the first row, or a partial list.
        try
        {
            // query from users is inner join with queues table

            string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                con.Open();
                // The inner join drops queue members with no matching svg_ta_users row, so they
                // never appear in the result.
                string sql = string.Format("select swyxuserid from  svg_ta_queuemembers inner join svg_ta_users on svg_ta_queuemembers.userid = svg_ta_users.userid where queuenameid = {0}", queuenameid);


                using (SqlCommand cmd = new SqlCommand(sql, con))
                {
                    cmd.CommandType = CommandType.Text;
                    SqlDataReader dr = cmd.ExecuteReader();

                    if (dr.Read())
                    {
                        if (!dr.IsDBNull(0))
                        {
                            marked = Convert.ToString(paneltype) + "X" + dr.GetInt32(0) + "Y";
                        }
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                marked = marked + "X" + dr.GetInt32(0) + "Y";
                            }
                        }
                        while (dr.Read())
                        {
                        }
                    }
                    else
                    {
                        // An empty queue returns only the panel type and "X", e.g. "4X".
                        marked = Convert.ToString(paneltype) + "X";
                    }
                    dr.Close();
                }
            }

        }
        catch (System.Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in  queuemembersswyxuserid: {0}", ex.Message), 2288, 4);
        }



        // Example: paneltype 4 with swyxuserids 101 and 205 returns "4X101YX205Y".
        return marked;

    } //queuemembersswyxuserid

    /// <summary>
    /// Maps a swyxuserid to the internal userid, returning 0 when there is none. The caller owns
    /// the connection and must pass it already open.
    /// </summary>
    public static int check_user_already_in_usertabele(SqlConnection con, int curswyxuserid)
    {
        VGglobal.global_log_to_file("admin", "check_user_already_in_usertabele", 555, 4);
        int curuserid = 0;
        string executestring = string.Empty;
        try
        {
            executestring = string.Format("SELECT isnull(userid, 0) from svg_ta_users where swyxuserid = {0}", curswyxuserid);
            VGglobal.global_log_to_file("admin", executestring, 555, 4);

            using (SqlCommand cmd = new SqlCommand(executestring, con))
            {
                // ExecuteScalar reads the first column of the first row. When no row matches it
                // returns null, and Convert.ToInt32(null) is 0; isnull turns a NULL userid into 0
                // as well.
                curuserid = Convert.ToInt32(cmd.ExecuteScalar());
            }
        }
        catch (System.Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in sql {0}", ex.Message), 1043, 0);
        }
        // 0 also comes back after a logged SQL error, so callers cannot tell "not found" from
        // "query failed".
        return curuserid;
    } //check_user_already_in_usertabele

    #endregion

    #region Objects


    /// <summary>
    /// Creates a telephony user named after a queue and reports the new user id through curuserid.
    /// Returns 0 on success; -1 if the feature profile lookup fails; -2 if none of the three
    /// profiles exists; -4 for a duplicate name; -6 for any other exception.
    /// </summary>
    private static int create_swyx_queueuser_static(SWConfigDataClientLib.LibManager libManager, string queuename, ref string errormessage, ref int curuserid)
    {
        // startline is a progress marker updated before each step, so the error log shows how far
        // creation got before an exception.
        int startline = 1000;
        int returnvalue = 0;

        // Reset first, so every failure path leaves the caller with curuserid 0.
        curuserid = 0;

        try
        {
            startline = 1001;
            // Without a supplied manager, one is built for REST authentication from the registry
            // base URL and the username and password held in the session. This path needs a live
            // HttpContext session.
            if (libManager == null)
            {
                startline = 1002;
                libManager = new SWConfigDataClientLib.LibManager();
                startline = 1003;
                libManager.AuthenticationMode = (SWConfigDataClientLib.SProxyObject.AuthenticationMode)VGglobal.authenticationmode.authentication_restapi_swyx;
                startline = 1004;
                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                startline = 1005;
                libManager.Username = Convert.ToString(System.Web.HttpContext.Current.Session["username"]);
                startline = 1006;
                libManager.Password = Convert.ToString(System.Web.HttpContext.Current.Session["password"]);
                startline = 1007;
            }
            startline = 1008;
            // Location, admin profile and access profile come from the server's global
            // configuration; a missing "AllCallsId" entry yields -1 as the access profile.
            SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems gci = libManager.GetGlobalConfigItems();
            startline = 1009;
            UserEnum swxuserenum = libManager.GetUserEnum();
            startline = 1010;
            UserEntry newswxuserentry = new UserEntry();
            startline = 1011;
            newswxuserentry.SetDefaultValues();
            startline = 1012;
            newswxuserentry.Name = queuename;

            startline = 1013;
            newswxuserentry.ShortName = "visgroup";
            startline = 1014;
            newswxuserentry.LocationID = gci.DefautLocationID;
            startline = 1015;
            newswxuserentry.AdminProfileID = gci.DefaultAdminProfileID;
            startline = 1016;
            newswxuserentry.ProfileID = gci.ReadGlobalConfigIntItem("Setup", "AccessProfile", "AllCallsId", -1);
            startline = 1017;
            int Smartgroupstandardprofileid = 0;
            startline = 1018;
            int Smartgroupenhancedprofileid = 0;
            startline = 1019;
            int Profileiddeactivated = 0;
            // A negative result from the profile lookup aborts before anything is created, passing
            // on the error message it filled in.
            if (GetSmartGroupFeatureProfileIDs(libManager, ref Smartgroupstandardprofileid, ref Smartgroupenhancedprofileid, ref Profileiddeactivated, ref errormessage) < 0)
            {
                VGglobal.global_log_to_file("admin", string.Format("GetSmartGroupFeatureProfileIDs for queuename {0} returned {1}", queuename, errormessage), 72, 0);
                return -1;
            }
            startline = 1020;
            if (Smartgroupstandardprofileid == 0 && Smartgroupenhancedprofileid == 0 && Profileiddeactivated == 0)
            {
                startline = 1080;
                errormessage = string.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\"");
                startline = 1081;
                VGglobal.global_log_to_file("admin", string.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\" for queuename {0}", queuename), 72, 0);
                startline = 1082;
                return -2;
            }
            else if (Smartgroupenhancedprofileid != 0)
            {
                // Profile priority is enhanced, then standard, then deactivated; e.g. standard 5
                // and enhanced 9 picks 9.
                startline = 1083;
                newswxuserentry.FeatureProfileID = Smartgroupenhancedprofileid;
                startline = 1084;
            }
            else if (Smartgroupstandardprofileid != 0)
            {
                startline = 1085;
                newswxuserentry.FeatureProfileID = Smartgroupstandardprofileid;
            }
            else
            {
                startline = 1085;
                newswxuserentry.FeatureProfileID = Profileiddeactivated;
            }
            startline = 1021;
            // All login routes are switched off and the account is locked, so it exists only as a
            // queue target and cannot be used to sign in.
            newswxuserentry.IpPbxLoginAllowed = false;
            startline = 1022;
            newswxuserentry.AutoLogin = false;
            startline = 1023;
            newswxuserentry.MobileExtensionEnabled = false;
            startline = 1024;
            newswxuserentry.SIPLoginAllowed = false;
            startline = 1025;
            newswxuserentry.WindowsLoginAllowed = false;
            startline = 1026;
            newswxuserentry.H323LoginAllowed = false;
            startline = 10260;
            newswxuserentry.Locked = true;
            startline = 10261;
            newswxuserentry.CodecG729 = true;
            startline = 1027;
            newswxuserentry.CodecT38 = false;
            startline = 1028;
            newswxuserentry.CodecTransparent = true;
            startline = 1029;
            newswxuserentry.Comment = "Automatically created VisualGroups account";

            // Nothing reaches the server until Update; the entry is only added to the local
            // collection first.
            swxuserenum.PrimaryCollection.Add(newswxuserentry);
            startline = 1030;
            swxuserenum.Update();
            startline = 1031;
            // A UserID still at -1 after Update is treated as "already existing" and gives -4.
            if (newswxuserentry.UserID == -1)
            {
                startline = 1032;
                VGglobal.global_log_to_file("admin", string.Format("Error creating user {0}, already existing, -1.", queuename), 81, 0);
                startline = 1033;
                returnvalue = -4;
            }
            else
            {
                startline = 1034;
                curuserid = newswxuserentry.UserID;
                startline = 1035;
                VGglobal.global_log_to_file("admin", string.Format("User created {0}, new userid: {1}.", queuename, curuserid), 81, 4);
                startline = 1036;
                // The return codes of uploadfiles and uploadsoundfiles are overwritten by the 0
                // below, so a created user always returns 0 whatever the uploads report.
                returnvalue = uploadfiles(libManager, newswxuserentry.UserID, ref errormessage, false);
                startline = 1037;
                returnvalue = uploadsoundfiles(libManager, curuserid);
                returnvalue = 0;
            }
        }
        catch (System.Exception ex)
        {
            errormessage = string.Format("Error in create_swyx_queueuser {0}.", ex.Message);
            VGglobal.global_log_to_file("admin", string.Format("{2} Error in create user {1}: {0}", ex.Message, queuename, startline), 82, 0);
            // A failure whose message contains "name not unique" maps to the duplicate code -4,
            // matching the UserID check above; anything else is -6.
            if (ex.Message.IndexOf("name not unique") >= 0)
                returnvalue = -4;
            else
                returnvalue = -6;

        }
        VGglobal.global_log_to_file("admin", string.Format("Returning from create_swyx_queueuser: {0}", returnvalue), 83, 4);
        return returnvalue;

    } //Create_swyx_queueuser

    /// <summary>
    /// Inserts a report definition when reportid is below 1 and updates it otherwise. Returns
    /// "0:&lt;reportid&gt;:&lt;text 100&gt;" on success or "-1:Error in add_or_save_report" on any
    /// error.
    /// </summary>
    [WebMethod]
    public static string add_or_save_report(int reportid, string reportname, int interval_in_minutes, int language, 
                                            int frequencytype, int frequencydaysofweek, 
                                            string starthours, string endhours, string executiontime,
                                            string torecipients, string ccrecipients, string bccrecipients, bool userstatistics)
    {
        int startHH = 0;
        int startMM = 0;
        int endHH = 0;
        int endMM = 0;
        int execHH = 0;
        int execMM = 0;
        int smtpconfigurationid = 0;

        DateTime thedate = DateTime.Now;
        string executestring = string.Empty;
        string executestring2 = string.Empty;
        string connectionstring = string.Empty;
        try
        {
            // log entry
            string logmessage = string.Format("add_or_save_report: {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11}",
                                                       reportid, reportname, language, frequencytype, frequencydaysofweek, starthours, 
                                                       endhours, executiontime, torecipients, ccrecipients, bccrecipients, userstatistics);
            VGglobal.global_log_to_file("admin", logmessage, 10010, 4);

            // analyse_time_onscreen_static splits the screen time text into hour and minute
            // through its ref arguments.
            analyse_time_onscreen_static(starthours.Trim(), ref startHH, ref startMM);
            analyse_time_onscreen_static(endhours.Trim(), ref endHH, ref endMM);
            // Only frequency type 0 uses the entered execution time; every other type gets a fixed
            // 00:05.
            if (frequencytype == 0) analyse_time_onscreen_static(executiontime.Trim(), ref execHH, ref execMM);
            else
            {
                execHH = 0;
                execMM = 5;
            }

            connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                con.Open();

                // An insert first needs the SMTP configuration id; the update branch never changes
                // smtpconfigurationid.
                if (reportid < 1)
                {
                    bool newconfig = false;
                    smtpconfigurationid = get_smtpsconfigurationid_static(con, ref newconfig);
                    executestring = "insert into dbo.svg_ta_reportdefinitions ([name], [language], [frequencytype], [frequencydaysofweek], [starttime_officehours], [endtime_officehours], [interval_in_minutes], [frequencyexecutiontime], [torecipients], [smtpconfigurationid], [userstatistics]";
                    // Times are stored on today's date: startHH 8 and startMM 30 format as
                    // "<year>-<MM>-<dd>T08:30:00". Single quotes in the free-text fields are
                    // doubled before quoting; the bool userstatistics formats as 'True' or
                    // 'False'.
                    executestring2 = string.Format("Values ('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}' , '{9}', '{10}'",
                                                   reportname.Trim().Replace("'", "''"), language, frequencytype, frequencydaysofweek,
                                                   string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", thedate.Year, thedate.Month, thedate.Day, startHH, startMM, 0),
                                                   string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", thedate.Year, thedate.Month, thedate.Day, endHH, endMM, 0),
                                                   interval_in_minutes,
                                                   string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", thedate.Year, thedate.Month, thedate.Day, execHH, execMM, 0),
                                                   torecipients.Trim().Replace("'", "''"), smtpconfigurationid, userstatistics);

                    // The cc and bcc columns are appended only when non-blank, so a blank value
                    // leaves them at their column default.
                    if (ccrecipients.Trim().Length > 0)
                    {
                        executestring += ", [ccrecipients]";
                        executestring2 += string.Format(", '{0}'", ccrecipients.Trim().Replace("'", "''"));
                    }
                    if (bccrecipients.Trim().Length > 0)
                    {
                        executestring += ", [bccrecipients]";
                        executestring2 += string.Format(", '{0}'", bccrecipients.Trim().Replace("'", "''"));
                    }

                    executestring += ") " + executestring2 + ")";
                }
                else
                {
                    executestring = string.Format("update dbo.svg_ta_reportdefinitions set [name] = '{0}', [language] = '{1}',  [frequencytype] = '{2}', [frequencydaysofweek] = '{3}', [starttime_officehours] = '{4}', [endtime_officehours] = '{5}', [interval_in_minutes] = '{6}', [frequencyexecutiontime] = '{7}', [torecipients] = '{8}', [userstatistics] = '{9}'", 
                                                   reportname.Trim().Replace("'", "''"), language, frequencytype, frequencydaysofweek,
                                                   string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", thedate.Year, thedate.Month, thedate.Day, startHH, startMM, 0),
                                                   string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", thedate.Year, thedate.Month, thedate.Day, endHH, endMM, 0),
                                                   interval_in_minutes,
                                                   string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", thedate.Year, thedate.Month, thedate.Day, execHH, execMM, 0),
                                                   torecipients.Trim().Replace("'", "''"), userstatistics);

                    // On update, blank cc or bcc lists are explicitly set to NULL, clearing
                    // earlier recipients.
                    if (ccrecipients.Trim().Length > 0)
                        executestring += string.Format(", [ccrecipients] = '{0}' ", ccrecipients.Trim().Replace("'", "''"));
                    else
                        executestring += string.Format(", [ccrecipients] = NULL ");

                    if (bccrecipients.Trim().Length > 0)
                        executestring += string.Format(", [bccrecipients] = '{0}' ", bccrecipients.Trim().Replace("'", "''"));
                    else
                        executestring += string.Format(", [bccrecipients] = NULL ");

                    // The where clause is appended last because the optional cc/bcc assignments
                    // must precede it.
                    executestring += string.Format(" where [reportid] = '{0}' ", reportid);
                }
                VGglobal.global_log_to_file("admin", executestring, 7206, 4);
                using (SqlCommand cmd = new SqlCommand(executestring, con))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }

                // @@IDENTITY is read on the same still-open connection right after the insert; on
                // a new connection it would not return this insert's id.
                if (reportid < 1)
                {
                    executestring = string.Format("SELECT CAST(@@IDENTITY AS INT)");
                    VGglobal.global_log_to_file("admin", executestring, 8888, 4);

                    using (SqlCommand cmd = new SqlCommand(executestring, con))
                    {
                        reportid = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
            }
            // Callers split on ':'; example success "0:42:<text>" for new id 42.
            return string.Format("0:{0}:{1}", reportid, get_tekst_static(100));
        }
        catch (System.Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in add_or_save_report: {0}", ex.Message), 10020, 0);
            return string.Format("-1:{0}", "Error in add_or_save_report");
        }
    } //add_or_save_report

    /// <summary>
    /// Inserts a wallboard configuration when wallboardid is negative and updates that id
    /// otherwise, so 0 counts as an update. Returns "0:&lt;id&gt;:&lt;text 100&gt;" or
    /// "-1:&lt;error text&gt;".
    /// </summary>
    [WebMethod]
    public static string add_or_save_wallboard(int wallboardid, string namewallboard, string displayname, int language, int design, int refresh, 
                                               int waiting, int agentsbusy, int agav, int avwa, int sele, int missed, int wallboardtype, int authorisation)
    {
        string feedback = string.Empty;
        string executestring = string.Empty;

        int recordid = wallboardid;

        try
        {

            VGglobal.global_log_to_file("admin", string.Format("12 add_or_save_wallboard {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12} {13} ",
                wallboardid, namewallboard, displayname, language, design, refresh, waiting, agentsbusy, agav, avwa, sele, missed, wallboardtype, authorisation), 19123, 4);

            string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection con = new SqlConnection(connectionstring))
            {
                con.Open();

                // Each of the six parameter values is wrapped in the quote character chosen next
                // to it: -9999 gets spaces and goes in as a bare number, e.g. waiting -9999 gives
                // " -9999 " and waiting 5 gives '5'.
                if (wallboardid < 0)
                    executestring = string.Format("Insert into [dbo].[svg_ta_wallboardconfigurations]([wallboardname] ,[displayname]   ,[design]     ,[language],[refreshinseconds]     ,[waiting_parameter],[agentsbusy_parameter],[agentsavailable_parameter],[avgwaitingtime_parameter] ,[servicelevel_parameter] ,[missed_parameter], [wallboardtype], [authorisation]) values ('{0}','{1}','{2}','{3}','{4}', {6}{5}{6} , {8}{7}{8} ,  {10}{9}{10} , {12}{11}{12} , {14}{13}{14} , {16}{15}{16}, '{17}' , '{18}')",
                                                   namewallboard.Trim().Replace("'", "''"), displayname.Trim().Replace("'", "''"), design, language, refresh, waiting, waiting == -9999 ? " " : "'",  agentsbusy, agentsbusy == -9999 ? " " : "'", agav, agav == -9999 ? " " : "'", avwa, avwa == -9999 ? " " : "'", sele, sele == -9999 ? " " : "'", missed, missed == -9999 ? " " : "'", wallboardtype, authorisation);
                else
                    executestring = string.Format("Update [dbo].[svg_ta_wallboardconfigurations] set [wallboardname] = '{0}' ,[displayname] = '{1}'  ,[design]   = '{2}'  ,[language] = '{3}',[refreshinseconds]  = '{4}'   , [waiting_parameter]= {6}{5}{6} ,[agentsbusy_parameter]= {8}{7}{8} , [agentsavailable_parameter]= {10}{9}{10} , [avgwaitingtime_parameter] = {12}{11}{12} ,[servicelevel_parameter] = {14}{13}{14} ,[missed_parameter]= {16}{15}{16} , wallboardtype = '{17}' , authorisation = '{18}' where wallboardid = {19}",
                                                  namewallboard.Trim().Replace("'", "''"), displayname.Trim().Replace("'", "''"), design, language, refresh, waiting, waiting == -9999 ? " " : "'", agentsbusy, agentsbusy == -9999 ? " " : "'", agav, agav == -9999 ? " " : "'", avwa, avwa == -9999 ? " " : "'", sele, sele == -9999 ? " " : "'", missed, missed == -9999 ? " " : "'", wallboardtype, authorisation, wallboardid);


                VGglobal.global_log_to_file("admin", executestring, 953, 4);
                using (SqlCommand cmd = new SqlCommand(executestring, con))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }

                // For an insert, the new identity replaces recordid before the result is built.
                if (wallboardid < 0)
                {
                    executestring = string.Format("SELECT CAST(@@IDENTITY AS INT)");
                    VGglobal.global_log_to_file("admin", executestring, 8888, 4);

                    using (SqlCommand cmd = new SqlCommand(executestring, con))
                    {
                        recordid = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
            }

            // recordid is the passed id for updates and the new identity for inserts.
            return string.Format("0:{0}:{1}", recordid, get_tekst_static(100));
        }
        catch (System.Exception ex)
        {
            string feedback1 = string.Format("Error in  add_or_save_wallboard for recordid {0}  error: {1}", recordid, ex.Message);
            VGglobal.global_log_to_file("admin", feedback1, 11041, 0);
            // recordid in the error text is still the passed id if the failure came before the
            // identity was read.
            return string.Format("-1:{0}", feedback1);

        }
    } // add_or_save_wallboard

    #endregion Objects 
} //class admin
