/*
 * Builds two sections of an admin wizard panel from stored settings: the report definitions and
 * the outgoing mail (SMTP) configuration. It also has two server handlers that enable or disable a
 * pair of login text boxes. fill_report_data reads svg_ta_reportdefinitions over one connection
 * and folds the rows into a few local values. It then appends labels, check boxes, a language
 * drop-down and text boxes to the panel it is given. fill_smtp_data first looks up a configuration
 * id, reads that one row of svg_ta_smtpconfigurations, and appends the mail-server controls the
 * same way. Both methods log and swallow every exception, so a failure leaves the panel partly
 * built rather than failing the page, and the handlers find controls only by the IDs assigned
 * here.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Security.Cryptography;
using System.DirectoryServices;



public partial class adminvg : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Reads every report definition in reportid order and keeps only the first row of each
    /// frequency type 0, 1 and 4, which drive the daily, weekly and monthly boxes. Rows with any
    /// other type, or a null type, are ignored. Recipients, language, office hours and the
    /// statistics flag come from the very first qualifying row only. The controls are then added to
    /// pan0 in the order they appear on screen.
    /// </summary>
    void fill_report_data(Panel pan0)
    {
        string sqlstr = string.Empty;
        int counter = 0;
        // Each flag records that a row of that type has been seen. The flags gate the first-row
        // handling in the loop and later set the three frequency check boxes.
        bool daily_found = false, weekly_found = false, monthly_found = false;
        // Bit mask taken from the first daily row. The weekday boxes below test 0x01 for Sunday,
        // 0x02 for Monday and so on up to 0x40 for Saturday. It stays 0 when there is no daily row
        // or its column is null.
        int frequencyDaysOfWeek = 0;
        int language = 0;
        // nostarttime stays true while the start office-hour column is null, and noendtime while the
        // end column is null. When true, the start and end text boxes fall back to 08:00 and
        // 18:00.
        bool nostarttime = true, noendtime = true;
        DateTime wizStartTime = System.DateTime.Now;
        DateTime wizEndTime = System.DateTime.Now;
        // Stage marker that is written into the error log, so a logged failure shows how far the
        // method got. The stages are 1000 in the loop, 4000 and 5000 while shared fields are read,
        // 2000 after the read, and 3000 from the language section on.
        int sstep = 0;
        bool checkboxstate = true;
        // True as soon as the query returns any row, whatever its type. It tells "nothing
        // configured yet", which gets defaults, apart from "configured but without a daily
        // report".
        bool anyfound = false;
        bool userstatistics = false;
        string toreceivers = string.Empty;

        try
        {
            string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection dbConnection = new SqlConnection(connectionstring))
            {
                dbConnection.Open();

                sqlstr = string.Format("select [name], [frequencytype], [frequencydaysofweek],[frequencyexecutiontime], [torecipients], [language], [starttime_officehours], [endtime_officehours], [userstatistics] from svg_ta_reportdefinitions  order by reportid");
                using (SqlCommand sqlCommand = new SqlCommand(sqlstr, dbConnection))
                {
                    sqlCommand.CommandType = CommandType.Text;
                    SqlDataReader reader = sqlCommand.ExecuteReader();
                    // The first Read decides anyfound. The do-while then handles that already-read
                    // row before calling Read again, so the first row is not skipped.
                    if (reader.Read())
                    {
                        anyfound = true;
                        do
                        {
                            sstep = 1000;
                            if (!reader.IsDBNull(1))
                            {
                                int frequencytype = reader.GetInt32(1);
                                // Only the first row of each wanted type passes. For rows typed 0,
                                // 0, 1 the second type-0 row is skipped, and its days and settings
                                // are never read.
                                if ((frequencytype == 0 && !daily_found) || (frequencytype == 1 && !weekly_found) || (frequencytype == 4 && !monthly_found))
                                {
                                    // The weekday mask is read only from a daily row. Days stored
                                    // on weekly or monthly rows do not reach the weekday boxes.
                                    if (frequencytype == 0)
                                        if (!reader.IsDBNull(2))
                                            frequencyDaysOfWeek = reader.GetInt32(2);
                                    // This is true only for the first qualifying row. For example,
                                    // if the weekly row comes before the daily row in reportid
                                    // order, the recipients, language, office hours and statistics
                                    // flag come from the weekly row. The daily row then only
                                    // contributes its weekday mask.
                                    if (!daily_found && !weekly_found && !monthly_found)
                                    {
                                        sstep = 4000;
                                        if (!reader.IsDBNull(4))
                                            toreceivers = reader.GetString(4);
                                        if (!reader.IsDBNull(5))
                                            language = reader.GetInt32(5);
                                        if (!reader.IsDBNull(6))
                                        {
                                            nostarttime = false;
                                            wizStartTime = reader.GetDateTime(6);
                                        }
                                        if (!reader.IsDBNull(7))
                                        {
                                            noendtime = false;
                                            wizEndTime = reader.GetDateTime(7);
                                        }
                                        if (!reader.IsDBNull(8))
                                            userstatistics = reader.GetBoolean(8);
                                        sstep = 5000;
                                    }
                                    switch (frequencytype)
                                    {
                                        case (0):
                                            daily_found = true;
                                            break;
                                        case (1):
                                            weekly_found = true;
                                            break;
                                        case (4):
                                            monthly_found = true;
                                            break;
                                    }

                                }
                            }
                            // Once all three types are found, later rows cannot change anything,
                            // because every branch above is gated by the flags. The loop stops
                            // reading early.
                            if (daily_found && weekly_found && monthly_found)
                                break; // no need to fill when all data has been fetched
                        } while (reader.Read());
                    }
                    reader.Close();
                }
            }
            // The weekday boxes are disabled when definitions exist but none is daily, for example
            // a table holding only a weekly row. They are enabled when the table is empty or a
            // daily row exists.
            if(anyfound && !daily_found)
                checkboxstate = false;
            else
                checkboxstate = true;

            sstep = 2000;

            if (counter < 1)
            {
                VGglobal.global_log_to_file("admin", "Starting on wizard 5", 1717, 4);

                Label myLabel25 = new Label();
                myLabel25.Text = get_tekst(36);
                myLabel25.ID = "lab51";
                myLabel25.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                myLabel25.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myLabel25.EnableViewState = false;
                pan0.Controls.Add(myLabel25);

                Literal myLiteral9 = new Literal();
                myLiteral9.Text = "<br />";
                myLiteral9.EnableViewState = false;
                pan0.Controls.Add(myLiteral9);

                CheckBox myCheckBox4 = new CheckBox();
                myCheckBox4.Text = get_tekst(37);
                myCheckBox4.ID = "daily";
                myCheckBox4.Width = 150;
                myCheckBox4.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                // AutoPostBack submits the page on every click of this box. Daily_CheckedChanged
                // can only run on that postback if this method builds the box again with the same
                // ID "daily".
                myCheckBox4.CheckedChanged += new EventHandler(Daily_CheckedChanged);
                myCheckBox4.AutoPostBack = true;
                myCheckBox4.EnableViewState = false;
                if (daily_found)
                    myCheckBox4.Checked = true;
                else
                    myCheckBox4.Checked = false;
                // With an empty table the daily box starts checked as the default for a first
                // setup. This overrides the assignment just above.
                if(!anyfound)
                    myCheckBox4.Checked = true;
                pan0.Controls.Add(myCheckBox4);

                CheckBox myCheckBox41 = new CheckBox();
                myCheckBox41.Text = get_tekst(38);
                myCheckBox41.ID = "weekly";
                myCheckBox41.Width = 150;
                if (weekly_found)
                    myCheckBox41.Checked = true;
                else
                    myCheckBox41.Checked = false;
                myCheckBox41.EnableViewState = false;
                pan0.Controls.Add(myCheckBox41);

                CheckBox myCheckBox42 = new CheckBox();
                myCheckBox42.Text = get_tekst(39);
                myCheckBox42.ID = "monthly";
                myCheckBox42.Width = 150;
                if (monthly_found)
                    myCheckBox42.Checked = true;
                else
                    myCheckBox42.Checked = false;
                myCheckBox42.EnableViewState = false;
                pan0.Controls.Add(myCheckBox42);

                Literal myLiteral10 = new Literal();
                myLiteral10.Text = "<br /><br />";
                myLiteral10.EnableViewState = false;
                pan0.Controls.Add(myLiteral10);

                Label myLabel26 = new Label();
                myLabel26.Text = get_tekst(40);
                myLabel26.ID = "lab54";
                myLabel26.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                myLabel26.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myLabel26.EnableViewState = false;
                pan0.Controls.Add(myLabel26);

                Literal myLiteral11 = new Literal();
                myLiteral11.Text = "<br />";
                myLiteral11.EnableViewState = false;
                pan0.Controls.Add(myLiteral11);

                #region checkboxen

                CheckBox myCheckBox44 = new CheckBox();
                myCheckBox44.Text = get_tekst(41);
                myCheckBox44.ID = "monday";
                myCheckBox44.Width = 120;
                myCheckBox44.Enabled = checkboxstate;
                myCheckBox44.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myCheckBox44.EnableViewState = false;
                // With no definitions, Monday to Friday start checked. Otherwise a box is checked
                // only when its bit is set. For example, a mask of 0x3E (62) sets Monday 0x02
                // through Friday 0x20 and leaves Saturday 0x40 and Sunday 0x01 clear.
                if (!anyfound)
                    myCheckBox44.Checked = true;
                else
                    if ((frequencyDaysOfWeek & 0x02) > 0)
                        myCheckBox44.Checked = true;
                pan0.Controls.Add(myCheckBox44);

                CheckBox myCheckBox45 = new CheckBox();
                myCheckBox45.Text = get_tekst(42);
                myCheckBox45.ID = "tuesday";
                myCheckBox45.Width = 120;
                myCheckBox45.Enabled = checkboxstate;
                myCheckBox45.EnableViewState = false;
                if (!anyfound)
                    myCheckBox45.Checked = true;
                else
                    if ((frequencyDaysOfWeek & 0x04) > 0)
                        myCheckBox45.Checked = true;
                pan0.Controls.Add(myCheckBox45);

                CheckBox myCheckBox46 = new CheckBox();
                myCheckBox46.Text = get_tekst(43);
                myCheckBox46.ID = "wednesday";
                myCheckBox46.Enabled = checkboxstate;
                myCheckBox46.Width = 120;
                myCheckBox46.EnableViewState = false;
                if (!anyfound)
                    myCheckBox46.Checked = true;
                else
                    if ((frequencyDaysOfWeek & 0x08) > 0)
                        myCheckBox46.Checked = true;
                pan0.Controls.Add(myCheckBox46);

                CheckBox myCheckBox47 = new CheckBox();
                myCheckBox47.Text = get_tekst(44);
                myCheckBox47.ID = "thursday";
                myCheckBox47.Enabled = checkboxstate;
                myCheckBox47.Width = 120;
                myCheckBox47.EnableViewState = false;
                if (!anyfound)
                    myCheckBox47.Checked = true;
                else
                    if ((frequencyDaysOfWeek & 0x10) > 0)
                        myCheckBox47.Checked = true;
                pan0.Controls.Add(myCheckBox47);

                CheckBox myCheckBox48 = new CheckBox();
                myCheckBox48.Text = get_tekst(45);
                myCheckBox48.ID = "friday";
                myCheckBox48.Width = 120;
                myCheckBox48.Enabled = checkboxstate;
                if (!anyfound)
                    myCheckBox48.Checked = true;
                else
                    if ((frequencyDaysOfWeek & 0x20) > 0)
                        myCheckBox48.Checked = true;
                myCheckBox48.EnableViewState = false;
                pan0.Controls.Add(myCheckBox48);

                CheckBox myCheckBox49 = new CheckBox();
                myCheckBox49.Text = get_tekst(46);
                myCheckBox49.ID = "saturday";
                myCheckBox49.Width = 120;
                myCheckBox49.Enabled = checkboxstate;
                myCheckBox49.EnableViewState = false;
                // The weekend boxes have no default. On an empty table they stay unchecked, so the
                // default selection is Monday to Friday.
                if (anyfound)
                    if ((frequencyDaysOfWeek & 0x40) > 0)
                        myCheckBox49.Checked = true;
                pan0.Controls.Add(myCheckBox49);

                CheckBox myCheckBox50 = new CheckBox();
                myCheckBox50.Text = get_tekst(47);
                myCheckBox50.ID = "sunday";
                myCheckBox50.Width = 120;
                myCheckBox50.Enabled = checkboxstate;
                myCheckBox50.EnableViewState = false;
                // Sunday is the lowest bit, 0x01, not the highest.
                if (anyfound)
                    if ((frequencyDaysOfWeek & 0x01) > 0)
                        myCheckBox50.Checked = true;
                pan0.Controls.Add(myCheckBox50);

                #endregion

                Literal myLiteral12 = new Literal();
                myLiteral12.Text = "<br /><br />";
                myLiteral12.EnableViewState = false;
                pan0.Controls.Add(myLiteral12);

                sstep = 3000; // Language

                Label myLabel27 = new Label();
                myLabel27.Text = get_tekst(48);
                myLabel27.ID = "lab52";
                myLabel27.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                myLabel27.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myLabel27.EnableViewState = false;
                pan0.Controls.Add(myLabel27);

                DropDownList myDdl2 = new DropDownList();
                myDdl2.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myDdl2.ID = "language";
                myDdl2.EnableViewState = false;

                ListItem myListItem33 = new ListItem();
                myListItem33.Text = get_tekst(49); // nl
                myListItem33.Value = "0";
                // Pre-selects the first item. This choice is replaced when SelectedValue is
                // assigned below.
                myListItem33.Selected = true;
                myDdl2.Items.Add(myListItem33);

                ListItem myListItem34 = new ListItem();
                myListItem34.Text = get_tekst(50); // fr
                myListItem34.Value = "1";
                myDdl2.Items.Add(myListItem34);

                ListItem myListItem35 = new ListItem();
                myListItem35.Text = get_tekst(51); // en
                myListItem35.Value = "2";
                myDdl2.Items.Add(myListItem35);

                ListItem myListItem36 = new ListItem();
                myListItem36.Text = get_tekst(52);  // de
                myListItem36.Value = "3";
                myDdl2.Items.Add(myListItem36);

                ListItem myListItem37 = new ListItem();
                myListItem37.Text = get_tekst(53);  // it
                myListItem37.Value = "4";
                myDdl2.Items.Add(myListItem37);
                // The stored language must equal one of the item values 0 to 4. Any other number
                // makes the SelectedValue setter throw ArgumentOutOfRangeException. The catch
                // block then logs it with stage 3000, and the office hours, recipients and
                // statistics controls are never added.
                myDdl2.SelectedValue = Convert.ToString(language);
                pan0.Controls.Add(myDdl2);

                add_breaks(pan0, 2);

                Label myLabel28 = new Label();
                myLabel28.Text = get_tekst(54);
                myLabel28.ID = "5";
                myLabel28.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                myLabel28.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myLabel28.EnableViewState = false;
                pan0.Controls.Add(myLabel28);

                Literal myLiteral13 = new Literal();
                myLiteral13.Text = "<br />";
                myLiteral13.EnableViewState = false;
                pan0.Controls.Add(myLiteral13);

                Label myLabel29 = new Label();
                myLabel29.Text = get_tekst(55);  // Startzeit 
                myLabel29.ID = "lab56";
                myLabel29.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                myLabel29.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myLabel29.EnableViewState = false;
                pan0.Controls.Add(myLabel29);

                TextBox myTb5 = new TextBox();
                myTb5.ID = "starttime";
                myTb5.Width = 200;
                // A null start column gives the fixed 08:00 default. Otherwise the stored time is
                // formatted by place_time_onscreen.
                if (nostarttime)
                    myTb5.Text = place_time_onscreen(new DateTime(2017, 1, 1, 8, 0, 0)); // new format
                else
                    myTb5.Text = place_time_onscreen(wizStartTime); // new format
                myTb5.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                myTb5.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myTb5.EnableViewState = false;
                pan0.Controls.Add(myTb5);

                Label myLabel30 = new Label();
                myLabel30.Text = get_tekst(56);   // endtijd
                myLabel30.ID = "lab57";
                myLabel30.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                myLabel30.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myLabel30.EnableViewState = false;
                pan0.Controls.Add(myLabel30);

                TextBox myTb6 = new TextBox();
                myTb6.ID = "endtime";
                myTb6.Width = 200;
                // The end time follows the same rule as the start time, with 18:00 as the default
                // when the column is null.
                if (noendtime)
                    myTb6.Text = place_time_onscreen(new DateTime(2017, 1, 1, 18, 0, 0)); // new format
                else
                    myTb6.Text = place_time_onscreen(wizEndTime); // new format
                myTb6.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                myTb6.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myTb6.EnableViewState = false;
                pan0.Controls.Add(myTb6);

                Literal myLiteral14 = new Literal();
                myLiteral14.Text = "<br /><br />";
                myLiteral14.EnableViewState = false;
                pan0.Controls.Add(myLiteral14);

                Label myLabel31 = new Label();
                myLabel31.Text = get_tekst(57);  // Ontvangers
                myLabel31.ID = "lab55";
                myLabel31.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                myLabel31.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myLabel31.EnableViewState = false;
                pan0.Controls.Add(myLabel31);

                Literal myLiteral15 = new Literal();
                myLiteral15.Text = "<br />";
                myLiteral15.EnableViewState = false;
                pan0.Controls.Add(myLiteral15);

                TextBox myTb7 = new TextBox();
                myTb7.ID = "sentpeople";
                myTb7.Width = 400;
                myTb7.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                myTb7.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                // The stored recipient string is shown unchanged. It is empty when the column is
                // null or no qualifying row was read.
                myTb7.Text = toreceivers;
                myTb7.EnableViewState = false;
                pan0.Controls.Add(myTb7);

                add_breaks(pan0, 2);

                // add gdpr-statistics to report wizard
                Label myLabel59 = new Label();
                // Unlike the controls above, this label and the check box below leave view state
                // at its default setting.
                myLabel59.Text = get_tekst(358);
                myLabel59.ID = "lab591wiz";
                myLabel59.Width = 200;
                myLabel59.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                pan0.Controls.Add(myLabel59);

                CheckBox myCb36 = new CheckBox();
                myCb36.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                myCb36.Text = "";
                myCb36.ID = "userstatisticswizard";
                // Stays unchecked unless the first qualifying row holds true in userstatistics.
                myCb36.Checked = userstatistics;
                pan0.Controls.Add(myCb36);
            }
        }
        catch (Exception exc)
        {
            // Logs the query text, then the message prefixed with the stage number. Controls added
            // before the failure stay in pan0.
            VGglobal.global_log_to_file("admin", sqlstr, 54);
            VGglobal.global_log_to_file("admin", string.Format("{1} Error fill_report_data {0}", exc.Message, sstep), 10411);
        }
    }
    /// <summary>
    /// Looks up one SMTP configuration id and reads that row, then builds the mail-server section.
    /// When the id is zero or negative, or no row matches, the text boxes start empty and both
    /// check boxes start unchecked.
    /// </summary>
    void fill_smtp_data(Panel pan0)
    {
        string sqlstr = string.Empty;
        string mailserver = string.Empty;
        int port = 0;
        int authentication = 0;
        string username = string.Empty;
        string password = string.Empty;
        string emailaddress = string.Empty;
        int smtpconfigurationid = 0;
        Boolean newsmtpconfig = false;

        try
        {
            string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection dbConnection = new SqlConnection(connectionstring))
            {
                dbConnection.Open();
                // The lookup also sets newsmtpconfig by reference. Only an id greater
                // than 0 leads to a query.
                smtpconfigurationid = get_smtpsconfigurationid(dbConnection, ref newsmtpconfig);

                if (smtpconfigurationid > 0)
                {
                    SqlDataReader reader;
                    sqlstr = string.Format("select [server], [port], [authorisation],[username],[password], [from] from svg_ta_smtpconfigurations where smtpconfigurationid = {0}", smtpconfigurationid);
                    using (SqlCommand sqlCommand = new SqlCommand(sqlstr, dbConnection))
                    {
                        sqlCommand.CommandType = CommandType.Text;
                        reader = sqlCommand.ExecuteReader();

                        if (reader.Read())
                        {

                            if (!reader.IsDBNull(0))
                                mailserver = reader.GetString(0);
                            if (!reader.IsDBNull(1))
                                port = reader.GetInt32(1);
                            if (!reader.IsDBNull(2))
                                authentication = reader.GetInt32(2);
                            if (!reader.IsDBNull(3))
                                username = reader.GetString(3);
                            if (!reader.IsDBNull(4))
                            {
                                Byte[] encodedPasswordBytes = new Byte[reader.GetBytes(4, 0, null, 0, 0)];
                                reader.GetBytes(4, 0, encodedPasswordBytes, 0, encodedPasswordBytes.Length);
                                encodedPasswordBytes = ProtectedData.Unprotect(encodedPasswordBytes, VGglobal.smtp_entropy, DataProtectionScope.LocalMachine);

                                password = System.Text.Encoding.UTF8.GetString(encodedPasswordBytes);
                                password = password.Trim();
                            }
                            if (!reader.IsDBNull(5))
                                emailaddress = reader.GetString(5);
                        }
                    }
                    reader.Close();
                }
            }

            Label myLabel32 = new Label();
            myLabel32.Text = get_tekst(58);   // SMTP server
            myLabel32.ID = "lab61";
            myLabel32.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            myLabel32.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            myLabel32.EnableViewState = false;
            pan0.Controls.Add(myLabel32);

            Literal myLiteral18 = new Literal();
            myLiteral18.Text = "<br />";
            pan0.Controls.Add(myLiteral18);

            Label myLabel33 = new Label();
            myLabel33.Text = get_tekst(59);  //  Port
            myLabel33.ID = "lab62";
            myLabel33.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            myLabel33.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            myLabel33.EnableViewState = false;
            pan0.Controls.Add(myLabel33);

            Literal myLiteral19 = new Literal();
            myLiteral19.Text = "<br /><br />";
            myLiteral19.EnableViewState = false;
            pan0.Controls.Add(myLiteral19);

            Label myLabel34 = new Label();
            myLabel34.Text = get_tekst(60);  // serveradres
            myLabel34.Width = 200;
            myLabel34.ID = "lab63";
            myLabel34.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            myLabel34.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            myLabel34.EnableViewState = false;
            pan0.Controls.Add(myLabel34);
            Label myLabel35 = new Label();
            myLabel35.Text = get_tekst(61);  //  portnummer
            myLabel35.ID = "lab64";
            myLabel35.Width = 100;
            myLabel35.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            myLabel35.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            myLabel35.EnableViewState = false;
            pan0.Controls.Add(myLabel35);

            Literal myLiteral20 = new Literal();
            myLiteral20.Text = "<br />";
            pan0.Controls.Add(myLiteral20);

            TextBox myTb14 = new TextBox();
            myTb14.ID = "mailserver";
            myTb14.Width = 200;
            myTb14.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            myTb14.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            myTb14.EnableViewState = false;
            myTb14.Text = mailserver;
            pan0.Controls.Add(myTb14);

            TextBox myTb15 = new TextBox();
            myTb15.ID = "smtpport";
            myTb15.Width = 200;
            myTb15.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            myTb15.Style.Add(HtmlTextWriterStyle.MarginLeft, "28px");
            myTb15.EnableViewState = false;
            // A port of 0, from a missing row or a null column, shows an empty box instead of "0".
            if (port > 0)
                myTb15.Text = Convert.ToString(port);
            else
                myTb15.Text = "";
            pan0.Controls.Add(myTb15);

            Literal myLiteral21 = new Literal();
            myLiteral21.Text = "<br />";
            pan0.Controls.Add(myLiteral21);

            Label myLabel36 = new Label();
            myLabel36.Text = get_tekst(62);  // Organisations E-mailadres
            myLabel36.ID = "lab65";
            myLabel36.Style.Add(HtmlTextWriterStyle.MarginTop, "20px");
            myLabel36.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            myLabel36.EnableViewState = false;
            pan0.Controls.Add(myLabel36);
            Literal myLiteral22 = new Literal();
            myLiteral22.Text = "<br />";
            myLiteral22.EnableViewState = false;
            pan0.Controls.Add(myLiteral22);

            TextBox myTb16 = new TextBox();
            myTb16.ID = "orgadr";
            myTb16.Width = 200;
            myTb16.Text = emailaddress;
            myTb16.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            myTb16.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            myTb16.EnableViewState = false;
            pan0.Controls.Add(myTb16);

            CheckBox myCheckBox13 = new CheckBox();
            myCheckBox13.Text = get_tekst(63);
            myCheckBox13.ID = "usessl";
            myCheckBox13.Style.Add(HtmlTextWriterStyle.MarginLeft, "26px");
            myCheckBox13.EnableViewState = false;
            // authentication works as two flags: 1 means SSL, 2 means a login is required, and 3
            // means both. With 3, usessl and enableauth are checked and the login boxes are
            // enabled. With 1, only usessl is checked and the login boxes stay disabled.
            if (authentication == 1 || authentication == 3)
                myCheckBox13.Checked = true;
            else
                myCheckBox13.Checked = false;
            pan0.Controls.Add(myCheckBox13);

            Literal myLiteral23 = new Literal();
            myLiteral23.Text = "<br />";
            myLiteral23.EnableViewState = false;
            pan0.Controls.Add(myLiteral23);

            CheckBox myCheckBox14 = new CheckBox();
            myCheckBox14.Text = get_tekst(64);  // authorisation required
            myCheckBox14.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            myCheckBox14.ID = "enableauth";
            myCheckBox14.EnableViewState = false;
            if (authentication == 2 || authentication == 3)
                myCheckBox14.Checked = true;
            else
                myCheckBox14.Checked = false;
            // No postback happens here. The onchange attribute runs the client script autchange()
            // instead, and this method attaches no server CheckedChanged handler to the box.
            myCheckBox14.AutoPostBack = false;
            myCheckBox14.Attributes.Add("onchange", string.Format("return autchange();"));

            pan0.Controls.Add(myCheckBox14);

            Literal myLiteral24 = new Literal();
            myLiteral24.Text = "<br /><br>";
            myLiteral24.EnableViewState = false;
            pan0.Controls.Add(myLiteral24);

            Label myLabel37 = new Label();
            myLabel37.Text = get_tekst(65); // smtpUser
            myLabel37.ID = "lab66";
            myLabel37.Width = 150;
            myLabel37.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            myLabel37.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            myLabel37.EnableViewState = false;
            pan0.Controls.Add(myLabel37);

            TextBox myTb17 = new TextBox();
            myTb17.ID = "smtpusername";
            myTb17.Width = 200;
            myTb17.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            myTb17.EnableViewState = false;
            myTb17.Text = username;
            // The user name box, like the password box below, is enabled only when the login flag
            // is part of authentication (2 or 3).
            if (authentication == 2 || authentication == 3)
                myTb17.Enabled = true;
            else
                myTb17.Enabled = false;
            pan0.Controls.Add(myTb17);

            Literal myLiteral25 = new Literal();
            myLiteral25.Text = "<br />";
            myLiteral25.EnableViewState = false;
            pan0.Controls.Add(myLiteral25);

            Label myLabel38 = new Label();
            myLabel38.Text = get_tekst(66); // smtpPassword
            myLabel38.ID = "lab67";
            myLabel38.Width = 150;
            myLabel38.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            myLabel38.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            myLabel38.EnableViewState = false;
            pan0.Controls.Add(myLabel38);

            TextBox myTb18 = new TextBox();
            myTb18.ID = "smtppassword";
            myTb18.Width = 200;
            // Password mode, and the stored password is never assigned to Text, so this box always
            // renders empty.
            myTb18.TextMode = TextBoxMode.Password;
            myTb18.CssClass = "smtppassword";
            myTb18.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            myTb18.EnableViewState = false;
            myTb18.Attributes.Add("onkeypress", "buttonclick('but01_6');");

            if (authentication == 2 || authentication == 3)
                myTb18.Enabled = true;
            else
                myTb18.Enabled = false;
            pan0.Controls.Add(myTb18);
            // The label appears only when a stored password is non-empty and login is on. It tells
            // the administrator that a password exists without showing it.
            if (password.Length > 0)
                if (authentication == 2 || authentication == 3)
                {
                    Label myLabel39 = new Label();
                    myLabel39.Text = get_tekst(295);  // wachtwoord is ingesteld
                    myLabel39.ID = "lab68";
                    myLabel39.Width = 300;
                    myLabel39.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                    myLabel39.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                    myLabel39.EnableViewState = false;
                    pan0.Controls.Add(myLabel39);
                }

        }
        catch (Exception exc)
        {
            // Same logging as in fill_report_data but without a stage number. Controls added
            // before the failure stay in pan0.
            VGglobal.global_log_to_file("admin", sqlstr, 54);
            VGglobal.global_log_to_file("admin", string.Format("Error fill_smtp_data {0}", exc.Message), 10411);
        }
    }
    /// <summary>
    /// Server handler that enables smtpusername and smtppassword when the sender box is checked and
    /// disables them otherwise. It logs on entry and logs the result.
    /// </summary>
    void Enabauth_CheckedChanged(object sender, EventArgs e)
    {
        // The direct cast throws InvalidCastException if sender is not a CheckBox, so the null
        // check below only covers a null sender.
        CheckBox cb = (CheckBox)sender;
        VGglobal.global_log_to_file("admin", "Enabauth_CheckedChanged", 7134, 4);

        if (cb != null)
        {
            // Page.FindControl searches only the page's own naming container. If these boxes sit
            // inside a nested naming container, both lookups return null, and the else branch logs
            // it and changes nothing.
            TextBox smtpusername = (TextBox)Page.FindControl("smtpusername");
            TextBox smtppassword = (TextBox)Page.FindControl("smtppassword");

            if (smtpusername != null && smtppassword != null)
            {
                if (cb.Checked)
                {
                    VGglobal.global_log_to_file("admin", "Enabauth_CheckedChanged: enabled", 7135, 4);
                    smtpusername.Enabled = true;
                    smtppassword.Enabled = true;
                }
                else
                {
                    VGglobal.global_log_to_file("admin", "Enabauth_CheckedChanged: disabled", 7135, 4);
                    smtpusername.Enabled = false;
                    smtppassword.Enabled = false;
                }
            }
            else
                VGglobal.global_log_to_file("admin", "Enabauth_CheckedChanged: textboxes not found", 7134);
        }
    }
    // ldap
    void ldapEnabauth_CheckedChanged(object sender, EventArgs e)
    {
        // Applies the same enable and disable logic as Enabauth_CheckedChanged to the ldapusername
        // and ldappassword boxes, and writes the same log texts and codes.
        CheckBox cb = (CheckBox)sender;
        VGglobal.global_log_to_file("admin", "ldapEnabauth_CheckedChanged", 7134, 4);

        if (cb != null)
        {
            // These locals hold the LDAP login boxes.
            TextBox ldapusername = (TextBox)Page.FindControl("ldapusername");
            TextBox ldappassword = (TextBox)Page.FindControl("ldappassword");

            if (ldapusername != null && ldappassword != null)
            {
                if (cb.Checked)
                {
                    VGglobal.global_log_to_file("admin", "Enabauth_CheckedChanged: enabled", 7135, 4);
                    ldapusername.Enabled = true;
                    ldappassword.Enabled = true;
                }
                else
                {
                    VGglobal.global_log_to_file("admin", "Enabauth_CheckedChanged: disabled", 7135, 4);
                    ldapusername.Enabled = false;
                    ldappassword.Enabled = false;
                }
            }
            else
                VGglobal.global_log_to_file("admin", "Enabauth_CheckedChanged: textboxes not found", 7134);
        }
    }
}
