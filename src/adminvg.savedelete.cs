/*
 * Validates and saves scheduled e-mail report definitions, builds the delete confirmation dialog,
 * carries out deletes for several admin types, and fills skin and hold-music drop-downs from the
 * phone server's configuration service. save_report_admin reads form controls looked up by ID and
 * checks them in a fixed order, stopping at the first error message. It then writes an insert or
 * an update whose SQL text and parameter list are built under the same conditions.
 * create_admin_delete and Realdelete share a "[id][id]" list format for the records to delete.
 * Both delete handlers finish by clearing hiddendeleterecordid and restarting Timer1. The three
 * configuration-service methods each open their own connection with the session's credentials.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Security.Cryptography;



public partial class adminvg : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Appends one Literal holding number copies of "&lt;br special/&gt;" to pan; with number 2
        /// and special "class=\"x\" " the text is two identical tags, "&lt;br class="x" /&gt;&lt;br
        /// class="x" /&gt;".
        /// </summary>
        private void add_breaks_special(Panel pan, int number, string special)
        {
            string RetVal = string.Empty;
            // A negative count adds nothing at all, while zero still adds an empty Literal to the
            // panel.
            if (number < 0) return;
            for (int i = 0; i < number; i++)
                RetVal = RetVal + string.Format("<br {0}/>", special);
            Literal break0 = new Literal();
            break0.Text = RetVal;
            pan.Controls.Add(break0);
        }
        /// <summary>
        /// Returns -1 when a check fails, after showing an error through create_adminerrormessage,
        /// and also when any exception is thrown; otherwise it returns 0. A recordid below 1
        /// inserts a new report definition; any other value updates the row with that reportid.
        /// </summary>
        private int save_report_admin(int recordid)
        {
            string tgs;
            string sqlstr = string.Empty;
            string update = string.Empty;
            try  {
                int weekdays;
                int starttime_hour, starttime_minute;
                int endtime_hour, endtime_minute;
                int frequency_hour, frequency_minute;
                // Every time part starts at zero, so a part the form does not supply is written as
                // 00.
                weekdays = 0;
                starttime_hour = 0;
                starttime_minute = 0; endtime_hour = 0;
                endtime_minute = 0; frequency_hour = 0;
                frequency_minute = 0;
                // Read once, so all three time values written below carry the same calendar date.
                DateTime rightnow = DateTime.Now;

                // The controls are looked up by ID on the page itself, so each of these IDs must
                // exist there with exactly the cast type, or the cast throws and the catch returns
                // -1.
                TextBox namereport = (TextBox)(Page.FindControl("namereport"));
                DropDownList language = (DropDownList)(Page.FindControl("language"));
                DropDownList frequencytype = (DropDownList)(Page.FindControl("frequencytype"));
                CheckBox monday = (CheckBox)(Page.FindControl("monday"));
                CheckBox tuesday = (CheckBox)(Page.FindControl("tuesday"));
                CheckBox wednesday = (CheckBox)(Page.FindControl("wednesday"));
                CheckBox thursday = (CheckBox)(Page.FindControl("thursday"));
                CheckBox friday = (CheckBox)(Page.FindControl("friday"));
                CheckBox saturday = (CheckBox)(Page.FindControl("saturday"));
                CheckBox sunday = (CheckBox)(Page.FindControl("sunday"));
                TextBox starttime_officehours = (TextBox)(Page.FindControl("starttime_officehours"));
                TextBox endtime_officehours = (TextBox)(Page.FindControl("endtime_officehours"));
                DropDownList interval_in_minutes = (DropDownList)(Page.FindControl("interval_in_minutes"));
                TextBox frequencyexecutiontime = (TextBox)(Page.FindControl("frequencyexecutiontime"));
                TextBox torecipients = (TextBox)(Page.FindControl("torecipients"));
                TextBox ccrecipients = (TextBox)(Page.FindControl("ccrecipients"));
                TextBox bccrecipients = (TextBox)(Page.FindControl("bccrecipients"));

                // If any control is missing, nothing is saved, a log line is written, and the
                // method still returns 0.
                if (namereport != null && language != null && frequencytype != null && monday != null && tuesday != null &&
                    wednesday != null && thursday != null && friday != null && saturday != null && sunday != null &&
                    starttime_officehours != null && endtime_officehours != null && interval_in_minutes != null &&
                    frequencyexecutiontime != null && torecipients != null && ccrecipients != null && bccrecipients != null)
                {
                    // The checks run in this order and stop at the first failure: name, start
                    // time, end time, execution time and weekdays (only for frequency type "0"),
                    // then the To, Cc and Bcc addresses.
                    if (namereport.Text.Trim().Length == 0)
                    {
                        create_adminerrormessage(get_tekst(274)); // Name not filled in
                        return -1;
                    }
                    // Days are packed into one bit mask with Sunday as 1 through Saturday as 64;
                    // ticking Monday and Friday gives 2 + 32 = 34.
                    if (sunday.Checked == true) weekdays = weekdays + 1;
                    if (monday.Checked == true) weekdays = weekdays + 2;
                    if (tuesday.Checked == true) weekdays = weekdays + 4;
                    if (wednesday.Checked == true) weekdays = weekdays + 8;
                    if (thursday.Checked == true) weekdays = weekdays + 16;
                    if (friday.Checked == true) weekdays = weekdays + 32;
                    if (saturday.Checked == true) weekdays = weekdays + 64;
                    // An empty start time and a badly formed one get different messages, so the
                    // emptiness check has to run before istime_ok.
                    if (starttime_officehours.Text.Trim().Length == 0)
                    {
                        create_adminerrormessage(get_tekst(267)); // Start time  not filled in;
                        return -1;
                    }
                    else
                    {
                        if (istime_ok(starttime_officehours.Text.Trim()) == false)
                        {
                            create_adminerrormessage(get_tekst(268)); // Start time not correct;
                            return -1;
                        }
                    }
                    if (endtime_officehours.Text.Trim().Length == 0)
                    {
                        create_adminerrormessage(get_tekst(269)); // End time not filled in
                        return -1;
                    }
                    else
                    {
                        if (istime_ok(endtime_officehours.Text.Trim()) == false)
                        {
                            create_adminerrormessage(get_tekst(270)); // End time not correct;
                            return -1;
                        }
                    }
                    // An execution time and at least one weekday are required only when frequency
                    // type "0" is selected; other types skip both checks.
                    if (frequencytype.SelectedValue == "0")
                    {
                        if (frequencyexecutiontime.Text.Trim().Length == 0)
                        {
                            create_adminerrormessage(get_tekst(289)); // Execution time not filled out
                            return -1;
                        }
                        if (istime_ok(frequencyexecutiontime.Text) == false)
                        {
                            create_adminerrormessage(get_tekst(290)); // Execution time not correct;
                            return -1;
                        }
                    }
                    if (frequencytype.SelectedValue == "0")
                    {
                        if (sunday.Checked == false && monday.Checked == false && tuesday.Checked == false &&
                            wednesday.Checked == false && thursday.Checked == false && friday.Checked == false
                            && saturday.Checked == false)
                        {
                            create_adminerrormessage(get_tekst(266)); // Chosen weekdays not filled out;
                            return -1;
                        }
                    }
                    if (torecipients.Text.Trim().Length == 0)
                    {
                        create_adminerrormessage(get_tekst(271)); // Recipients not filled in;
                        return -1;
                    }
                    // Addresses are split on ';' and each piece is checked by ismailaddress_ok. A
                    // trailing semicolon produces an empty piece, and that piece is checked too.
                    string[] tt = torecipients.Text.Trim().Split(';');
                    for (int i = 0; i < tt.Length; i++)
                    {
                        if (ismailaddress_ok(tt[i]) == false)
                        {
                            tgs = get_tekst(272); // Recipient {0} not correct;
                            // The text's {0} placeholder is filled with the rejected address
                            // before the message is shown.
                            tgs = tgs.Replace("{0}", tt[i]);
                            create_adminerrormessage(string.Format(tgs, tt[i]));
                            return -1;
                        }
                    }
                    // Cc and Bcc may be left empty. Their addresses are checked only when the box
                    // has text, and the same emptiness test later decides whether they are
                    // written.
                    if (ccrecipients.Text.Trim().Length > 0)
                    {
                        string[] ct = ccrecipients.Text.Trim().Split(';');
                        for (int i = 0; i < ct.Length; i++)
                        {
                            if (ismailaddress_ok(ct[i]) == false)
                            {
                                tgs = get_tekst(272).Replace("{0}", ct[i]);
                                create_adminerrormessage(string.Format(tgs, ct[i]));
                                return -1;
                            }
                        }
                    }
                    if (bccrecipients.Text.Trim().Length > 0)
                    {
                        string[] bt = bccrecipients.Text.Trim().Split(';');
                        for (int i = 0; i < bt.Length; i++)
                        {
                            if (ismailaddress_ok(bt[i]) == false)
                            {
                                tgs = get_tekst(272).Replace("{0}", bt[i]);
                                create_adminerrormessage(string.Format(tgs, bt[i]));
                                return -1;
                            }
                        }
                    }
                    // The hour and minute are parsed from the texts that istime_ok has already
                    // accepted.
                    analyse_time_onscreen(starttime_officehours.Text.Trim(), ref starttime_hour, ref starttime_minute);
                    analyse_time_onscreen(endtime_officehours.Text.Trim(), ref endtime_hour, ref endtime_minute);
                    // For frequency type "0" the execution time comes from the form. For every
                    // other type it is fixed at hour 0, minute 5, which the formatting below turns
                    // into T00:05:00.
                    if (frequencytype.SelectedValue == "0")
                         analyse_time_onscreen(frequencyexecutiontime.Text.Trim(), ref frequency_hour, ref frequency_minute);
                    else
                    {
                        frequency_hour = 0;
                        frequency_minute = 5;
                    }
                    string conn;
                    // The connection string comes from the shared registry helper for the "admin"
                    // context.
                    conn = VGglobal.get_registry_generalconnectionstring("admin");
                    // Each time is written as year-month-dayThour:minute:00 using today's date. A
                    // start time with hour 8 and minute 5 becomes a value ending in T08:05:00.
                    string starttime_value = string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", rightnow.Year, rightnow.Month, rightnow.Day, starttime_hour, starttime_minute, 0);
                    string endtime_value = string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", rightnow.Year, rightnow.Month, rightnow.Day, endtime_hour, endtime_minute, 0);
                    string executiontime_value = string.Format("{0}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", rightnow.Year, rightnow.Month, rightnow.Day, frequency_hour, frequency_minute, 0);
                    using (SqlConnection cn = new SqlConnection(conn))
                    {
                        cn.Open();

                        int smtpconfigurationid = 0;
                        // Only a new report gets an SMTP configuration id, fetched over the
                        // already open connection; updates leave that column unchanged.
                        if (recordid < 1)
                        {
                            bool anewsmtpconfigid = false;
                            smtpconfigurationid = get_smtpsconfigurationid(cn, ref anewsmtpconfigid);

                            sqlstr = "insert into dbo.svg_ta_reportdefinitions ([name], [language], [frequencytype], [frequencydaysofweek], ";
                            sqlstr = sqlstr + "[starttime_officehours], [endtime_officehours], [interval_in_minutes], [frequencyexecutiontime], [torecipients], [smtpconfigurationid]";
                            update = "Values (@name, @language, @frequencytype, @frequencydaysofweek, @starttime_officehours, @endtime_officehours, @interval_in_minutes, @frequencyexecutiontime, @torecipients , @smtpconfigurationid";
                            // The column list and the Values list are grown in step. An empty Cc
                            // or Bcc field is left out of the insert, so the column gets whatever
                            // the table assigns.
                            if (ccrecipients.Text.Trim().Length > 0)
                            {
                                sqlstr = sqlstr + ", [ccrecipients]";
                                update = update + ", @ccrecipients";
                            }
                            if (bccrecipients.Text.Trim().Length > 0)
                            {
                                sqlstr = sqlstr + ", [bccrecipients]";
                                update = update + ", @bccrecipients";
                            }
                            // Both lists are closed here, giving a single "insert ... (cols)
                            // Values (...)" statement.
                            sqlstr = sqlstr + ") " + update + ")";
                         }
                        else
                        {
                            // Unlike the insert, an update always names the Cc and Bcc columns.
                            // When a field is empty it is set to NULL, which clears addresses
                            // saved earlier.
                            sqlstr = "update dbo.svg_ta_reportdefinitions set [name] = @name, [language] = @language,  [frequencytype] = @frequencytype, [frequencydaysofweek] = @frequencydaysofweek, ";
                            sqlstr = sqlstr + "[starttime_officehours] = @starttime_officehours, [endtime_officehours] = @endtime_officehours, [interval_in_minutes] = @interval_in_minutes, [frequencyexecutiontime] = @frequencyexecutiontime, [torecipients] = @torecipients";
                            if (ccrecipients.Text.Trim().Length > 0)
                                sqlstr = sqlstr + ", [ccrecipients] = @ccrecipients ";
                            else
                                sqlstr = sqlstr + string.Format(", [ccrecipients] = NULL ");
                            if (bccrecipients.Text.Trim().Length > 0)
                                sqlstr = sqlstr + ", [bccrecipients] = @bccrecipients ";
                            else
                                sqlstr = sqlstr + string.Format(", [bccrecipients] = NULL ");
                            // Only the row whose reportid equals recordid is changed.
                            sqlstr = sqlstr + " where [reportid] = @reportid ";

                        }
                        // The SQL text is logged before it runs; the parameter values do not
                        // appear in it.
                        VGglobal.global_log_to_file("admin", sqlstr, 7206, 4);
                        using (SqlCommand ccv = new SqlCommand(sqlstr, cn))
                        {
                            ccv.CommandType = System.Data.CommandType.Text;
                            // AddWithValue infers each parameter's type from the .NET value, so
                            // the text fields go in as strings and the weekday mask as an int.
                            ccv.Parameters.AddWithValue("@name", namereport.Text.Trim());
                            ccv.Parameters.AddWithValue("@language", language.SelectedValue);
                            ccv.Parameters.AddWithValue("@frequencytype", frequencytype.SelectedValue);
                            ccv.Parameters.AddWithValue("@frequencydaysofweek", weekdays);
                            ccv.Parameters.AddWithValue("@starttime_officehours", starttime_value);
                            ccv.Parameters.AddWithValue("@endtime_officehours", endtime_value);
                            ccv.Parameters.AddWithValue("@interval_in_minutes", interval_in_minutes.Text.Trim());
                            ccv.Parameters.AddWithValue("@frequencyexecutiontime", executiontime_value);
                            ccv.Parameters.AddWithValue("@torecipients", torecipients.Text.Trim());
                            // Cc and Bcc parameters are added under the same emptiness test that
                            // put their placeholders into the SQL, so the names always match.
                            if (ccrecipients.Text.Trim().Length > 0)
                                ccv.Parameters.AddWithValue("@ccrecipients", ccrecipients.Text.Trim());
                            if (bccrecipients.Text.Trim().Length > 0)
                                ccv.Parameters.AddWithValue("@bccrecipients", bccrecipients.Text.Trim());
                            // @smtpconfigurationid appears only in the insert and @reportid only
                            // in the update, so exactly one of them is added.
                            if (recordid < 1)
                                ccv.Parameters.AddWithValue("@smtpconfigurationid", smtpconfigurationid);
                            else
                                ccv.Parameters.AddWithValue("@reportid", recordid);
                            ccv.ExecuteNonQuery();
                        }
                    }

                }
                else 
                    VGglobal.global_log_to_file("admin", "Id not found in save report in adminmode", 574);
                return 0;
            }
            catch (Exception sh)
            {
                // sqlstr is still empty if the exception came before the statement was built.
                VGglobal.global_log_to_file("admin", sqlstr, 572);
                VGglobal.global_log_to_file("admin", string.Format("Error in saving admin report {0}", sh.Message), 574);
                return -1;
            }
        }
        /// <summary>
        /// Counts non-overlapping matches of pattern by restarting each search just past the
        /// previous match. For "[3][7]" with "[" it finds positions 0 and 3 and returns 2.
        /// </summary>
        private static int occurrence_count(string text, string pattern)
        {
            int count = 0;
            int i = 0;
            while ((i = text.IndexOf(pattern, i)) != -1)
            {
                i += pattern.Length;
                count++;
            }
            return count;
        }
        /// <summary>
        /// Builds a hidden or visible overlay panel plus a dialog panel, both added to
        /// UpdatePanel1. IDs are suffixed with touched, so each admin type gets its own pair.
        /// recordids uses the "[id][id]" form that Realdelete parses.
        /// </summary>
        private void create_admin_delete(Panel cur, int touched, string recordids, bool show)
        {
            bool multiple = false;
            // More than one "[" means several records are selected, which decides which of the two
            // texts stays visible.
            if (occurrence_count(recordids, "[") > 1) multiple = true;
            Panel Pan101delete = new Panel();
            Pan101delete.CssClass = "transdelete";
            // The client-side deletecancel and deleteconf functions receive the same touched
            // number, and the IDs "pan101delete", "delete", "realdelcancel" and "realdel" each
            // carry it as a suffix.
            Pan101delete.ID = string.Format("pan101delete{0}", touched);
            if (show == false) Pan101delete.Style.Add("display", "none");
            // The overlay is added before the dialog, so it comes first in the UpdatePanel's
            // control order.
            Pan101delete.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(Pan101delete);
            Panel delpan = new Panel();
            delpan.CssClass = "deletepanel";
            delpan.ID = string.Format("delete{0}", touched);
            add_breaks(delpan, 1);
            Label labdel0 = new Label();
            labdel0.ID = "labdel0";
            labdel0.Text = string.Format("<h1>{0}</h1>", get_tekst(163));
            delpan.Controls.Add(labdel0);

            add_breaks(delpan, 1);
            Label labdel1 = new Label();
                
            // touched values 6, 3, 9 and 14 each choose their own text; any other value falls back
            // to a common text. labdel1 is the label that stays shown when only one record is
            // selected.
            if (touched == 6) 
                labdel1.Text = get_tekst(168); 
            else
                if (touched == 3) 
                    labdel1.Text = get_tekst(81);
                else 
                    if (touched == 9) 
                        labdel1.Text = get_tekst(412); 
                    else 
                        if (touched == 14)
                            labdel1.Text = get_tekst(499);
                        else
                            labdel1.Text = get_tekst(110);
            labdel1.ID = "labdel1";
            delpan.Controls.Add(labdel1);
            Label labdel2 = new Label();
            // Same selection by touched for labdel2, the label that stays shown when several
            // records are selected.
            if (touched == 6) 
                labdel2.Text = get_tekst(416); 
            else 
                if (touched == 3) 
                    labdel2.Text = get_tekst(414); 
                else 
                    if (touched == 9) 
                        labdel2.Text = get_tekst(413); 
                    else 
                        if (touched == 14)
                            labdel2.Text = get_tekst(500);
                        else
                            labdel2.Text = get_tekst(415);
            labdel2.ID = "labdel2";
            delpan.Controls.Add(labdel2);

            // Labels are hidden only when the dialog is rendered visible. A hidden dialog keeps
            // both labels, so either one can be revealed on the client.
            if (show == true)
            {
                if (multiple == true)
                    labdel1.Style.Add("display", "none");
                else
                    labdel2.Style.Add("display", "none");
            }
            Literal div0 = new Literal();
            div0.Text = "<div class=\"deletediv\">";
            delpan.Controls.Add(div0);
            Button deletecancel = new Button();
            deletecancel.ID = string.Format("realdelcancel{0}", touched);
            deletecancel.Enabled = true;
            deletecancel.CssClass = "navbuttons";
            deletecancel.Text = get_tekst(90);
            // The button's postback depends on the boolean that deletecancel returns: when it
            // returns false, the postback is cancelled.
            deletecancel.OnClientClick = string.Format("return deletecancel({0});", touched);
            delpan.Controls.Add(deletecancel);
            Button deleteok = new Button();
            deleteok.ID = string.Format("realdel{0}", touched);
            deleteok.Text = " OK ";
            deleteok.Enabled = true;
            deleteok.CssClass = "navbuttons";
            // No server Click handler is attached here, so the OK button's effect goes through the
            // deleteconf client call.
            deleteok.OnClientClick = string.Format("return deleteconf({0});", touched);

            VGglobal.global_log_to_file("admin", string.Format("After setting Click "), 7325, 6);
            delpan.Controls.Add(deleteok);
            Literal div1 = new Literal();
            div1.Text = "</div>";
            delpan.Controls.Add(div1);
            // The overlay and the dialog share the show flag, so they appear or stay hidden
            // together.
            if (show == false) delpan.Style.Add("display", "none");
            delpan.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(delpan);
        }
        /// <summary>
        /// Clears the pending record ids and restarts Timer1 with a 300 ms interval. This is the
        /// same ending Realdelete uses, so both handlers leave the page in the same state.
        /// </summary>
        private void Cancel_delete(object sender, EventArgs e, int admintype)
        {
            VGglobal.global_log_to_file("admin", string.Format("cancel delete for admintype {0}", admintype), 97, 4);
            hiddendeleterecordid.Text = "";
            Timer1.Interval = 300;
            Timer1.Enabled = true;
        }
        /// <summary>
        /// Walks every "[id]" in recordids and applies the actions for admintype: 6 deletes a
        /// report, 9 a wallboard, 3 deactivates an agent and 4 a queue. Each failing step is
        /// logged, and the loop carries on with the later steps or records.
        /// </summary>
        private void Realdelete(object sender, EventArgs e, int admintype, string recordids)
        {
            VGglobal.global_log_to_file("admin", string.Format("Starting realdelete  for admintype {0} and recordids {1}",admintype, recordids), 7325);
            int j = 0, i = 0;
            int swyxuserid = 0;
            string sql = string.Empty;
            // Starts null and is passed by ref to the Swyx helpers. Whatever they assign to it
            // stays in this variable for the later records in the same call.
            SWConfigDataClientLib.LibManager apsm = null;
            string conn;
            conn = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection cn = new SqlConnection(conn))
            {
                cn.Open();
                // Parsing example for "[12][15]": j=0, i=3 gives "12"; the next search from 3
                // finds j=4, i=7 and gives "15"; the third search finds no "[" and the loop
                // breaks.
                for (;;)
                {
                    j = recordids.IndexOf("[", i);
                    if (j < 0) break;
                    i = recordids.IndexOf("]", j);
                    // An empty pair "[]" has i == j + 1 and is skipped. The next search starts at
                    // that "]".
                    if (i > j + 1)
                    {
                        string recordid = recordids.Substring(j + 1, i - j - 1);
                        // Reports: the definition row and its queue links are deleted in one try
                        // block, so if the first delete fails, the second is skipped.
                        if (admintype == 6)
                        {
                            try
                            {
                                sql = "delete from svg_ta_reportdefinitions where reportid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 224, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    cmd.ExecuteNonQuery();
                                }
                                sql = "delete from svg_ta_reportqueues where reportid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 224, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception ert)
                            {
                                VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sql, ert.Message), 7324);
                            }
                        }
                        // Wallboards: the configuration, queue and user rows are removed in that
                        // order, all within one try block.
                        if (admintype == 9)
                        {
                            try
                            {
                                sql = "delete from svg_ta_wallboardconfigurations where wallboardid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 224, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    cmd.ExecuteNonQuery();
                                }
                                sql = "delete from svg_ta_wallboardqueues where wallboardid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 224, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    cmd.ExecuteNonQuery();
                                }
                                sql = "delete from svg_ta_wallboardusers where wallboardid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 224, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception ert)
                            {
                                VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sql, ert.Message), 7324);
                            }
                        }

                        // Agents are deactivated, not deleted. Each of the three steps has its own
                        // try block, so a failure in one does not stop the others.
                        if (admintype == 3)
                        {
                            try
                            {
                                // Removes the agent from every queue through its userid.
                                sql = "delete from svg_ta_queuemembers where userid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 224, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception ert)
                            {
                                VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sql, ert.Message), 7324);
                            }

                            try
                            {
                                sql = "update  svg_ta_users set active = '0' where userid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 224, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception ert)
                            {
                                VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sql, ert.Message), 7324);
                            }
                            // The agent's Swyx user id is read after deactivation, and its phone
                            // skin is reset through set_swyx_skin_to_systemdefault when the id is
                            // positive.
                            try
                            {
                                sql = "select swyxuserid from svg_ta_users where userid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 224, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    // If no row matches, ExecuteScalar returns null, the int cast
                                    // throws, and the catch logs it without any skin reset.
                                    swyxuserid = (int)cmd.ExecuteScalar();
                                    if (swyxuserid > 0)
                                        set_swyx_skin_to_systemdefault(ref apsm, swyxuserid);
                                }
                            }
                            catch (Exception ert)
                            {
                                VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sql, ert.Message), 7324);
                            }
                        }
                        // Queues: the queue is marked inactive, then its members and call
                        // categories are deleted. All three are in one try block, so a failing
                        // update skips both deletes.
                        if (admintype == 4)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("Deactivate  queuenameid {0} ", recordid), 7316, 4);
                            try
                            {
                                sql = "update  svg_ta_queuenames set active = '0' where queuenameid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 224, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    cmd.ExecuteNonQuery();
                                }
                                sql = "delete from  svg_ta_queuemembers where queuenameid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 225, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    cmd.ExecuteNonQuery();
                                }
                                sql = "delete from  svg_ta_queuecallcategories where queuenameid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 225, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception ert)
                            {
                                VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sql, ert.Message), 7324);
                            }
                            // In a separate try block, the queue's own Swyx user id is read and
                            // passed to remove_script_user_from_swyx when positive. This step runs
                            // even if the block above failed.
                            try
                            {
                                VGglobal.global_log_to_file("admin", string.Format("Preparations to remove Swyx user for queuenameid {0} ", recordid), 7328, 4);
                                sql = "select swyxuserid from svg_ta_queuenames where queuenameid = @recordid";
                                VGglobal.global_log_to_file("admin", sql, 224, 4);
                                using (SqlCommand cmd = new SqlCommand(sql, cn))
                                {
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.AddWithValue("@recordid", recordid);
                                    swyxuserid = (int)cmd.ExecuteScalar();
                                    VGglobal.global_log_to_file("admin", string.Format("Nearly remove Swyx user for swyxuserid {0} ", swyxuserid), 7329, 4);

                                    if (swyxuserid > 0)
                                        remove_script_user_from_swyx(ref apsm, swyxuserid);
                                }
                            }
                            catch (Exception ert)
                            {
                                VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", sql, ert.Message), 7324);
                            }
                        }
                    }
                }
            }
            // Runs after the connection is closed, whatever the individual steps did.
            hiddendeleterecordid.Text = "";
            // Timer1 is re-armed for 300 ms, so the timer fires again shortly after this response.
            Timer1.Interval = 300;
            Timer1.Enabled = true;
        }
        /// <summary>
        /// Adds items to curdrop, in order: a first entry with an empty value, the global skins,
        /// then the user's own skins when userid is positive. It then tries to select that user's
        /// current skin. Items are appended without clearing the list. Returns false only when the
        /// configuration service fails outside the selection step; items added before the failure
        /// stay in the list.
        /// </summary>
        private bool fill_drop_with_skins(DropDownList curdrop, int userid, int orgpos)
        {
            bool RetVal = true;
            string skinname = string.Empty;
            SWConfigDataClientLib.LibManager apm;
            VGglobal.global_log_to_file("admin", string.Format("Getting skins for userid {0} from pos {1}", userid, orgpos), 522, 4);
            try
            {
                apm = new SWConfigDataClientLib.LibManager();
                // Connects with plain authentication to the base URL from the registry helper,
                // using the user name and password stored in the session.
                apm.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.PLAIN;

                apm.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                apm.Username = Convert.ToString(Session["username"]);
                apm.Password = Convert.ToString(Session["password"]);
                // The user's skin name is read from the configuration blob. If several entries
                // match the ID filter, the last one wins.
                if (userid > 0)
                {
                    SWConfigDataClientLib.Proxies.Users.UserEnum uu = apm.GetUserEnum();
                    uu.ExecuteIDFilter(userid);
                    foreach (SWConfigDataClientLib.Proxies.Users.UserEntry u in uu.PrimaryCollection)
                    {
                        byte[] Blob = u.GetUserConfigData();
                        IpPbxBLOB.UserSettings cPhoneConfigBLOB = new IpPbxBLOB.UserSettings();
                        cPhoneConfigBLOB.SetBLOB(Blob);
                        VGglobal.global_log_to_file("admin", string.Format("userid {0} name {1} skin {2}", u.UserID, u.Name, cPhoneConfigBLOB.m_szSkinName), 2033, 4);
                        skinname = cPhoneConfigBLOB.m_szSkinName;
                    }
                }
                // The first entry has an empty value, so a drop-down with nothing else selected
                // posts back an empty skin name.
                ListItem chi = new ListItem();
                chi.Text = get_tekst(31);
                chi.Value = "";
                curdrop.Items.Add(chi);
                SWConfigDataClientLib.Proxies.Files.FilesFacade ff = apm.GetFilesFacade();
                SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection fv = ff.GetFileList("%", SWConfigDataClientLib.Proxies.Files.FileScope.Global, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Skins, 0, false);
                foreach (SWConfigDataClientLib.Proxies.Files.FileListEntry skn in fv)
                {
                    ListItem chiq = new ListItem();
                    chiq.Text = skn.Name;
                    chiq.Value = skn.Name;
                    curdrop.Items.Add(chiq);
                }
                // User-scoped skins are fetched only for a real user id and are listed after the
                // global ones.
                if (userid > 0)
                {
                    fv = ff.GetFileList("%", SWConfigDataClientLib.Proxies.Files.FileScope.User, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Skins, userid, false);
                    foreach (SWConfigDataClientLib.Proxies.Files.FileListEntry skn in fv)
                    {
                        ListItem chiq = new ListItem();
                        chiq.Text = skn.Name;
                        chiq.Value = skn.Name;
                        curdrop.Items.Add(chiq);
                    }
                }
                // Setting SelectedValue to a name that is not in the list throws. That exception
                // is caught and logged here, so the list keeps its first entry selected and the
                // method still returns true.
                if (userid > 0 && skinname.Length > 0)
                {
                    try
                    {
                        curdrop.SelectedValue = skinname;
                    }
                    catch (Exception exxvg)
                    {
                        VGglobal.global_log_to_file("admin", string.Format("Error in setting skin {0}", exxvg.Message), 75);
                    }
                }
            }
            catch (Exception exv)
            {
                VGglobal.global_log_to_file("admin", string.Format("error in fill_drop_with_skins: {0}", exv.Message), 1241);
                RetVal = false;
            }
            return RetVal;
        }
        /// <summary>
        /// Adds a leading entry with an empty value and then every global music file, and tries to
        /// select holdmusic. Like the skin list, it appends to curdrop and returns false only when
        /// the configuration service call fails.
        /// </summary>
        private bool fill_drop_with_holdmusic(DropDownList curdrop, string holdmusic)
        {
            bool RetVal = true;
            SWConfigDataClientLib.LibManager apm;
            VGglobal.global_log_to_file("admin", string.Format("Getting holdmusic"), 522, 4);
            try
            {
                apm = new SWConfigDataClientLib.LibManager();
                apm.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.PLAIN;

                apm.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                apm.Username = Convert.ToString(Session["username"]);
                apm.Password = Convert.ToString(Session["password"]);
                // An empty holdmusic value matches this first entry, so the selection below
                // succeeds and this entry stays selected.
                ListItem chi = new ListItem();
                chi.Text = get_tekst(357);
                chi.Value = "";
                curdrop.Items.Add(chi);
                SWConfigDataClientLib.Proxies.Files.FilesFacade ff = apm.GetFilesFacade();
                // The call matches the skin query except for category Music and a true final
                // argument.
                SWConfigDataClientLib.Proxies.Files.FileListPrimaryCollection fv = ff.GetFileList("%", SWConfigDataClientLib.Proxies.Files.FileScope.Global, SWConfigDataClientLib.Proxies.Files.PreDefinedFileCategory.Music, 0, true);
                foreach (SWConfigDataClientLib.Proxies.Files.FileListEntry skn in fv)
                {
                    ListItem chiq = new ListItem();
                    chiq.Text = skn.Name;
                    chiq.Value = skn.Name;
                    curdrop.Items.Add(chiq);
                }

                VGglobal.global_log_to_file("admin", string.Format("Getting holdmusic"), 1522, 4);

                // An unknown name makes the SelectedValue setter throw. Only that case is caught
                // here, so the filled list is kept and the method still returns true.
                try
                {
                    curdrop.SelectedValue = holdmusic;
                }
                catch (Exception exxvg)
                {
                    VGglobal.global_log_to_file("admin", string.Format("Error in setting holdmusic {0}", exxvg.Message), 75);
                }

                VGglobal.global_log_to_file("admin", string.Format("End getting holdmusic"), 522, 4);
            }
            catch (Exception exv)
            {
                VGglobal.global_log_to_file("admin", string.Format("error in fill_drop_with_holdmusic: {0}", exv.Message), 1241);
                RetVal = false;
            }
            return RetVal;
        }       
        /// <summary>
        /// Returns the skin name stored in the configuration blob of curuserid. It returns an empty
        /// string when no user matches, and a fixed text instead of a skin name when the service
        /// call throws.
        /// </summary>
        private string get_skin_for(int curuserid)
        {
            string RetVal = string.Empty;
            try
            {
                SWConfigDataClientLib.LibManager apm = new SWConfigDataClientLib.LibManager();
                apm.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.PLAIN;

                apm.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                apm.Username = Convert.ToString(Session["Username"]);
                apm.Password = Convert.ToString(Session["Password"]);
                SWConfigDataClientLib.Proxies.Users.UserEnum uu = apm.GetUserEnum();
                uu.ExecuteIDFilter(curuserid);
                // The ID filter matches one user ID; if several entries come back, the last blob
                // read decides the result.
                foreach (SWConfigDataClientLib.Proxies.Users.UserEntry u in uu.PrimaryCollection)
                {
                    byte[] Blob = u.GetUserConfigData();
                    IpPbxBLOB.UserSettings cPhoneConfigBLOB = new IpPbxBLOB.UserSettings();
                    cPhoneConfigBLOB.SetBLOB(Blob);
                    VGglobal.global_log_to_file("admin", string.Format("userid {0} name {1} skin {2}", u.UserID, u.Name, cPhoneConfigBLOB.m_szSkinName), 2033, 4);
                    RetVal = cPhoneConfigBLOB.m_szSkinName;
                }
            }
            catch (Exception ecf)
            {
                string tgs;
                tgs = string.Format("Error in getting skin ({1}) on  CDS  error {0}", ecf.Message, curuserid);
                VGglobal.global_log_to_file("admin", tgs, 11041);

                // Callers get this fixed text on any error, so they cannot tell it apart from a
                // real skin name by its type.
                RetVal = "Hier komt de skin online";
            }
            return RetVal;
        }
}
