/*
 * Saves the admin page's settings. It checks mail-server and report-schedule input, reading it
 * from page controls by ID, and writes it to SQL Server tables over a connection the caller passes
 * in. It also reads and writes group settings in the phone system's configuration store through
 * SWConfigDataClientLib.LibManager. A failed check puts a get_tekst text into the wizard's "error"
 * label and returns -1, so callers should stop on a negative status. The SMTP password is
 * encrypted with machine-scope DPAPI before it is stored. Each new report definition records
 * whatever SMTP configuration id get_smtpsconfigurationid returns at that moment.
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
using System.Data.SqlClient;
using System.DirectoryServices;
using Microsoft.Win32;
using System.Text;
using System.Security.Cryptography;
using SWConfigDataClientLib;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Checks the SMTP fields, then inserts or updates the configuration row that
    /// get_smtpsconfigurationid identifies. It returns -1 after showing a wizard message. It
    /// returns 0 when the row was written, when server and port are both blank, or when a required
    /// field is missing while no report definitions exist.
    /// </summary>
    private int check_and_save_smtp_data(SqlConnection con)
    {
        string sqlstring = string.Empty;
        string sqlstring1 = string.Empty;
        int mystatus = 0;
        int numrows = 0;
        bool passwordentered = false;
        byte[] cryptedpassword = new byte[512];
        bool proceed_in_case_of_errors = false;
        string servervalue = string.Empty;
        string portvalue = string.Empty;
        string fromvalue = string.Empty;
        string usernamevalue = string.Empty;


        // Zero report definitions means no report needs the mail settings yet, so the later
        // missing-field checks return 0 quietly instead of showing a message and returning -1.
        sqlstring = string.Format("SELECT count(*) from svg_ta_reportdefinitions");
        VGglobal.global_log_to_file("admin", sqlstring, 8888, 4);

        using (SqlCommand command = new SqlCommand(sqlstring, con))
        {
            numrows = Convert.ToInt32(command.ExecuteScalar());
        }
        if (numrows == 0)
            proceed_in_case_of_errors = true;
        else
            proceed_in_case_of_errors = false;

        if (proceed_in_case_of_errors)
            VGglobal.global_log_to_file("admin", "proceed_in_case_of_errors = true", 88553, 4);
        else
            VGglobal.global_log_to_file("admin", "proceed_in_case_of_errors = false", 88553, 4);


        try
        {
            // Page.FindControl searches only the page's own naming container, so these IDs must
            // sit directly in it and not inside a nested naming container.
            Table tablequeue = (Table)this.Page.FindControl("tablequeue");

            TextBox mailserver;
            TextBox smtpport;
            TextBox orgadr;
            TextBox smtpusername;
            TextBox smtppassword;
            CheckBox usessl;
            CheckBox enableauth;

            mailserver = (TextBox)this.Page.FindControl("mailserver");
            smtpport = (TextBox)this.Page.FindControl("smtpport");
            orgadr = (TextBox)this.Page.FindControl("orgadr");
            smtpusername = (TextBox)this.Page.FindControl("smtpusername");
            smtppassword = (TextBox)this.Page.FindControl("smtppassword");
            usessl = (CheckBox)this.Page.FindControl("usessl");
            enableauth = (CheckBox)this.Page.FindControl("enableauth");

            // The single & evaluates every null test. Any control that is not found sends control
            // to the else branch, which logs each missing ID and shows the generic save text.
            if ((mailserver != null) &
                (smtpport != null) &
                (orgadr != null) &
                (smtpusername != null) &
                (smtppassword != null) &
                (usessl != null) &
                (enableauth != null))
            {
                // When server and port are both blank, nothing else is checked and nothing is
                // written, so the stored row stays as it is and the method returns 0.
                if ((mailserver.Text.Trim().Length == 0) &&
                    (smtpport.Text.Trim().Length == 0))
                {
                  //allow to set values to empty for vgread-emails when using cti only
                }
                else
                {
                    // Each required-field check follows the same rule: with report definitions
                    // present it shows the matching text and returns -1, otherwise it returns 0
                    // without writing anything.
                    if (mailserver.Text.Trim().Length == 0)
                    {
                        if (proceed_in_case_of_errors == false)
                        {
                            create_wizarderrormessage(get_tekst(260));
                            return -1;
                        }
                        else
                            return 0;
                    }
                    if (smtpport.Text.Trim().Length == 0)
                    {
                        if (proceed_in_case_of_errors == false)
                        {
                            create_wizarderrormessage(get_tekst(261));
                            return -1;
                        }
                        else
                            return 0;
                    }
                    if (orgadr.Text.Trim().Length == 0)
                    {
                        if (proceed_in_case_of_errors == false)
                        {
                            create_wizarderrormessage(get_tekst(262));
                            return -1;
                        }
                        else
                            return 0;
                    }
                    string emailaddress = orgadr.Text.Trim();
                    // The sender address check has no quiet path. An address that fails
                    // ismailaddress_ok returns -1 even when no report definitions exist.
                    if (!ismailaddress_ok(emailaddress))
                    {
                        create_wizarderrormessage(get_tekst(272).Replace("{0}", emailaddress));
                        return -1;
                    }

                    bool newsmtpconfig = false;
                    // An id below 1 later selects an insert instead of an update. The same id is
                    // passed to check_passwd.
                    int id = get_smtpsconfigurationid(con, ref newsmtpconfig);
                    // With authentication on, a user name is required. A password must be typed
                    // unless check_passwd returns true for this id, in which case a blank password
                    // field is accepted.
                    if (enableauth.Checked)
                    {
                        if (smtpusername.Text.Trim().Length == 0)
                        {
                            if (proceed_in_case_of_errors == false)
                            {
                                create_wizarderrormessage(get_tekst(263));
                                return -1;
                            }
                            else
                                return 0;
                        }

                        if ((!check_passwd(con, id)) &&
                            (smtppassword.Text.Trim().Length == 0))
                        {
                            if (proceed_in_case_of_errors == false)
                            {
                                create_wizarderrormessage(get_tekst(264));
                                return -1;
                            }
                            else
                                return 0;
                        }

                    }
                    if (mystatus == 0)
                    {
                        // Only a non-blank password is encrypted. The trimmed text is turned into
                        // UTF-8 bytes and protected with LocalMachine scope and
                        // VGglobal.smtp_entropy, so unprotecting it needs the same machine and the
                        // same entropy bytes. passwordentered then adds the password column to the
                        // statement, and a blank field leaves any stored password untouched.
                        if (smtppassword.Text.Trim().Length > 0)
                        {
                            cryptedpassword = ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(smtppassword.Text.Trim()), VGglobal.smtp_entropy, DataProtectionScope.LocalMachine);
                            passwordentered = true;

                        }

                        if (id < 1)
                        {

                            // The column list and the values list are built side by side. Each
                            // optional column added to sqlstring gets its parameter added to
                            // sqlstring1 in the same order, and the two are joined with closing
                            // parentheses at the end.
                            sqlstring = string.Format("insert into svg_ta_smtpconfigurations ([server], [port], [from],[authorisation] ");

                            // authorisation packs the two check boxes as 2 for authentication plus
                            // 1 for SSL. Both checked gives 3, authentication only gives 2, SSL
                            // only gives 1 and neither gives 0. The value is written as a quoted
                            // literal.
                            sqlstring1 = string.Format(" values (@server, @port, @from, '{0}'",
                                                            (enableauth.Checked ? 2 : 0) + (usessl.Checked ? 1 : 0));
                            servervalue = mailserver.Text.Trim();
                            portvalue = smtpport.Text.Trim();
                            fromvalue = orgadr.Text.Trim();
                            usernamevalue = smtpusername.Text.Trim();



                            // The username column is included only when a name was typed. The
                            // @username parameter is still added to the command further down.
                            if (smtpusername.Text.Trim().Length > 0)
                            {
                                sqlstring += string.Format(", [username]");
                                sqlstring1 += ", @username";

                            }

                            if (passwordentered)
                            {
                                sqlstring += string.Format(", [password]");
                                sqlstring1 += string.Format(", @parpw");

                            }


                            // With a user name and a new password, this produces: insert into
                            // svg_ta_smtpconfigurations ([server], [port], [from],[authorisation]
                            // , [username], [password]) values (@server, @port, @from, '3',
                            // @username, @parpw).
                            sqlstring = sqlstring + ")" + sqlstring1 + ")";
                        }
                        else
                        {
                            // On update, username is set only when the box has text and password
                            // only when a new one was typed, so blank fields keep their stored
                            // values. The row is chosen by the id from get_smtpsconfigurationid.
                            sqlstring = string.Format("update svg_ta_smtpconfigurations set ");
                            sqlstring += "[server] = @server ";
                            sqlstring += ", [port] = @port ";
                            sqlstring += ", [from] = @from ";
                            sqlstring += string.Format(", [authorisation] = '{0}' ", (enableauth.Checked ? 2 : 0) + (usessl.Checked ? 1 : 0));
                            if (smtpusername.Text.Trim().Length > 0)
                                sqlstring += ", [username] = @username ";
                            if (passwordentered)
                                sqlstring += string.Format(", [password] = @parpw ");

                            sqlstring += string.Format(" where smtpconfigurationid = {0}", id);
                            servervalue = mailserver.Text.Trim();
                            portvalue = smtpport.Text.Trim();
                            fromvalue = orgadr.Text.Trim();
                            usernamevalue = smtpusername.Text.Trim();

                        }

                        using (SqlCommand command = new SqlCommand(sqlstring, con))
                        {
                            VGglobal.global_log_to_file("admin", sqlstring, 44, 4);
                            // The four text parameters are added every time, and @parpw only when
                            // the statement refers to it. The encrypted bytes are passed as a
                            // byte-array parameter.
                            command.Parameters.AddWithValue("@server", servervalue);
                            command.Parameters.AddWithValue("@port", portvalue);
                            command.Parameters.AddWithValue("@from", fromvalue);
                            command.Parameters.AddWithValue("@username", usernamevalue);
                            if (passwordentered)
                            {
                                command.CommandType = CommandType.Text;

                                command.Parameters.AddWithValue("@parpw", cryptedpassword);

                            }
                            command.ExecuteNonQuery();

                        }
                    }
                }
            }
            else
            {
                create_wizarderrormessage(get_tekst(265));
                mystatus = -1;

                if (mailserver == null)
                    VGglobal.global_log_to_file("admin", "id mailserver not found", 1001, 0);
                if (smtpport == null)
                    VGglobal.global_log_to_file("admin", "id smtpport not found", 1001, 0);
                if (orgadr == null)
                    VGglobal.global_log_to_file("admin", "id orgadr not found", 1001, 0);
                if (smtpusername == null)
                    VGglobal.global_log_to_file("admin", "id smtpusername not found", 1001, 0);
                if (smtppassword == null)
                    VGglobal.global_log_to_file("admin", "id smtppassword not found", 1001, 0);
                if (enableauth == null)
                    VGglobal.global_log_to_file("admin", "id enableauth not found", 1001, 0);
                if (usessl == null)
                    VGglobal.global_log_to_file("admin", "id usessl not found", 1001, 0);
            }

        }
        catch (Exception ex)
        {
            // Logs the last statement built before the exception together with its message, shows
            // the generic save text and returns -1.
            VGglobal.global_log_to_file("admin", sqlstring, 77, 0);
            VGglobal.global_log_to_file("admin", string.Format("Error in updating smtp configuration: {0} ", ex.Message), 1039, 0);
            create_wizarderrormessage(get_tekst(265));
            mystatus = -1;

        }

        return mystatus;
    }

    /// <summary>
    /// Scans every feature profile in the configuration store and copies the id of each profile
    /// whose name matches one of the expected names. Names are compared ignoring case, with or
    /// without the space. A ref argument with no matching profile keeps the caller's value, and if
    /// several profiles match, the last one enumerated wins. Returns 0, or -2 with errormessage set
    /// when the store call throws.
    /// </summary>
    private static int GetSmartGroupFeatureProfileIDs(SWConfigDataClientLib.LibManager libManager, ref int smartgroupQueueFeatureProfileID, ref int smartgroupReportingFeatureProfileID,
                ref int smartgroupDeactivatedFeatureProfileID, ref string errormessage)
    {
        int myStatus = 0;

        try
        {
            SWConfigDataClientLib.Proxies.FeatureProfiles.FeatureProfileEnum featureprofiles = libManager.GetFeatureProfileEnum();
            // Runs the enumeration query so that PrimaryCollection holds the profiles the loop
            // reads.
            featureprofiles.ExecuteAllFilter(new SWConfigDataClientLib.Data.OrderByList());

            VGglobal.global_log_to_file("admin", "getting all features", 7761, 4);

            foreach (SWConfigDataClientLib.Proxies.FeatureProfiles.FeatureProfileEntry feature in featureprofiles.PrimaryCollection)
            {
                VGglobal.global_log_to_file("admin", feature.Name, 7762, 4);
                // The three tests are independent ifs, so one profile name could set only the id
                // whose names it matches.
                if (string.Compare(feature.Name, "VisualGroups Standard", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                    string.Compare(feature.Name, "VisualGroupsStandard", StringComparison.InvariantCultureIgnoreCase) == 0)
                    smartgroupQueueFeatureProfileID = feature.FeatureProfileID;
                if (string.Compare(feature.Name, "VisualGroups Enhanced", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                        string.Compare(feature.Name, "VisualGroupsEnhanced", StringComparison.InvariantCultureIgnoreCase) == 0)
                    smartgroupReportingFeatureProfileID = feature.FeatureProfileID;
                if (string.Compare(feature.Name, "Deactivated", StringComparison.InvariantCultureIgnoreCase) == 0)
                    smartgroupDeactivatedFeatureProfileID = feature.FeatureProfileID;
            }
            VGglobal.global_log_to_file("admin", "end getting all features", 7763, 4);


        }
        catch (Exception e)
        {
            errormessage = e.Message;
			VGglobal.global_log_to_file("admin", string.Format("Error in GetSmartGroupFeatureProfileIDs {0}", e.Message), 109, 0);
			myStatus = -2;
			
        }
        return myStatus;

    }
    /// <summary>
    /// Connects to the configuration store with Windows authentication, a base URL from the
    /// registry helper and the username and password held in the session. It then writes two global
    /// config items: the queue id under a per-user key, and a shared URL. Any exception is logged
    /// and swallowed, so the caller gets no sign of failure.
    /// </summary>
    private void write_queuevars_to_cds(int curuserid, int curqueueid)
    {

        try
        {
            SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager();
            libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.Windows;
            libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
            libManager.Username = Convert.ToString(Session["username"]);
            libManager.Password = Convert.ToString(Session["password"]);
            SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems globalconfigitems = libManager.GetGlobalConfigItems();
            // For example, curuserid 42 and curqueueid 7 write Queueid = "7" under the key
            // "Userid-42".
            globalconfigitems.WriteGlobalConfigItem("VisualGroups", string.Format("Userid-{0}", curuserid), "Queueid", string.Format("{0}", curqueueid));
            // The URL points at a page on localhost, with the data source from
            // getdatasourcefromregistry appended as a query value.
            globalconfigitems.WriteGlobalConfigItem("VisualGroups", "Global", "URL", string.Format("http://localhost/visualgroups/ecrvg.aspx?datasource={0}", getdatasourcefromregistry()));
        }
        catch (Exception e)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error writing to cds {0}", e.Message), 10412, 0);
        }
    }

    /// <summary>
    /// Checks the report wizard. For each of daily, weekly and monthly it saves the definition when
    /// that type is checked and deletes it when unchecked, rebuilding the saved report's queue
    /// list. Returns -1 after a message or an exception, otherwise 0. When none of the three is
    /// checked, nothing is validated or written, so existing definitions stay.
    /// </summary>
    private int check_and_save_report_data(SqlConnection con)
    {
        string sqlstring = string.Empty;
        int mystatus = 0;
        int id = 0;
        bool newsmtpconfig = false;
        // Written as interval_in_minutes on every definition, inserted or updated.
        int reportgranularity = 15;
        bool alloff = false;
        string report = string.Empty;

        int hours_start = 0;
        int minutes_start = 0;
        int hours_end = 0;
        int minutes_end = 0;
        VGglobal.global_log_to_file("admin", "check_and_save_report_data", 6335, 4);
        try
        {
            Table tablequeue = (Table)this.Page.FindControl("tablequeue");

            TextBox starttime;
            TextBox endtime;
            TextBox sentpeople;
            DropDownList languageselect;
            CheckBox checkDaily;
            CheckBox checkWeekly;
            CheckBox checkMonthly;
            CheckBox checkSunday;
            CheckBox checkMonday;
            CheckBox checkTuesday;
            CheckBox checkWednesday;
            CheckBox checkThursday;
            CheckBox checkFriday;
            CheckBox checkSaturday;
            CheckBox userstatswizard;
            starttime = (TextBox)this.Page.FindControl("starttime");
            endtime = (TextBox)this.Page.FindControl("endtime");
            sentpeople = (TextBox)this.Page.FindControl("sentpeople");
            languageselect = (DropDownList)this.Page.FindControl("language");
            checkDaily = (CheckBox)this.Page.FindControl("daily");
            checkWeekly = (CheckBox)this.Page.FindControl("weekly");
            checkMonthly = (CheckBox)this.Page.FindControl("monthly");
            checkSunday = (CheckBox)this.Page.FindControl("sunday");
            checkMonday = (CheckBox)this.Page.FindControl("monday");
            checkTuesday = (CheckBox)this.Page.FindControl("tuesday");
            checkWednesday = (CheckBox)this.Page.FindControl("wednesday");
            checkThursday = (CheckBox)this.Page.FindControl("thursday");
            checkFriday = (CheckBox)this.Page.FindControl("friday");
            checkSaturday = (CheckBox)this.Page.FindControl("saturday");
            userstatswizard = (CheckBox)this.Page.FindControl("userstatisticswizard");

            // All fifteen controls must be found. If any is missing, the else branch logs which
            // ones and returns -1.
            if ((starttime != null) &
                (endtime != null) &
                (sentpeople != null) &
                (languageselect != null) &
                (checkDaily != null) &
                (checkWeekly != null) &
                (checkMonthly != null) &
                (checkSunday != null) &
                (checkMonday != null) &
                (checkTuesday != null) &
                (checkWednesday != null) &
                (checkThursday != null) &
                (checkFriday != null) &
                (checkSaturday != null) &
                (userstatswizard != null))
            {
                // alloff is set when no frequency is chosen. That path only writes a log line and
                // returns 0.
                if ((checkDaily.Checked == false) &&
                    (checkWeekly.Checked == false) &&
                    (checkMonthly.Checked == false))
                    alloff = true;

                if (alloff == false)
                {
                    // Weekdays are required only for daily reports. Weekly and monthly ignore the
                    // day boxes when validating.
                    if (checkDaily.Checked == true)
                    {
                        if ((checkSunday.Checked == false) &&
                            (checkMonday.Checked == false) &&
                            (checkTuesday.Checked == false) &&
                            (checkWednesday.Checked == false) &&
                            (checkThursday.Checked == false) &&
                            (checkFriday.Checked == false) &&
                            (checkSaturday.Checked == false))
                        {
                            create_wizarderrormessage(get_tekst(266));
                            return -1;
                        }
                    }

                    if (starttime.Text.Trim().Length == 0)
                    {
                        create_wizarderrormessage(get_tekst(267));
                        return -1;
                    }

                    // istime_ok accepts 24-hour "HH:MM" or 12-hour "h:MM am/pm", so the text must
                    // pass here before it is split into hours and minutes.
                    if (istime_ok(starttime.Text.Trim()) == false)
                    {
                        create_wizarderrormessage(get_tekst(268));
                        return -1;
                    }

                    if (endtime.Text.Trim().Length == 0)
                    {
                        create_wizarderrormessage(get_tekst(269));
                        return -1;
                    }

                    if (istime_ok(endtime.Text.Trim()) == false)
                    {
                        create_wizarderrormessage(get_tekst(270));
                        return -1;
                    }

                    if (sentpeople.Text.Trim().Length == 0)
                    {
                        create_wizarderrormessage(get_tekst(271));
                        return -1;
                    }
                    // Recipients form a semicolon-separated list. Each piece is checked on its own
                    // and the first invalid one is named in the message. The whole trimmed string,
                    // not the pieces, is what gets stored.
                    string peopletosendemail = sentpeople.Text.Trim();
                    string[] words = peopletosendemail.Split(new char[] { ';' });

                    foreach (string word in words)
                        if (ismailaddress_ok(word) == false)
                        {
                            create_wizarderrormessage(get_tekst(272).Replace("{0}", word));
                            return -1;

                        }

                    // Fills the hour and minute values used for the order check and for every
                    // stored timestamp below.
                    analyse_time_onscreen(starttime.Text.Trim(), ref hours_start, ref minutes_start);
                    analyse_time_onscreen(endtime.Text.Trim(), ref hours_end, ref minutes_end);

                    // Start must not be later than end. 08:00 to 17:30 passes, 18:00 to 17:30
                    // fails, and equal times pass.
                    if ((hours_start > hours_end) || ((hours_start == hours_end) && (minutes_start > minutes_end)))
                    {
                        create_wizarderrormessage(get_tekst(273));
                        return -1;

                    }

                    VGglobal.global_log_to_file("admin", string.Format("string {0} hours {1} minutes {2}", starttime.Text.Trim(), hours_start, minutes_start), 33, 4);
                    VGglobal.global_log_to_file("admin", string.Format("string {0} hours {1} minutes {2}", endtime.Text.Trim(), hours_end, minutes_end), 34, 4);

                    DateTime myDate = DateTime.Now;

                    // The execution time is today's date at the end of office hours plus 30
                    // minutes. An end of 17:45 gives 18:15, and an end of 23:45 rolls over to
                    // 00:15 on the next day.
                    DateTime frequencyexecutiontime = new DateTime(myDate.Year, myDate.Month,
                                myDate.Day, hours_end, minutes_end, 0, 0);
                    frequencyexecutiontime = frequencyexecutiontime.AddMinutes(30);
                    if (mystatus == 0)
                    {
                        // Day bit mask: Sunday 1, Monday 2, Tuesday 4, Wednesday 8, Thursday 16,
                        // Friday 32, Saturday 64. Monday plus Friday gives 34, and all seven days
                        // give 127.
                        int frequencydayofweek = 0;
                        if (checkSunday.Checked == true)
                            frequencydayofweek = frequencydayofweek + 1;
                        if (checkMonday.Checked == true)
                            frequencydayofweek = frequencydayofweek + 2;
                        if (checkTuesday.Checked == true)
                            frequencydayofweek = frequencydayofweek + 4;
                        if (checkWednesday.Checked == true)
                            frequencydayofweek = frequencydayofweek + 8;
                        if (checkThursday.Checked == true)
                            frequencydayofweek = frequencydayofweek + 16;
                        if (checkFriday.Checked == true)
                            frequencydayofweek = frequencydayofweek + 32;
                        if (checkSaturday.Checked == true)
                            frequencydayofweek = frequencydayofweek + 64;
                        myDate = DateTime.Now;
                        int language = get_language();
                        bool userstatistics_wizard = userstatswizard.Checked;

                        // Loop indexes 0, 1 and 2 stand for daily, weekly and monthly. The stored
                        // frequencytype maps them to 0, 1 and 4, which is why i == 2 ? 4 : i
                        // appears in each statement.
                        for (int i = 0; i < 3; i++)
                        {
                            if (((i == 0) && (checkDaily.Checked == true)) ||
                                ((i == 1) && (checkWeekly.Checked == true)) ||
                                ((i == 2) && (checkMonthly.Checked == true)))
                            {
                                // Picks the lowest reportid of this type, or -1 when none exists.
                                // Only that one row is updated; other rows of the same type are
                                // left alone.
                                sqlstring = string.Format("select case when min(reportid) is null then -1 else min(reportid) end from dbo.svg_ta_reportdefinitions where frequencytype = {0}",
                                            i == 2 ? 4 : i);

                                using (SqlCommand command = new SqlCommand(sqlstring, con))
                                {
                                    id = Convert.ToInt32(command.ExecuteScalar());
                                }
                                // When get_language returns 1, English report names are used; any
                                // other value gives German names. The name is placed directly in
                                // the SQL text.
                                if (language == 1)
                                {
                                    switch (i)
                                    {
                                        case 0:
                                            report = "Daily report";
                                            break;
                                        case 1:
                                            report = "Weekly report";
                                            break;
                                        default:
                                            report = "Monthly report";
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (i)
                                    {
                                        case 0:
                                            report = "Täglicher Bericht";
                                            break;
                                        case 1:
                                            report = "Wöchentlicher Bericht";
                                            break;
                                        default:
                                            report = "Monatlicher Bericht";
                                            break;
                                    }

                                }

                                // A new definition records the SMTP configuration id current at
                                // this moment. The update below does not change
                                // smtpconfigurationid.
                                if (id < 1)
                                {
                                    newsmtpconfig = false;
                                    int smtpid = get_smtpsconfigurationid(con, ref newsmtpconfig);

                                    // frequencydaysofweek is the day mask for daily, a fixed 32
                                    // (the Friday bit) for weekly and 0 for monthly. The
                                    // office-hours columns use today's date with the entered hour
                                    // and minute and the current second, formatted as
                                    // year-month-dayThour:minute:second. Recipients and the
                                    // dropdown's selected language go in as parameters.
                                    sqlstring = string.Format("insert into svg_ta_reportdefinitions ([name], [frequencytype], [frequencydaysofweek]," +
                                                                "[frequencyexecutiontime], [torecipients], [smtpconfigurationid]," +
                                                                "[language], [starttime_officehours], [endtime_officehours]," +
                                                                "[interval_in_minutes], [userstatistics]) values ( " +
                                                                "'{0}', '{1}', '{2}', '{3}', @torecipients, '{4}', @language, '{5}', '{6}', '{7}', '{8}')",
                                                                report,
                                                                i == 2 ? 4 : i,
                                                                (i == 1) ? 32 : ((i == 0) ? frequencydayofweek : 0),
                                                                string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", frequencyexecutiontime.Year, frequencyexecutiontime.Month, frequencyexecutiontime.Day, frequencyexecutiontime.Hour, frequencyexecutiontime.Minute, frequencyexecutiontime.Second),
                                                                smtpid,
                                                                string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", myDate.Year, myDate.Month, myDate.Day, hours_start, minutes_start, myDate.Second),
                                                                string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", myDate.Year, myDate.Month, myDate.Day, hours_end, minutes_end, myDate.Second),
                                                                reportgranularity,
                                                                userstatistics_wizard ? 1 : 0);
                                }
                                else
                                {
                                    // Placeholder {7} is the reportid and {8} is the
                                    // userstatistics flag, matching the order of the arguments
                                    // after reportgranularity.
                                    sqlstring = string.Format("update  svg_ta_reportdefinitions set [name] = '{0}', " +
                                                            "[frequencytype] = '{1}', [frequencydaysofweek] = '{2}'," +
                                                            "[frequencyexecutiontime] ='{3}' , [torecipients] = @torecipients , " +
                                                            "[language] = @language, [starttime_officehours] ='{4}', " +
                                                            "[endtime_officehours] ='{5}', [interval_in_minutes] = '{6}', " +
                                                            "[userstatistics] = '{8}' where reportid = {7}",
                                                            report,
                                                            i == 2 ? 4 : i,
                                                            (i == 1) ? 32 : ((i == 0) ? frequencydayofweek : 0),
                                                            string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", frequencyexecutiontime.Year, frequencyexecutiontime.Month, frequencyexecutiontime.Day, frequencyexecutiontime.Hour, frequencyexecutiontime.Minute, frequencyexecutiontime.Second),
                                                            string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", myDate.Year, myDate.Month, myDate.Day, hours_start, minutes_start, myDate.Second),
                                                            string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", myDate.Year, myDate.Month, myDate.Day, hours_end, minutes_end, myDate.Second),
                                                            reportgranularity,
                                                            id,
                                                            userstatistics_wizard ? 1 : 0);

                                }
                                VGglobal.global_log_to_file("admin", sqlstring, 88, 4);
                                using (SqlCommand command = new SqlCommand(sqlstring, con))
                                {
                                    command.Parameters.AddWithValue("@torecipients", sentpeople.Text.Trim());
                                    // The stored language is the dropdown's SelectedValue. It is
                                    // separate from get_language, which only chooses the report
                                    // name.
                                    command.Parameters.AddWithValue("@language", languageselect.SelectedValue);
                                    command.ExecuteNonQuery();
                                }

                                // id is still -1 here only on the insert path. It is replaced by
                                // the identity of the insert on this connection so the queue rows
                                // below attach to the new definition.
                                if (id < 0)
                                {
                                    sqlstring = string.Format("SELECT CAST(@@IDENTITY AS INT)");

                                    VGglobal.global_log_to_file("admin", sqlstring, 8888, 4);
                                    using (SqlCommand command = new SqlCommand(sqlstring, con))
                                    {
                                        id = Convert.ToInt32(command.ExecuteScalar());
                                    }
                                }


                                // The queue list is rebuilt from scratch. All rows for this report
                                // are deleted, then one row is inserted per entry in
                                // svg_ta_queuenames, so the report covers every queue name present
                                // at save time.
                                sqlstring = string.Format("delete from svg_ta_reportqueues  where reportid = {0}", id);
                                VGglobal.global_log_to_file("admin", sqlstring, 8290, 4);
                                using (SqlCommand command = new SqlCommand(sqlstring, con))
                                {
                                    command.CommandType = CommandType.Text;

                                    command.ExecuteNonQuery();
                                }
                                sqlstring = string.Format("insert into svg_ta_reportqueues ([reportid], [queuenameid]) " +
                                                        "select '{0}' , [queuenameid] from svg_ta_queuenames ",
                                        id);
                                VGglobal.global_log_to_file("admin", sqlstring, 8291, 4);
                                using (SqlCommand command = new SqlCommand(sqlstring, con))
                                {
                                    command.CommandType = CommandType.Text;

                                    command.ExecuteNonQuery();
                                }
                            }

                            else
                            {
                                // For an unchecked type, every definition with that frequencytype
                                // is deleted. Then queue rows whose report no longer exists are
                                // removed. The order matters because the second delete reads the
                                // definitions table.
                                if (((i == 0) && (checkDaily.Checked == false)) ||
                                   ((i == 1) && (checkWeekly.Checked == false)) ||
                                   ((i == 2) && (checkMonthly.Checked == false)))
                                {
                                    #region queuereportdefinition deactivation

                                    sqlstring = string.Format("delete from dbo.svg_ta_reportdefinitions where frequencytype = {0}", i == 2 ? 4 : i);
                                    VGglobal.global_log_to_file("admin", sqlstring, 8292, 4);
                                    using (SqlCommand command = new SqlCommand(sqlstring, con))
                                    {
                                        command.CommandType = CommandType.Text;

                                        command.ExecuteNonQuery();
                                    }
                                    sqlstring = string.Format("delete from  svg_ta_reportqueues where reportid not in (select reportid from svg_ta_reportdefinitions)");
                                    VGglobal.global_log_to_file("admin", sqlstring, 8293, 4);
                                    using (SqlCommand command = new SqlCommand(sqlstring, con))
                                    {
                                        command.CommandType = CommandType.Text;

                                        command.ExecuteNonQuery();
                                    }

                                    #endregion

                                }
                            }
                        }
                    }
                    else
                    {
                        create_wizarderrormessage(get_tekst(265));
                        return -1;

                    }
                }
                else
                {
                    // Reached when no frequency is checked. Stored definitions and their queue
                    // rows are kept.
                    VGglobal.global_log_to_file("admin", "No report option in wizard, ", 8235, 4);
                }

            }

            else
            {
                // Logs each missing control ID at level 0 and returns -1 after showing the generic
                // save text.
                VGglobal.global_log_to_file("admin", "Internal error saving in report wizard, ", 8235, 0);
                create_wizarderrormessage(get_tekst(265));

                if (starttime == null)
                    VGglobal.global_log_to_file("admin", "starttime", 8236, 0);
                if (endtime == null)
                    VGglobal.global_log_to_file("admin", "endtime", 8236, 0);
                if (sentpeople == null)
                    VGglobal.global_log_to_file("admin", "sentpeople", 8236, 0);
                if (languageselect == null)
                    VGglobal.global_log_to_file("admin", "language", 8236, 0);
                if (checkDaily == null)
                    VGglobal.global_log_to_file("admin", "daily", 8236, 0);
                if (checkWeekly == null)
                    VGglobal.global_log_to_file("admin", "weekly", 8236, 0);
                if (checkMonthly == null)
                    VGglobal.global_log_to_file("admin", "monthly", 8236, 0);
                if (checkSunday == null)
                    VGglobal.global_log_to_file("admin", "sunday", 8236, 0);
                if (checkMonday == null)
                    VGglobal.global_log_to_file("admin", "monday", 8236, 0);
                if (checkTuesday == null)
                    VGglobal.global_log_to_file("admin", "tuesday", 8236, 0);
                if (checkWednesday == null)
                    VGglobal.global_log_to_file("admin", "wednesday", 8236, 0);
                if (checkThursday == null)
                    VGglobal.global_log_to_file("admin", " thursday", 8236, 0);
                if (checkFriday == null)
                    VGglobal.global_log_to_file("admin", "friday", 8236, 0);
                if (checkSaturday == null)
                    VGglobal.global_log_to_file("admin", "saturday", 8236, 0);

                return -1;
            }

        }
        catch (Exception e)
        {
            // Here the exception's own message is shown in the wizard label, not a get_tekst text.
            create_wizarderrormessage(e.Message);
			VGglobal.global_log_to_file("admin", string.Format("Error in updating report configuration: {0} ", e.Message), 1039, 0);
        	return -1;

        }


        return mystatus;
    }

    /// <summary>
    /// Writes to the wizard's "error" label. If the page has no such control, the message is
    /// dropped without a log line.
    /// </summary>
    private void create_wizarderrormessage(string errormessage)
    {
        Label error = (Label)this.Page.FindControl("error");

        if (error != null)
            error.Text = errormessage;
    }

    /// <summary>
    /// Error messages share the "erroradmin" label with save confirmations. The CSS class set here
    /// tells the two apart, and a missing label is logged at level 0.
    /// </summary>
    private void create_adminerrormessage(string errormessage)
    {
        VGglobal.global_log_to_file("admin", string.Format("Errormessage {0} in admin", errormessage), 77, 4);


        Label error = (Label)this.Page.FindControl("erroradmin");

        if (error != null)
        {
            error.CssClass = "erroradminmessage";
            error.Text = errormessage;
        }
        else
            VGglobal.global_log_to_file("admin", string.Format("Errormessage label {0} not found in admin", "erroradmin"), 77, 0);
    }

    /// <summary>
    /// Uses the same label as create_adminerrormessage but with the saveadminmessage class. A later
    /// call overwrites whatever message is showing.
    /// </summary>
    private void create_adminsavemessage(string savemessage)
    {
        VGglobal.global_log_to_file("admin", string.Format("create_adminsavemessage {0} in admin", savemessage), 77, 4);


        Label error = (Label)this.Page.FindControl("erroradmin");

        if (error != null)
        {
            error.CssClass = "saveadminmessage";
            error.Text = savemessage;
        }
        else
            VGglobal.global_log_to_file("admin", string.Format("Errormessage label {0} not found in admin", "erroradmin"), 77, 0);
    }


    /// <summary>
    /// Empties the wizard label. Nothing happens when the label is absent.
    /// </summary>
    private void clear_wizarderrormessage()
    {
        Label error = (Label)this.Page.FindControl("error");

        if (error != null)
            error.Text = "";
    }

    private bool ismailaddress_ok(string emailaddress)
    {
        try
        {
            System.Net.Mail.MailAddress address = new System.Net.Mail.MailAddress(emailaddress);
            int posat = emailaddress.IndexOf("@");
            int posdot = emailaddress.LastIndexOf(".");
            if (posdot > posat)
                return true;

            return false;
        }
        catch (FormatException)
        {
            return false;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }


    private bool istime_ok(string timestring)
    {
        try
        {
            // Accepts either a 12-hour form or a 24-hour form. The 12-hour form has an optional
            // leading zero, a colon, two minute digits, a space and am or pm in any case. The
            // 24-hour form needs exactly two hour digits from 00 to 23. "9:05 pm" and "17:30"
            // pass, while "9:05", "13:00 pm" and "24:00" fail.
            System.Text.RegularExpressions.Regex re =
                new System.Text.RegularExpressions.Regex(
                @"^(?:(?:0?[0-9]|1[0-2]):[0-5][0-9] [ap]m|(?:[01][0-9]|2[0-3]):[0-5][0-9])$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
                );

            System.Text.RegularExpressions.Match mc = re.Match(timestring);

            return (mc.Success);
        }
        catch (FormatException)
        {
            return false;
        }
    }
    /// <summary>
    /// Blank input returns true only when empty_allowed is set. Otherwise the result is true when
    /// Convert.ToInt32 parses the text and false on FormatException or OverflowException, so "12"
    /// passes and "12a" fails.
    /// </summary>
    private bool isint_ok(string numberstring, bool empty_allowed)
    {

        if ((empty_allowed) && (numberstring.Trim().Length == 0)) return true;

        try
        {
            int i = System.Convert.ToInt32(numberstring);

            return true;
        }
        catch (FormatException)
        {
            return false;
        }
        catch (OverflowException)
        {
            return false;
        }

    }
}
