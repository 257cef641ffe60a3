/*
 * Server-side web methods of the admin page that store call-queue, call-category and
 * report-request rows in a SQL Server database, with helpers for registry reads, time parsing and
 * SMTP settings. add_or_save_queue first creates or renames a user in the configuration service
 * reached through SWConfigDataClientLib. It then inserts, reactivates or updates the matching
 * svg_ta_queuenames row, and finally records the new queue id in that service's global
 * configuration. Service calls sign in with the username and password held in the ASP.NET session,
 * and queue rights come from the session's queuecreator value. Each database method opens its own
 * connection from the registry connection string and answers the page with colon-separated status
 * strings or JSON text.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;


using System.Globalization; // datetime functions


using Microsoft.Win32;
using SWConfigDataClientLib;
using SWConfigDataClientLib.Proxies.GlobalConfig;




using SWConfigDataClientLib.Proxies.Users;



public partial class adminvg : System.Web.UI.Page
{
    //local variables for sessionvars
    

    [System.Web.Services.WebMethod]
    public static string add_or_save_queue(int queuenameid, string queuename, int waitingtime, string waitingtimenumber, string forwardnoagentnumber
        , int wrapuptime, int language, int ringtime, bool allowuserchanges, string holdmusic, int callstrategy, int lastusermode
        , int callwithinseconds, int callwaitingforuser, int offercallback
          ,  int callvalidminseconds, int categorizemode, int announcemode)
    {    
        // Saves one queue and answers "0:id:text" on success or "-1:text" on failure. A negative
        // queuenameid means a new queue: a service user is created first and its id is stored in
        // the row. A positive id renames the row's existing service user and then updates the row.
        // The optional settings waitingtimenumber, forwardnoagentnumber and holdmusic are written
        // as SQL NULL when they are empty after trimming.
        string queriestring = string.Empty;
        string errormessage = string.Empty;
        string sql = string.Empty;
        bool bupdateafterinsert = false;

        int userid = 0;
        // Starts as the incoming id, so an update returns that same id; it is replaced only for a
        // new or reactivated queue.
        int returnvalue = queuenameid;
        string serviceusername = string.Empty;
        string servicepassword = string.Empty;
        bool new_queue;
        // new_queue treats 0 as new, while the branch below tests for a strictly negative id, so
        // an id of 0 takes the rename path, then the inactive-name lookup and the insert, and
        // comes back as 0.
        if (queuenameid <= 0) new_queue = true; else new_queue = false;
       
        try
        {

            // Logs every argument except lastusermode, callwithinseconds and callwaitingforuser.
            VGglobal.global_log_to_file("admin", string.Format("12 add_or_save_queue {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12} {13} {14}", queuenameid, queuename, waitingtime, waitingtimenumber, forwardnoagentnumber, wrapuptime , language, ringtime, allowuserchanges, holdmusic, callstrategy, offercallback, callvalidminseconds, categorizemode, announcemode), 19123, (long)VGglobal.LoggingLevel.Debug);

            string connectionString = VGglobal.get_registry_generalconnectionstring("admin");
            // check whether this queuename does not exist yet ...
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                // One open connection serves every query below; the identity lookup after the
                // insert relies on running in the same session as the insert.
                con.Open();
                //either add or update ...

                int success;
                // New queue: create the service user under the trimmed name; userid receives the
                // created user's id through the ref argument.
                if (queuenameid < 0)
                {
                    // create a queueuser
                    if (VGglobal.get_registry_swyxapiuserdomain("admin", true) == string.Empty)
                        success = adminvg.create_swyx_queueuser_static(null, queuename.Trim(), ref errormessage, ref userid);
                    else
                    {
                        serviceusername = System.Convert.ToString(HttpContext.Current.Session["username"]);
                        servicepassword = System.Convert.ToString(HttpContext.Current.Session["password"]);
                        success = create_swyx_queueuser_static(null, queuename.Trim(), ref errormessage, ref userid);

                    }





                    // Only -4 and -6 return at once, each with its own localised text, and text
                    // 258 gets the queue name put in place of {0}. Any other negative result skips
                    // the database write below and is answered later as "-1:" plus errormessage.
                    if (success < 0)
                    {
                        VGglobal.global_log_to_file("admin", string.Format("create_swyx_user returned error {0} : message {1}", success , errormessage), 239, (long)VGglobal.LoggingLevel.Debug);
                        if (success == -4)
                            return string.Format("-1:{0}", get_tekst_static(258).Replace("{0}", queuename.Trim()));

                        if (success == -6)
                            return string.Format("-1:{0}", get_tekst_static(259));

                    }
                }
                else
                {
                    // find userid from queuename...
                    sql = string.Format("SELECT swyxuserid from svg_ta_queuenames where queuenameid = {0} ", queuenameid);
                    VGglobal.global_log_to_file("admin", sql, 8888, (long)VGglobal.LoggingLevel.Debug);

                    using (SqlCommand command = new SqlCommand(sql, con))
                    {
                        // With no matching row ExecuteScalar returns null, which Convert.ToInt32
                        // turns into 0.
                        userid =  System.Convert.ToInt32(command.ExecuteScalar());
                        VGglobal.global_log_to_file("admin", string.Format("Found swyxuserid {0}", userid), 239, (long)VGglobal.LoggingLevel.Debug);
                    }

                    int queuecreator = 0;
                    try
                    {
                        // A missing session value converts to 0; a value that cannot be converted
                        // is logged and also treated as 0.
                        queuecreator = System.Convert.ToInt32(HttpContext.Current.Session["queuecreator"]);
                    }
                    catch (Exception ex)
                    {
                        VGglobal.global_log_to_file("admin", string.Format("Error defining rights to create queue {0}", ex.Message), 733, (long)VGglobal.LoggingLevel.Errors);
                        queuecreator = 0;


                    } // unspecified => viewer...

                    // Session values -1 and -2 skip the rename and count as success; any other
                    // value, 0 included, renames the service user to the new queue name.
                    if (queuecreator != -1 && queuecreator != -2) //only in cds when rights are not global 
                        success = adminvg.swyx_currentqueueuser_newname_static(null, queuename.Trim(), ref errormessage, userid);
                    else
                        success = 0; //nothing to change ...

                    VGglobal.global_log_to_file("admin", string.Format("swyx_currentqueueuser_newname_static returned {0} message {1}", success,errormessage), 8888, (long)VGglobal.LoggingLevel.Debug);

                    // As for a new queue, -4 and -6 stop here. Other negative results fall
                    // through, and because queuenameid is positive the row is still updated.
                    if (success < 0)
                    {
                        if (success == -4)
                            return string.Format("-1:{0}", get_tekst_static(258).Replace("{0}", queuename.Trim()));

                        if (success == -6)
                            return string.Format("-1:{0}", get_tekst_static(259));

                    }

                }

                // For a new queue the row is written only when the service user was created with
                // result 0; for an existing queue it is written once the checks above have passed.
                if (success == 0 || queuenameid > 0)
                {
                    int numexisting = 0;
                    // check whether there is a queuename with the same name in svg_ta_queuenames but  not  active...
                    if (new_queue)
                    {
                        // Before inserting, look for a deactivated row with the same name, with
                        // quotes doubled for the SQL literal. Exactly one match is reused: its id
                        // replaces queuenameid, and that row is updated and reactivated instead of
                        // a new one being inserted. Zero matches or several matches lead to a
                        // fresh insert.
                        sql = string.Format("SELECT count(*) from svg_ta_queuenames where queuename = '{0}' and active = 0 ", queuename.Trim().Replace("'", "''"));
                        VGglobal.global_log_to_file("admin", sql, 8888, (long)VGglobal.LoggingLevel.Debug);

                        using (SqlCommand command = new SqlCommand(sql, con))
                        {
                            numexisting = System.Convert.ToInt32(command.ExecuteScalar());




                        }


                        if (numexisting == 1)
                        {
                            sql = string.Format("SELECT queuenameid from svg_ta_queuenames where queuename = '{0}' and active = 0 ", queuename.Trim().Replace("'", "''"));
                            VGglobal.global_log_to_file("admin", sql, 8888, (long)VGglobal.LoggingLevel.Debug);

                            using (SqlCommand command = new SqlCommand(sql, con))
                            {
                                queuenameid = System.Convert.ToInt32(command.ExecuteScalar());
                                // Marks the reactivation path, so the update below also stores the
                                // new service user id and the reused id is what gets returned.
                                bupdateafterinsert = true;
                            }



                        }


                    }

                    // Insert for a new queue. Placeholders {7}, {8} and {12} hold either a quote
                    // or nothing, so an empty optional value becomes the bare word NULL and a
                    // filled one a quoted literal: waitingtimenumber "" gives NULL, "123" gives
                    // '123'. startcategorize gets getdate() when categorizemode is 1 and NULL
                    // otherwise; {22} is empty either way.
                    if (queuenameid < 1) //no need to do this when it comes from inactive but used ... 
                        sql = string.Format("Insert into svg_ta_queuenames ([queuename] ,[swyxuserid],[maxwaitingtime], [maxwaitingtimenumber]" +
                        ",[forward_nousernumber],[wrapuptime],[language], [ringtime], [allowuserstochangepreferences], [holdmusic], [callstrategy]," +
                        "[lastusermode],[lastusercallwithinseconds],[lastuserwaitforuserseconds], [offercallback], [callvalidminseconds], [categorizemode] ," +
                        "[rangmodeannouncement], [startcategorize]" +



                        ") values ('{0}','{1}','{2}',{7}{3}{7},{8}{4}{8},'{5}','{6}','{9}', '{10}',{12}{11}{12}, '{13}', '{14}', '{15}', '{16}', '{17}', '{18}', '{19}', '{20}', {22}{21}{22})",
                        queuename.Trim().Replace("'", "''"), userid, waitingtime, waitingtimenumber.Trim().Length > 0 ? waitingtimenumber.Trim().Replace("'", "''") : "NULL", forwardnoagentnumber.Trim().Length > 0 ? forwardnoagentnumber.Trim().Replace("'", "''") : "NULL", wrapuptime, language,
                        waitingtimenumber.Trim().Length > 0 ? "'" : "", forwardnoagentnumber.Trim().Length > 0 ? "'" : "", ringtime, allowuserchanges ? 1 : 0
                        , holdmusic.Trim().Length > 0 ? holdmusic.Trim().Replace("'", "''") : "NULL", holdmusic.Trim().Length > 0 ? "'" : "", callstrategy, lastusermode, callwithinseconds, callwaitingforuser, offercallback
                        , callvalidminseconds, categorizemode, announcemode, categorizemode == 1 ? "getdate()" : "NULL", categorizemode == 1 ? "" : "");
                    else
                        if (bupdateafterinsert) // update after insert 
                        sql = string.Format("update svg_ta_queuenames set [queuename] = '{0}' ,[maxwaitingtime] = '{1}',[maxwaitingtimenumber] = {8}{2}{8} ,[forward_nousernumber] = {9}{3}{9} ," +
                        "[wrapuptime] = '{4}' ,[language] = '{5}', active = '1' , [swyxuserid] = {7}, [ringtime] = '{10}', [allowuserstochangepreferences]= '{11}' " +
                        ", [holdmusic] = {13}{12}{13} , [callstrategy] = '{14}' , [lastusermode] = '{15}' , [lastusercallwithinseconds]  = '{16}', [lastuserwaitforuserseconds] = '{17}' " +
                        ", [offercallback] ='{18}'  , [callvalidminseconds] ='{19}', [categorizemode] ='{20}' ,[rangmodeannouncement] ='{21}' , [startcategorize] = case when categorizemode = 0 and {22} then getdate() else [startcategorize] end where queuenameid = {6} ",
                        queuename.Trim().Replace("'", "''"), waitingtime, waitingtimenumber.Trim().Length > 0 ? waitingtimenumber.Trim().Replace("'", "''") : "NULL", forwardnoagentnumber.Trim().Length > 0 ? forwardnoagentnumber.Trim().Replace("'", "''") : "NULL", wrapuptime,
                        language, queuenameid, userid, waitingtimenumber.Trim().Length > 0 ? "'" : "", forwardnoagentnumber.Trim().Length > 0 ? "'" : ""
                        , ringtime, allowuserchanges ? 1 : 0, holdmusic.Trim().Length > 0 ? holdmusic.Trim().Replace("'", "''") : "NULL"
                        , holdmusic.Trim().Length > 0 ? "'" : "", callstrategy, lastusermode, callwithinseconds, callwaitingforuser, offercallback
                        , callvalidminseconds, categorizemode, announcemode, categorizemode == 1 ? "'true' = 'true'" : "'true'='false'");
                    else
                        sql = string.Format("update svg_ta_queuenames set [queuename] = '{0}' ,[maxwaitingtime] = '{1}',[maxwaitingtimenumber] = {7}{2}{7} ," +
                         "[forward_nousernumber] = {8}{3}{8} ,[wrapuptime] = '{4}' ,[language] = '{5}', active = '1', [ringtime] = '{9}', [allowuserstochangepreferences]= '{10}' " +
                         "  , [holdmusic] = {12}{11}{12} , [callstrategy] = '{13}' , [lastusermode] = '{14}' , [lastusercallwithinseconds]  = '{15}', [lastuserwaitforuserseconds] = '{16}', [offercallback] ='{17}'  , [callvalidminseconds] ='{18}', [categorizemode] ='{19}' ,[rangmodeannouncement] ='{20}' , [startcategorize] = case when categorizemode = 0 and {21} then getdate() else [startcategorize] end where queuenameid = {6} ",
                         queuename.Trim().Replace("'", "''"), waitingtime, waitingtimenumber.Trim().Length > 0 ? waitingtimenumber.Trim().Replace("'", "''") : "NULL", forwardnoagentnumber.Trim().Length > 0 ? forwardnoagentnumber.Trim().Replace("'", "''") : "NULL", wrapuptime,
                         language, queuenameid, waitingtimenumber.Trim().Length > 0 ? "'" : "", forwardnoagentnumber.Trim().Length > 0 ? "'" : ""
                         , ringtime, allowuserchanges ? 1 : 0, holdmusic.Trim().Length > 0 ? holdmusic.Trim().Replace("'", "''") : "NULL"
                         , holdmusic.Trim().Length > 0 ? "'" : "", callstrategy, lastusermode, callwithinseconds, callwaitingforuser, offercallback
                        , callvalidminseconds, categorizemode, announcemode, categorizemode == 1 ? "'true' = 'true'" : "'true'='false'");

                    // In both update statements the CASE reads categorizemode as it was before the
                    // SET, because SQL Server evaluates column references against the old row.
                    // startcategorize is therefore stamped with getdate() only when the stored
                    // mode was 0 and the new mode is 1, and kept otherwise. The reactivation
                    // update also sets swyxuserid; the plain update leaves it untouched; both set
                    // active to 1.
                    VGglobal.global_log_to_file("admin", sql, 953, (long)VGglobal.LoggingLevel.Debug);

                    using (SqlCommand command = new SqlCommand(sql, con))
                    {

                        command.CommandType = System.Data.CommandType.Text;
                        command.ExecuteNonQuery();

                    }

                }
                // and get its id, and return it ...
                if (queuenameid < 0 || bupdateafterinsert)
                {
                    // Reached for a new or reactivated queue. With success 0 the id comes from the
                    // reused row or from the identity just inserted, and is then written to the
                    // service's global configuration. Any other result returns "-1:" plus the
                    // service error message.
                    if (success == 0)
                    {
                        // A reactivated row keeps its existing id, so only a real insert needs the
                        // identity query.
                        if (bupdateafterinsert)
                            returnvalue = queuenameid;
                        else

                        {
                            // @@IDENTITY gives the last identity value created in this
                            // connection's session, here the row inserted above.
                            sql = string.Format("SELECT CAST(@@IDENTITY AS INT)");
                            VGglobal.global_log_to_file("admin", sql, 8888, (long)VGglobal.LoggingLevel.Debug);

                            using (SqlCommand command = new SqlCommand(sql, con))
                            {
                                returnvalue = System.Convert.ToInt32(command.ExecuteScalar());
                            }
                        }

                        // write to cds so VG knows the last created queue for this user
                        write_queuevars_to_cds_static(userid, returnvalue);

                    }
                    else return string.Format("-1:{0}", errormessage);
                }
            }


        }
        catch (Exception ex)
        {
            // Any exception from the database or the service calls is logged with the incoming id
            // and answered with text 265; rows or service users already written are not undone.
            string message = string.Format("Error in webmethod  add_or_save_queue for recordid {0}  error: {1}", queuenameid, ex.Message);
            VGglobal.global_log_to_file("admin", message, 11041, (long)VGglobal.LoggingLevel.Errors);                           
            return string.Format("-1:{0}", get_tekst_static(265));
        }

        // Success format is status 0, the queue id, then text 100; for example a new queue that
        // received id 42 answers "0:42:" followed by that text.
        return string.Format("0:{0}:{1}", returnvalue, get_tekst_static(100));
    }
    
    /// <summary>
    /// Inserts a call category when callcategoryid is below 1, otherwise renames the existing row,
    /// and answers "0:id:text" or "-1:message". Only a negative id reads back the new identity, so
    /// an id of 0 inserts a row but returns 0 as its id.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string add_or_save_callcategory(int callcategoryid, string name)
    {

        string queriestring = string.Empty;
        DateTime starttime = DateTime.Now;
        string newvar = string.Empty;
        string sql = string.Empty;

        try
        {

            string message = string.Format("add_or_save_report: {0} {1} ", callcategoryid, name);
            VGglobal.global_log_to_file("admin", message, 10010, (long)VGglobal.LoggingLevel.Debug);
            // sql briefly holds the connection string here, not a query.
            sql = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection con = new SqlConnection(sql))
            {

                con.Open();
                //either add or update ...

                if (callcategoryid < 1)
                    queriestring = string.Format("insert into dbo.svg_ta_callcategories ([name]) values ('{0}')", name.Trim().Replace("'", "''"));
                else
                    queriestring = string.Format("update dbo.svg_ta_callcategories set [name] = '{0}' where callcategoryid = {1}", name.Trim().Replace("'", "''"), callcategoryid);

                VGglobal.global_log_to_file("admin", queriestring, 7206, (long)VGglobal.LoggingLevel.Debug);
                // execute sql...


                using (SqlCommand command = new SqlCommand(queriestring, con))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.ExecuteNonQuery();

                }

                // and get its id, and return it ...
                if (callcategoryid < 0)
                {
                    // Runs on the same connection as the insert, so @@IDENTITY yields the new
                    // category's id.
                    queriestring = string.Format("SELECT CAST(@@IDENTITY AS INT)");
                    VGglobal.global_log_to_file("admin", queriestring, 8888, (long)VGglobal.LoggingLevel.Debug);

                    using (SqlCommand command = new SqlCommand(queriestring, con))
                    {
                        callcategoryid = System.Convert.ToInt32(command.ExecuteScalar());
                    }
                }

            }
           
            // An update returns the id that was passed in.
            return string.Format("0:{0}:{1}", callcategoryid, get_tekst_static(100));

        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in add_or_save_callcategory: {0}", ex.Message), 10020, (long)VGglobal.LoggingLevel.Errors);
            // Errors answer with a fixed English message rather than a localised text.
            return string.Format("-1:{0}", "Error in add_or_save_callcategory");

        }
    

    }
    /// <summary>
    /// Reads the installationpath value under the local machine registry key and returns it as
    /// text. If the key is absent, OpenSubKey returns null and the resulting exception is logged,
    /// so the caller receives an empty string; a missing value also gives an empty string through
    /// the GetValue default.
    /// </summary>
    private static string get_registry_installationpath_static()
    {

        string installationpath = string.Empty;
        try
        {

            RegistryKey lm = Registry.LocalMachine;
            RegistryKey vgkey = lm.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            object x = vgkey.GetValue("installationpath", "");
            installationpath = x.ToString();

            vgkey.Close();
            lm.Close();

        }
        catch (Exception ex)
        {
            string message = string.Format("Error in getting registryvalue installationpath error {0}", ex.Message);
            VGglobal.global_log_to_file("admin", message, 1039, (long)VGglobal.LoggingLevel.Errors);
        }
        return installationpath;

    }

    /// <summary>
    /// Renames the service user whose id is curuserid to queuename. Without a libManager it builds
    /// one from the registry web service address and the session credentials. Returns 0 when the
    /// rename succeeds or no user has that id, -4 when the error text reports a unique key
    /// violation, and -6 for any other error, with errormessage set in both error cases.
    /// </summary>
    private static int swyx_currentqueueuser_newname_static(SWConfigDataClientLib.LibManager libManager, string queuename, ref string errormessage, int curuserid)
    {

        // step records how far the setup got and is written into the error log line, so a failure
        // can be placed.
        int step = 1000;

        int functionresult = 0;

        try
        {
            step = 1001;
            if (libManager == null)
            {
                step = 1002;
                //server url must be given ...
                libManager = new SWConfigDataClientLib.LibManager();
                step = 1003;
                libManager.AuthenticationMode = SWConfigDataClientLib.LibManager.AuthenticationModeWindows;
                step = 1004;

                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                step = 1005;
                libManager.Username = System.Convert.ToString(HttpContext.Current.Session["username"]);
                step = 1006;
                libManager.Password = System.Convert.ToString(HttpContext.Current.Session["password"]);
                step = 1007;



            }
            step = 1008;
            SWConfigDataClientLib.Proxies.Users.UserEnum userEnum = (libManager.GetUserEnum());
            VGglobal.global_log_to_file("admin", string.Format("Execute for swyxusernumber: {0} to swyxname {1}", curuserid, queuename), 83, (long)VGglobal.LoggingLevel.Debug);
            // The filter limits the enumeration to that one id; each matching entry is renamed and
            // saved through Update(true).
            userEnum.ExecuteIDFilter(curuserid);
            foreach (SWConfigDataClientLib.Proxies.Users.UserEntry libUserEntry in userEnum.PrimaryCollection)
            {
                VGglobal.global_log_to_file("admin", string.Format("Updating: {0} {1} to {2}", libUserEntry.UserID, libUserEntry.Name, queuename), 83, (long)VGglobal.LoggingLevel.Debug);
                //as we found the one user that the name exists at, we don't need to test whether it is in use elswhere ... it was not the name before, so 
                // rename it ...

               
                libUserEntry.Name = queuename;
                libUserEntry.Update(true);
            }
        }

        catch (Exception ex)
        {
            errormessage = string.Format("Error in swyx_currentqueueuser_newname {0}.", ex.Message);
            VGglobal.global_log_to_file("admin", string.Format("{2} Error in swyx_currentqueueuser_newname {1}: {0}", ex.Message, queuename, step), 82, (long)VGglobal.LoggingLevel.Errors);

            if (ex.Message.IndexOf("Violation of UNIQUE KEY constraint") >= 0)
            {
                functionresult = -4; // queuename exists in swyxware 
            }
            else functionresult = -6;
        }
        VGglobal.global_log_to_file("admin", string.Format("Returning from swyx_currentqueueuser_newname: {0}", functionresult), 83, (long)VGglobal.LoggingLevel.Debug);
        return functionresult;


    }
    /// <summary>
    /// Writes two global configuration items through the service: the queue id under a per-user
    /// section named "Userid-" plus the user id, and a global URL that embeds the registry
    /// datasource. Failures are logged and swallowed, so the caller's success answer is not
    /// affected.
    /// </summary>
    private static void write_queuevars_to_cds_static(int curuserid, int curqueueid)
    {
        try
        {

            //server url must be given ...
            SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager();
            libManager.AuthenticationMode = SWConfigDataClientLib.LibManager.AuthenticationModeWindows;
            libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
            libManager.Username = System.Convert.ToString(HttpContext.Current.Session["username"]);
            libManager.Password = System.Convert.ToString(HttpContext.Current.Session["password"]);

            SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems globalConfigItems = libManager.GetGlobalConfigItems();
            globalConfigItems.WriteGlobalConfigItem("VisualGroups", "Userid-" + curuserid, "Queueid", curqueueid.ToString());
            // The datasource part is empty when the registry read in
            // getdatasourcefromregistry_static fails.
            globalConfigItems.WriteGlobalConfigItem("VisualGroups", "Global", "URL", string.Format(@"http://localhost/visualgroups/ecrvg.aspx?datasource={0}", getdatasourcefromregistry_static()));



        }
        catch (Exception ex)
        {
            string message = string.Format("Error writing to cds {0}", ex.Message, 0);
            VGglobal.global_log_to_file("admin", message, 10412, (long)VGglobal.LoggingLevel.Errors);
        }
    }

    /// <summary>
    /// Reads the datasource registry value the same way as the installation path. On failure it
    /// logs the step reached, for example 3 when the key could not be opened and vgkey is null, and
    /// returns an empty string.
    /// </summary>
    private static string getdatasourcefromregistry_static()
    {
        long step = 0;
        string queuegeneralcon = string.Empty;

        try
        {

            step = 1;
            RegistryKey lm = Registry.LocalMachine;
            step = 2;
            RegistryKey vgkey = lm.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            step = 3;
            object x = vgkey.GetValue("datasource", "");
            step = 4;
            queuegeneralcon = x.ToString();

            step = 5;
            vgkey.Close();
            step = 6;
            lm.Close();
            step = 7;

        }
        catch (Exception ex)
        {
            string message = string.Format("Error in getting registryvalue queuegeneralcon pos {0} error {1}", step, ex.Message);
            VGglobal.global_log_to_file("admin", message, 1039, (long)VGglobal.LoggingLevel.Errors);
        }
        return queuegeneralcon;

    }



    /// <summary>
    /// Lets client script write a message into the admin log at debug level.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static void log_to_file(string message)
    {
        VGglobal.global_log_to_file("admin", message, 99999, (long)VGglobal.LoggingLevel.Debug);
    }

    /// <summary>
    /// Builds the JSON list of report periods for a picker. The first entry has value -1 and text
    /// 405, followed by the periods, newest first, back to the one holding the earliest start time
    /// among the report's queues. frequencytype picks the period: 0 lists single days, 1 seven-day
    /// ranges ending on a Sunday, 4 calendar months. "count" includes the -1 entry.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string gettimeframes(int reportid)
    {
        // If an exception occurs before any list is built, this initial text is what the caller
        // receives.
        string returnvalue = string.Format("Friday 17 November 2019");
        DateTime now = DateTime.Now;
        int periodfrequency;//0: days, 1: weeks, 4: maand
        int numperiods = 1;
        string sql = string.Empty;
        VGglobal.global_log_to_file("admin", string.Format("gettimeframes for reportid {0}", reportid), 99999, (long)VGglobal.LoggingLevel.Debug);

        try
        {
            DateTime mindate;

            string connectionString = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                con.Open();
                // find the earliest queue ...
                sql = string.Format("SELECT isnull(min(starttime), dateadd(year, 2, getdate())) from svg_ta_queue where queuenameid in (select queuenameid from svg_ta_reportqueues where reportid = {0})", reportid);
                // With no queue rows for the report, ISNULL substitutes a time two years ahead,
                // and the year test below turns that into a single entry with value -2 and text
                // 406.
                VGglobal.global_log_to_file("admin", sql, 99999, (long)VGglobal.LoggingLevel.Debug);

                using (SqlCommand command = new SqlCommand(sql, con))
                {
                    mindate = System.Convert.ToDateTime(command.ExecuteScalar());

                }

                VGglobal.global_log_to_file("admin", string.Format("mindate for reportid {0} : {1}", reportid, mindate), 99999, (long)VGglobal.LoggingLevel.Debug);

                if (mindate.Year > now.Year)
                    returnvalue = string.Format("{{\"timeframes\":[{{\"text\":\"{0}\",\"value\":\"-2\"}}],\"count\":\"1\"}}", get_tekst_static(406)); // no queues yet
                else
                {

                    sql = string.Format("SELECT frequencytype  from svg_ta_reportdefinitions where reportid = {0} ", reportid);
                    VGglobal.global_log_to_file("admin", sql, 99999, (long)VGglobal.LoggingLevel.Debug);

                    using (SqlCommand command = new SqlCommand(sql, con))
                    {
                        // With no report definition row ExecuteScalar returns null and
                        // Convert.ToInt32 gives 0, so the report is listed by day.
                        periodfrequency = System.Convert.ToInt32(command.ExecuteScalar());

                    }
                    DateTime examineddate = now;
                    DateTime firstdate = now;

                    if (periodfrequency == 0) //days 
                    {
                        // Moves the time to the 12 o'clock hour of today while keeping minutes and
                        // seconds: at 15:40, AddHours(-3) gives 12:40 on the same day.
                        examineddate = now.AddHours(12 - now.Hour); // so the 'last' day is always completed , whichever time is given 
                        firstdate = examineddate;
                    }
                    if (periodfrequency == 1) // from monday to monday 
                    {
                        DateTime upper = now.AddHours(12 - now.Hour);
                        // DayOfWeek counts Sunday as 0, so the added days reach the coming Sunday:
                        // on a Wednesday (3) four days are added, on a Sunday none. firstdate is
                        // the Sunday seven days earlier, so each range runs from one Sunday to the
                        // next.
                        examineddate = upper.AddDays(Convert.ToDouble((int)now.DayOfWeek > 0 ? 7 - (int)now.DayOfWeek : 0)); // so the 'last' sunday is always completed , whichever time is given 
                        firstdate = examineddate.AddDays(-7);
                    }
                    if (periodfrequency == 4) // from first of month until last....
                    {
                        // examineddate becomes the last day of this month and firstdate its first
                        // day: in a 30-day month on day 10, 20 days are added to reach day 30,
                        // then 29 are taken off to reach day 1.
                        examineddate = now.AddHours(12 - now.Hour).AddDays(System.DateTime.DaysInMonth(now.Year, now.Month) - now.Day);
                        firstdate = examineddate.AddDays((System.DateTime.DaysInMonth(now.Year, now.Month) - 1) * -1);

                    }
                    // Opens the JSON with the -1 entry, which numperiods already counts as 1.
                    returnvalue = string.Format(@"{{""timeframes"":[{{""text"":""{0}"",""value"":""-1""}}", get_tekst_static(405));
                    // The do-while emits at least one period. It stops once the previous period's
                    // end date falls before the earliest start date, so the oldest listed period
                    // is the one holding that date.
                    do
                    {
                        numperiods++;
                        // Days appear as day-month-year without zero padding, and the same text
                        // serves as label and value.
                        if (periodfrequency == 0)
                            returnvalue += string.Format(@",{{""text"":""{0}-{1}-{2}"",""value"":""{0}-{1}-{2}""}}", firstdate.Day, firstdate.Month, firstdate.Year);
                        if (periodfrequency == 1 || periodfrequency == 4)
                            returnvalue += string.Format(@",{{""text"":""{0}-{1}-{2} - {3}-{4}-{5}"",""value"": ""{0}-{1}-{2} - {3}-{4}-{5}""}}", firstdate.Day, firstdate.Month, firstdate.Year, examineddate.Day, examineddate.Month, examineddate.Year);
                        if (periodfrequency == 0) { examineddate = examineddate.AddDays(-1); firstdate = firstdate.AddDays(-1); }
                        if (periodfrequency == 1) { examineddate = examineddate.AddDays(-7); firstdate = firstdate.AddDays(-7); }
                        if (periodfrequency == 4)
                        {
                            // Stepping a month back can land short of the month's end: AddMonths
                            // clamps day 31 to 30 in a 30-day month, and from day 30 a step into a
                            // 31-day month stays on 30. Adding DaysInMonth minus Day moves it to
                            // that month's last day in both cases, while firstdate stays on day 1.
                            examineddate = examineddate.AddMonths(-1); examineddate = examineddate.AddDays(System.DateTime.DaysInMonth(examineddate.Year, examineddate.Month) - examineddate.Day); firstdate = firstdate.AddMonths(-1);
                        }


                    } while (examineddate.Date >= mindate.Date);
                    // Closes the list with the count, for example 3 after two periods were added
                    // to the -1 entry.
                    returnvalue += string.Format(@"],""count"":""{0}""}}", numperiods);

                }
            }
            VGglobal.global_log_to_file("admin", string.Format("gettimeframes for reportid {0} -> mindate {1}", reportid, mindate), 99999, (long)VGglobal.LoggingLevel.Debug);

            VGglobal.global_log_to_file("admin", returnvalue, 99999, (long)VGglobal.LoggingLevel.Debug);
            VGglobal.global_log_to_file("admin", string.Format("gettimeframes for reportid {0} -> mindate {1}", reportid, mindate), 99999, (long)VGglobal.LoggingLevel.Debug);

        }
        catch (Exception ex)
        {
            // Errors are logged at debug level and the method still returns returnvalue, which may
            // be a partly built list.
            VGglobal.global_log_to_file("admin", string.Format("Error in gettimeframes {0}", ex.Message), 67, (long)VGglobal.LoggingLevel.Debug);
        }



        return returnvalue;
    }

    /// <summary>
    /// Queues a report run by storing the report id and the chosen period value in
    /// svg_ta_reportrequests. Answers "0:" with text 408, or "-1:" with text 409 if the insert
    /// fails. Both values go in as command parameters, and a null timevalue is stored as an empty
    /// string.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string requestreport(int reportid, string timevalue)
    {
        string sql = string.Empty;
        string returnvalue = string.Empty;

        try
        {

            string connectionString = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                con.Open();
                // insert the request ...
                sql = "insert into svg_ta_reportrequests (reportid, request) values (@reportid, @request)";
                VGglobal.global_log_to_file("admin", string.Format("requestreport: {0}", sql), 68, (long)VGglobal.LoggingLevel.Debug);
                VGglobal.global_log_to_file("admin", sql, 99999, (long)VGglobal.LoggingLevel.Debug);

                using (SqlCommand command = new SqlCommand(sql, con))
                {
                    command.Parameters.AddWithValue("@reportid", reportid);
                    command.Parameters.AddWithValue("@request", timevalue ?? string.Empty);
                    command.ExecuteNonQuery();
                }

                returnvalue = string.Format("0:{0}", get_tekst_static(408));

            }


        }
        catch (Exception ex)
        {
            returnvalue = string.Format("-1:{0}", get_tekst_static(409));
            VGglobal.global_log_to_file("admin", string.Format("Error in requestreport {0}", ex.Message), 67, (long)VGglobal.LoggingLevel.Debug);
        }



        return returnvalue;
    }

    /// <summary>
    /// Parses an on-screen time such as "2:30 pm" into a 24-hour hour and a minute. The first part
    /// is the hour, "am" or "pm" in any case adjusts it, and any other part is the minute. Returns
    /// false for an empty string or text that does not parse, and leaves selhour and selminute
    /// unchanged then.
    /// </summary>
    private static bool analyse_time_onscreen_static(string toanalyse, ref int selhour, ref int selminute)
    {
        int hour = -1;
        int minute = -1;

        try
        {
            if (toanalyse == string.Empty) return false;

            // Splits on colons and spaces; two spaces in a row give an empty part, which
            // Convert.ToInt32 rejects, so such text returns false.
            string[] onscreentime = toanalyse.Trim().Split(new char[2] { ':', ' ' });

            foreach (string valuesplitted in onscreentime)
            {
                if (hour == -1)
                    hour = Convert.ToInt32(valuesplitted);
                else
                    if (string.Compare(valuesplitted, "pm", true) == 0 || string.Compare(valuesplitted, "am", true) == 0) // am or pm 
                {
                    // pm maps 12 to 12 and 2 to 14; am maps 12 to 0 and leaves 1 to 11 as they
                    // are. Parts are read in order, so an am or pm before the hour is parsed as a
                    // number and fails.
                    if (string.Compare(valuesplitted, "pm", true) == 0) hour = hour % 12 + 12;
                    else hour = hour % 12;

                }
                else
                    minute = Convert.ToInt32(valuesplitted);

            }
            // hour % 24 folds an hour above 23 back into range, so 25 becomes 1. Without a minute
            // part selminute receives -1; "9 pm" yields 21 and -1.
            selhour = hour % 24;
            selminute = minute;
            return true;

        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Could not transform time {0} in Datetime error: {1}", toanalyse, ex.Message), 76, (long)VGglobal.LoggingLevel.Errors);
            return false;
        }
    }

    /// <summary>
    /// Returns the id of the SMTP configuration row to use: the lowest existing smtpconfigurationid
    /// or, when the table is empty, the id of a new row named 'default configuration' filled from
    /// the service's global mail settings. newone reports whether a row was created. The caller
    /// passes an open connection, which also carries the identity lookup.
    /// </summary>
    private static int get_smtpsconfigurationid_static(SqlConnection con, ref bool newone)
    {
        int retvalue = 0;
        string chquery = string.Empty;
        string servername = string.Empty;
        int portvalue = 0;
        bool authentication_isnull = true;
        bool portnull = true;
        bool servernamenull = true;
        bool addressfrom_isnull = true;
        bool secured = false;
        bool usetls = false;
        bool username_isnull = true;
        string username = string.Empty;
        string addressfrom = string.Empty;


        try
        {
            newone = false;
            //return the current id, if there is any, otherwise, create one from the switchboardgroup
            chquery = "select case when min(smtpconfigurationid) is null then -1 else min(smtpconfigurationid) end from dbo.svg_ta_smtpconfigurations";


            using (SqlCommand command = new SqlCommand(chquery, con))
            {
                command.CommandType = System.Data.CommandType.Text;
                // The CASE turns an empty table into -1, so only a positive id counts as found.
                retvalue = System.Convert.ToInt32(command.ExecuteScalar());

            }
            if (retvalue > 0)
            {

                VGglobal.global_log_to_file("admin", string.Format("get_smtpsconfigurationid smtp id found = {0} ", retvalue), 22, (long)VGglobal.LoggingLevel.Debug);
                return retvalue;

            }

            else // get info from swyxware 
            {
                //check whether there already is a smtp configuration ...

                try
                {
                    // Reading the service settings is best effort: if it fails, the error is
                    // logged and every null flag keeps its initial true, so the new row gets only
                    // its name.
                    SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager();
                    libManager.AuthenticationMode = SWConfigDataClientLib.LibManager.AuthenticationModeWindows;
                    libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                    libManager.Username = System.Convert.ToString(HttpContext.Current.Session["username"]);
                    libManager.Password = System.Convert.ToString(HttpContext.Current.Session["password"]);

                    GlobalConfigEntry globalConfigEntry = libManager.GetGlobalConfigEntry();

                    servernamenull = globalConfigEntry.IsMailServerNull;
                    if (!servernamenull)
                        servername = globalConfigEntry.MailServer;

                    portnull = globalConfigEntry.IsSmtpPortNull;
                    if (portnull) portvalue = 0;
                    else
                        portvalue = globalConfigEntry.SmtpPort;

                    username_isnull = globalConfigEntry.IsSMTPUserNull;
                    if (!username_isnull)
                        username = globalConfigEntry.SMTPUser;

                    // secured is read only when authentication is set; the TLS flag is read on its
                    // own but written only together with authentication below.
                    authentication_isnull = globalConfigEntry.IsUseSMTPAuthenticationNull;
                    if (!authentication_isnull)
                        secured = globalConfigEntry.UseSMTPAuthentication;

                    if (!globalConfigEntry.IsSmtpWithTlsNull)
                        usetls = globalConfigEntry.SmtpWithTls;



                    addressfrom_isnull = globalConfigEntry.IsVoiceMailSenderAddressNull;
                    if (!addressfrom_isnull)
                        addressfrom = globalConfigEntry.VoiceMailSenderAddress;


                }
                catch (Exception ex)
                {
                    VGglobal.global_log_to_file("admin", string.Format("Error in retrieving SMTP information from Swyxware: {0}", ex.Message), 4581, (long)VGglobal.LoggingLevel.Errors);


                }

                // Set before the insert, so newone is true even if the insert then fails and the
                // outer handler logs it.
                newone = true;
                // create one, based on the switchboardgroup information ...
                chquery = "insert into svg_ta_smtpconfigurations ([name]";
                string chquery2 = string.Format("values ('default configuration'");
                // The column list and the values list grow in step, so each setting the service
                // returned as null is left out of the insert.
                if (!servernamenull)
                {
                    chquery += string.Format(", [server]");
                    chquery2 += string.Format(", '{0}'", servername.Trim().Replace("'", "''"));
                }
                if (!portnull)
                {
                    chquery += string.Format(", [port]");
                    chquery2 += string.Format(", '{0}'", portvalue);
                }
                if (!authentication_isnull)
                {
                    chquery += string.Format(", [authorisation]");
                    // authorisation packs two flags: 2 for SMTP authentication plus 1 for TLS, so
                    // authentication with TLS stores 3, TLS alone 1, and neither 0.
                    chquery2 += string.Format(", '{0}'", (secured ? 2 * 1 : 0) + (usetls ? 1 : 0));
                }
                if (!username_isnull)
                {
                    chquery += string.Format(", [username]");
                    chquery2 += string.Format(", '{0}'", username.Trim().Replace("'", "''"));
                }
                if (!addressfrom_isnull)
                {
                    chquery += string.Format(", [from]");
                    chquery2 += string.Format(", '{0}'", addressfrom.Trim().Replace("'", "''"));
                }
                // Joins both halves into one statement; with only a server name set it reads
                // insert into svg_ta_smtpconfigurations ([name], [server]) values ('default
                // configuration', 'mail') for a server named mail.
                chquery += ") " + chquery2 + ")";




                using (SqlCommand command = new SqlCommand(chquery, con))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.ExecuteNonQuery();

                }
                chquery = string.Format("SELECT CAST(@@IDENTITY AS INT)");
                VGglobal.global_log_to_file("admin", chquery, 8888, (long)VGglobal.LoggingLevel.Debug);

                using (SqlCommand command = new SqlCommand(chquery, con))
                {
                    // Read on the same connection right after the insert, so the new row's
                    // identity is returned.
                    retvalue = System.Convert.ToInt32(command.ExecuteScalar());
                }


            }
        }
        catch (Exception ex)
        {
            // On error retvalue keeps whatever it last held, for example -1 when the table was
            // empty and the insert failed.
            VGglobal.global_log_to_file("admin", string.Format("Error in creating smtp configuration: {0} ", ex.Message), 1039, (long)VGglobal.LoggingLevel.Errors);
        }
        VGglobal.global_log_to_file("admin", string.Format("get_smtpsconfigurationid smtp created with id  = {0} ", retvalue), 22, (long)VGglobal.LoggingLevel.Debug);

        return retvalue;



    }



}
