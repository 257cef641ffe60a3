/*
 * Builds sections of an admin page at runtime and works out which generated table rows to show.
 * create_admin_retention reads three retention day counts from the global settings table and
 * renders them as editable boxes with a save button that posts back to a server handler.
 * create_admin_requestreport renders a report list filled by fill_drop_with_reports, a disabled
 * time-frame list and a disabled request button, all driven by browser script functions.
 * place_time_onscreen and analyse_time_onscreen convert between DateTime values and the hh:mm text
 * shown on screen. show_genrows finds generated rows by composed control IDs and hides or shows
 * each one using is_genrowvisible; cleanup_vars resets the filter controls those checks read.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Resources;
using System.DirectoryServices;
using System.IO.Compression;
using System.Net.Mail;

public partial class adminvg : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

    /// <summary>
    /// Works in two phases inside one try. First it reads the settings, then it appends controls to
    /// the panel in a fixed order that sets the on-screen layout. Because the controls are built
    /// after the read, a failed read leaves the panel without any of them and shows only the error
    /// message.
    /// </summary>
    private void create_admin_retention(Panel panadmincontenttop)
    {
        string ss = string.Empty;
        // Default day counts (caller 7, mail 7, user 62) are kept when a setting row is missing,
        // NULL or never reached.
        int okcaller = 7;
        int okmail = 7;
        int okuser = 62;
        // mpos records how far the method got. It is 100 while the database is read and 200 once
        // control building starts, and the catch block logs it to show which phase failed.
        int mpos = 100;        // for exception handling;
        try
        {


            string conn = VGglobal.get_registry_generalconnectionstring("admin"); // get connection to databank
            using (SqlConnection sql_cnnadmin = new SqlConnection(conn))
            {
                sql_cnnadmin.Open();
                // The query has no parameters, so string.Format with no arguments returns the
                // literal text. The three values are stored as strings and converted below.
                ss = string.Format("select [settingname], [settingvalue] from svg_ta_globalsettings where settingname = 'callerinformationretentiondays' or  settingname = 'mailinformationretentiondays' or  settingname =  'userinformationretentiondays'");
                using (SqlCommand sql_cmdadmin = new SqlCommand(ss, sql_cnnadmin))
                {
                    sql_cmdadmin.CommandType = CommandType.Text;
                    SqlDataReader sql_rdradmin = sql_cmdadmin.ExecuteReader();

                    // The first Read tests whether any row exists, and the do/while then handles
                    // that row before reading the next. With zero rows the loop is skipped and all
                    // three defaults stay.
                    if (sql_rdradmin.Read())
                    {
                        do
                        {
                            // A row whose name or value is NULL is skipped, so its default
                            // survives.
                            if (!sql_rdradmin.IsDBNull(0) && !sql_rdradmin.IsDBNull(1))
                            {
                                // Name matching is exact and case-sensitive, and other names fall
                                // to default. A non-numeric value makes Convert.ToInt32 throw a
                                // FormatException, which goes to the catch with mpos still 100.
                                switch (sql_rdradmin.GetString(0))
                                {
                                    case "callerinformationretentiondays":
                                        // If the same setting name comes back twice, the later row
                                        // overwrites the earlier value.
                                        okcaller = Convert.ToInt32(sql_rdradmin.GetString(1)); break;


                                    case "mailinformationretentiondays":
                                        okmail = Convert.ToInt32(sql_rdradmin.GetString(1)); break;

                                    case "userinformationretentiondays":
                                        okuser = Convert.ToInt32(sql_rdradmin.GetString(1)); break;

                                    default: break;
                                }
                            }
                        }
                        while (sql_rdradmin.Read()); // repeat until everything is read
                        sql_rdradmin.Close();
                    }
                }
                mpos = 200;      // Set for exception handling
                Label lab701 = new Label();
                // A Label writes its Text without HTML encoding, so the h1 tags render as markup
                // around the text from get_tekst.
                lab701.Text = string.Format("<h1>{0}</h1>", get_tekst(326));
                lab701.ID = "701";
                panadmincontenttop.Controls.Add(lab701);


                Literal hl_c2 = new Literal();
                hl_c2.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(hl_c2);

                Label lab702 = new Label();
                lab702.Text = get_tekst(328);
                lab702.ID = "lab702";
                panadmincontenttop.Controls.Add(lab702);

                Literal hl_c = new Literal();
                hl_c.Text = "<br />";
                panadmincontenttop.Controls.Add(hl_c);

                add_breaks(panadmincontenttop, 2);
                Label lab63r = new Label();
                lab63r.Text = get_tekst(329);
                lab63r.Width = 150;
                lab63r.ID = "lab63r";
                lab63r.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lab63r);

                TextBox Callerinfo = new TextBox();
                Callerinfo.ID = "callerinfo";
                Callerinfo.Width = 50;
                Callerinfo.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                // The box starts with the value read from the database, or the default. For
                // example, no caller row gives "7".
                Callerinfo.Text = string.Format("{0}", okcaller);
                panadmincontenttop.Controls.Add(Callerinfo);


                Label lab64r = new Label();
                // The same text, get_tekst(332), follows each of the three boxes.
                lab64r.Text = get_tekst(332);
                lab64r.ID = "lab64r";
                lab64r.Width = 100;
                lab64r.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab64r.Style.Add(HtmlTextWriterStyle.MarginLeft, "36px");

                panadmincontenttop.Controls.Add(lab64r);

                Literal hl_c1 = new Literal();
                hl_c1.Text = "<br />";
                panadmincontenttop.Controls.Add(hl_c1);


                Literal hl_c12 = new Literal();
                hl_c12.Text = "<br />";
                panadmincontenttop.Controls.Add(hl_c12);


                Label lab631r = new Label();
                lab631r.Text = get_tekst(330);
                lab631r.Width = 150;
                lab631r.ID = "lab631r";
                lab631r.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lab631r);

                TextBox mailinfo = new TextBox();
                mailinfo.ID = "mailinfo";
                mailinfo.Width = 50;
                mailinfo.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                mailinfo.Text = string.Format("{0}", okmail);
                panadmincontenttop.Controls.Add(mailinfo);


                Label lab641r = new Label();
                lab641r.Text = get_tekst(332);
                lab641r.ID = "lab641r";
                lab641r.Width = 100;
                lab641r.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab641r.Style.Add(HtmlTextWriterStyle.MarginLeft, "36px");
                panadmincontenttop.Controls.Add(lab641r);


                Literal hl_c3 = new Literal();
                hl_c3.Text = "<br />";
                panadmincontenttop.Controls.Add(hl_c3);

                Literal hl_c13 = new Literal();
                hl_c13.Text = "<br />";
                panadmincontenttop.Controls.Add(hl_c13);


                Label lab632r = new Label();
                lab632r.Text = get_tekst(331);
                lab632r.Width = 150;
                lab632r.ID = "lab632r";
                lab632r.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lab632r);


                TextBox userinfo = new TextBox();
                userinfo.ID = "userinfo";
                userinfo.Width = 50;
                userinfo.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                userinfo.Text = string.Format("{0}", okuser);
                panadmincontenttop.Controls.Add(userinfo);

                Label lab642r = new Label();
                lab642r.Text = get_tekst(332);
                lab642r.ID = "lab642r";
                lab642r.Width = 100;
                lab642r.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab642r.Style.Add(HtmlTextWriterStyle.MarginLeft, "36px");
                panadmincontenttop.Controls.Add(lab642r);


                Literal hl_c4 = new Literal();
                hl_c4.Text = "<br />";
                panadmincontenttop.Controls.Add(hl_c4);

                Literal hl_c5 = new Literal();
                hl_c5.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(hl_c5);

                Button retentionsave = new Button();
                retentionsave.Text = get_tekst(256);
                retentionsave.ID = "saveretention";
                retentionsave.Style.Add("float", "right");
                // A dynamically created button raises Click on postback only if it is created
                // again with the same ID before events are handled. Its ID, "saveretention",
                // therefore has to stay stable.
                retentionsave.Click += new EventHandler(this.Adminretentionsave_Click1);
                retentionsave.CssClass = @"navbuttons";
                panadmincontenttop.Controls.Add(retentionsave);
            }
        }
        catch (Exception es)
        {
            // The user sees the message, and the log gets the query text plus the phase. A
            // connection failure, for example, logs "On pos 100 message ...".
            this.create_adminerrormessage(es.Message);
            VGglobal.global_log_to_file("admin", ss, (int)VGglobal.log_type.Err_query, 0);
            VGglobal.global_log_to_file("admin", String.Format("On pos {0} message {1} ", mpos, es.Message), (int)VGglobal.log_type.err_tracert, 0);

        }
    }





    /// <summary>
    /// Appends one item per report definition, sorted by name. The value is the report id as a
    /// string and the text is the name. Items go after anything already in the list, so a caller's
    /// placeholder stays first. Errors are only logged: the list keeps whatever was added before
    /// the failure, and the user gets no message.
    /// </summary>
    void fill_drop_with_reports(DropDownList droprep)
    {
        string conn = string.Empty;
        string ss = string.Empty;
        try
        {
            conn = VGglobal.get_registry_generalconnectionstring("admin"); // get connection to databank
            using (SqlConnection sql_cnnadmin = new SqlConnection(conn))
            {
                sql_cnnadmin.Open();
                ss = string.Format("select [reportid], [name] from svg_ta_reportdefinitions order by name");
                using (SqlCommand sql_cmdadmin = new SqlCommand(ss, sql_cnnadmin))
                {
                    sql_cmdadmin.CommandType = CommandType.Text;
                    SqlDataReader sql_rdradmin = sql_cmdadmin.ExecuteReader();

                    if (sql_rdradmin.Read())
                    {
                        do
                        {
                            // A definition with a NULL id or name is left out of the list.
                            if (!sql_rdradmin.IsDBNull(0) && !sql_rdradmin.IsDBNull(1))
                            {
                                ListItem myitem = new ListItem();
                                // GetInt32 needs the id column to be an int. Any other type
                                // throws, and the catch ends the fill.
                                myitem.Value = Convert.ToString(sql_rdradmin.GetInt32(0));
                                myitem.Text = sql_rdradmin.GetString(1);
                                droprep.Items.Add(myitem);
                            }
                        }
                        while (sql_rdradmin.Read()); // repeat until everything is read
                        sql_rdradmin.Close();
                    }
                }
            }
        }
        catch (Exception es)
        {
            VGglobal.global_log_to_file("admin", ss, (int)VGglobal.log_type.Err_query, 0);
            VGglobal.global_log_to_file("admin", String.Format("fill_drop_with_reports {0} ", es.Message), (int)VGglobal.log_type.err_tracert, 0);

        }

    }


    /// <summary>
    /// Builds the report request section: a heading and text, a report list, a time-frame list and
    /// a request button. The lists and the button get only browser onchange and onclick handlers
    /// and no server events. Errors show the message and log the query and the phase reached in
    /// mpos.
    /// </summary>
    private void create_admin_requestreport(Panel panadmincontenttop)
    {
        string ss = string.Empty;
        int okitem = 100;
       
        int mpos = 100;        // for exception handling;
        try
        {


            string conn = VGglobal.get_registry_generalconnectionstring("admin"); // get connection to databank
            using (SqlConnection sql_cnnadmin = new SqlConnection(conn))
            {
                sql_cnnadmin.Open();
                ss = string.Format("select [settingname], [settingvalue] from svg_ta_globalsettings where settingname = 'callerinformationretentiondays' or  settingname = 'mailinformationretentiondays' or  settingname =  'userinformationretentiondays'");
                using (SqlCommand sql_cmdadmin = new SqlCommand(ss, sql_cnnadmin))
                {
                    sql_cmdadmin.CommandType = CommandType.Text;
                    SqlDataReader sql_rdradmin = sql_cmdadmin.ExecuteReader();

                    if (sql_rdradmin.Read())
                    {
                        do
                        {
                            if (!sql_rdradmin.IsDBNull(0) && !sql_rdradmin.IsDBNull(1))
                            {
                                switch (sql_rdradmin.GetString(0))
                                {
                                    case "callerinformationretentiondays":
                                        okitem = Convert.ToInt32(sql_rdradmin.GetString(1)); break;


                                    case "mailinformationretentiondays":
                                        okitem = Convert.ToInt32(sql_rdradmin.GetString(1)); break;

                                    case "userinformationretentiondays":
                                        okitem = Convert.ToInt32(sql_rdradmin.GetString(1)); break;

                                    default: break;
                                }
                            }
                        }
                        while (sql_rdradmin.Read()); // repeat until everything is read
                        sql_rdradmin.Close();
                    }
                }
                // From here on, a failure is logged as position 200, meaning control building
                // rather than the query.
                mpos = 200;      // Set for exception handling
                Label lab701 = new Label();
                lab701.Text = string.Format("<h1>{0}</h1>", get_tekst(400));
                lab701.ID = "701";
                panadmincontenttop.Controls.Add(lab701);


                Literal hl_c2 = new Literal();
                hl_c2.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(hl_c2);

                Label lab702 = new Label();
                lab702.Text = get_tekst(401);
                lab702.ID = "lab702";
                panadmincontenttop.Controls.Add(lab702);

                Literal hl_c = new Literal();
                hl_c.Text = "<br />";
                panadmincontenttop.Controls.Add(hl_c);

                add_breaks(panadmincontenttop, 2);
                Label lab80 = new Label();
                lab80.Text = get_tekst(402);
                lab80.Width = 150;
                lab80.ID = "lab80";
                lab80.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lab80);

                DropDownList droprep8 = new DropDownList();
                droprep8.ID = "droprep8";
                // The list calls only the browser function requestreportchanged(). No server event
                // is attached to it.
                droprep8.Attributes.Add("onchange", string.Format("return requestreportchanged();"));

                // The placeholder uses value "-1" so it can never match a real report id. Adding
                // it before fill_drop_with_reports makes it the first and default selection.
                ListItem myse = new ListItem();
                myse.Text = get_tekst(403);
                myse.Value = "-1";
                droprep8.Items.Add(myse);
                this.fill_drop_with_reports(droprep8);

                panadmincontenttop.Controls.Add(droprep8);

                add_breaks(panadmincontenttop, 2);

                Label lab81 = new Label();
                lab81.Text = get_tekst(404);
                lab81.Width = 150;
                lab81.ID = "lab81";
                lab81.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lab81);


                DropDownList timeframe8 = new DropDownList();
                timeframe8.ID = "timeframe8";
                timeframe8.Attributes.Add("onchange", string.Format("return requesttimechanged();"));
                ListItem be = new ListItem();
                be.Text = get_tekst(405);
                be.Value = "-1";
                timeframe8.Items.Add(be);
                // The server renders this list disabled, holding only its "-1" placeholder.
                // Nothing in this method fills or enables it.
                timeframe8.Enabled = false;
                panadmincontenttop.Controls.Add(timeframe8);

                Literal hl_cdow = new Literal();
                hl_cdow.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(hl_cdow);


                Button Dorequest = new Button();
                Dorequest.Text = get_tekst(407);
                Dorequest.ID = "dorequest";
                // The button starts disabled. Its onclick runs requestreport() in the browser, and
                // no server Click handler is attached.
                Dorequest.Enabled = false;
                Dorequest.Style.Add("float", "right");
                Dorequest.Attributes.Add("onclick", string.Format("return requestreport();"));
                Dorequest.CssClass = @"navbuttons";
                panadmincontenttop.Controls.Add(Dorequest);
            }
        }
        catch (Exception es)
        {
            this.create_adminerrormessage(es.Message);
            VGglobal.global_log_to_file("admin", ss, (int)VGglobal.log_type.Err_query, 0);
            VGglobal.global_log_to_file("admin", String.Format("On pos {0} message {1} ", mpos, es.Message), (int)VGglobal.log_type.err_tracert, 0);

        }
    }




    /// <summary>
    /// Formats only the hour and minute, using 12-hour form with AM/PM when the session language
    /// equals "En" in any letter case. Otherwise it uses 24-hour form. For example, 14:05 gives
    /// "02:05 PM" in English and "14:05" otherwise, and 00:15 gives "12:15 AM". A missing language
    /// value becomes an empty string and selects the 24-hour form.
    /// </summary>
    private string place_time_onscreen(DateTime databasetime)
    {
        string s = string.Empty;
        try
        {
            if (string.Compare(Convert.ToString(Session["language"]), "En", true) == 0)
                s = string.Format("{0:00}:{1:00} {2}", (databasetime.Hour + 11) % 12 + 1, databasetime.Minute, (databasetime.Hour < 12 ? "AM" : "PM"));
            else
                s = string.Format("{0:00}:{1:00}", databasetime.Hour, databasetime.Minute);
        }
        catch (Exception ee)
        {
            // On failure the method returns the empty string, and the log entry uses the raw type
            // code 289.
            VGglobal.global_log_to_file("admin", String.Format("Error converting Datetime {0} in place_time_onscreen: {1}", databasetime, ee.Message), 289, 0);
        }

        return s;
    }


    /// <summary>
    /// Parses screen text back into hour and minute. The text is split on ':' and ' '. The first
    /// token is the hour, "am" or "pm" in any case adjusts it, and any other token becomes the
    /// minute. For example, "02:05 PM" gives tokens 02, 05 and PM, so the hour is 2+12=14 and the
    /// minute 5. Both ref values change only when true is returned.
    /// </summary>
    private bool analyse_time_onscreen(string toanalyse, ref int selhour, ref int selminute)
    {
        int hour = -1;
        int minute = -1;
        try
        {
            // Empty input returns false at once. Null input fails in Trim, and the catch returns
            // false.
            if (toanalyse == string.Empty) return false;
            // Trim removes only outer spaces. A double space inside, as in "02:05  PM", yields an
            // empty token, Convert.ToInt32 throws on it and the method returns false.
            string[] splitup = toanalyse.Trim().Split(new Char[] { ':', ' ' });
            foreach (string s in splitup)
            {
                // The first token always becomes the hour, whatever follows.
                if (hour == -1)
                {
                    hour = Convert.ToInt32(s);
                    continue;
                }

                if (string.Compare(s, "pm", true) == 0 || string.Compare(s, "am", true) == 0)
                {
                    // "pm" gives 12 to 23 and "am" 0 to 11, so 12 pm is noon and 12 am midnight.
                    if (string.Compare(s, "pm", true) == 0) hour = hour % 12 + 12;
                    else hour = hour % 12;
                    continue;
                }

                // Every further numeric token overwrites the minute, so "1:2:3" yields minute 3.
                // With no such token the minute stays -1 and the method still returns true, so "7"
                // gives hour 7 and minute -1.
                minute = Convert.ToInt32(s);
            }

            // % 24 folds 24 or more back into 0-23. In C# a negative hour stays negative under %.
            selhour = hour % 24;
            selminute = minute;
            return true;
        }
        catch (Exception eex)
        {
            VGglobal.global_log_to_file("admin", String.Format("Could not transform time {0} in Datetime error: {1}", toanalyse, eex.Message), (int)VGglobal.log_type.err_general, 0);
            return false;
        }
    }

    /// <summary>
    /// Finds the table "gentab{mode}_{paneltype}", then each row "genrow{mode}_{paneltype}_{i}".
    /// With mode 0 and paneltype 3, that is gentab0_3 and rows genrow0_3_1 and up. Hidden rows are
    /// only styled display:none, so they stay in the control tree and keep their state.
    /// Page.FindControl does not search inside nested naming containers by plain ID, so these
    /// controls must be reachable from the page.
    /// </summary>
    private void show_genrows(int mode, int paneltype)
    {

        string objid = string.Format("gentab{0}_{1}", mode, paneltype);
        Table gentable = (Table)Page.FindControl(objid);
        if (gentable != null) // everything is ok
        {
            int rowcount = gentable.Rows.Count;

            // Row numbers are 1-based to match the generated IDs, and the loop runs once for each
            // row the table holds. Any index without a matching row is logged with code 2001 and
            // skipped.
            for (int i = 1; i <= rowcount; i++)
            {
                objid = string.Format("genrow{0}_{1}_{2}", mode, paneltype, i);
                TableRow currrow = (TableRow)Page.FindControl(objid);

                if (currrow != null)
                {
                    if (is_genrowvisible(mode, paneltype, i, "show rows")) currrow.Style.Add("display", "table-row");
                    else currrow.Style.Add("display", "none");
                }
                else
                    VGglobal.global_log_to_file("admin", string.Format("show_genrows {0} not found", objid), 2001, 0);
            }
        }
        else
            VGglobal.global_log_to_file("admin", string.Format("show_genrows {0} not found", objid), 2008, 0);
    }



    /// <summary>
    /// A row is visible when positionok holds and either both textok and groupok hold or checkok
    /// holds. A ticked gencheck box therefore overrides the text and group filters but never the
    /// position test. A missing control leaves its flag false and is logged, which tends to hide
    /// the row. A missing row always returns false. orgprocess is used only in log text.
    /// </summary>
    public bool is_genrowvisible(int mode, int paneltype, int rownumber, string orgprocess)
    {

        bool returnval = false;
        bool groupok = false;
        bool checkok = false;
        bool textok = false;
        bool positionok = false;
        string objid = string.Empty;
        CheckBox chk;
      
        // The group filter applies only when mode is not 1; in mode 1 every row passes it.
        if (mode == 1) groupok = true;
        else
        {
            objid = string.Format("gensel2_{0}_{1}", paneltype, rownumber);
            chk = (CheckBox)Page.FindControl(objid);
            if (chk != null)
            {
                // A checked gensel2 box marks the row as excluded by the group filter, and
                // unchecked means it passes.
                if (chk.Checked == false) groupok = true;
            }
            else
                VGglobal.global_log_to_file("admin", string.Format("show_genrows {0} not found", objid), 2001, 0);
        }

        // check textok
        objid = string.Format("gensel{0}_{1}_{2}", mode, paneltype, rownumber);
        chk = (CheckBox)Page.FindControl(objid);
        if (chk != null)
        {
            // The same rule applies to the text filter: a checked gensel box excludes the row.
            if (chk.Checked == false) textok = true;
        }
        else
            VGglobal.global_log_to_file("admin", string.Format("show_genrows {0} not found", objid), 2004, 0);

        // These three assigned-state IDs leave out mode, so the mode 0 and mode 1 tables read the
        // same boxes for a given row.
        objid= string.Format("genassigned{0}_{1}",paneltype, rownumber);
        CheckBox cassigned  = (CheckBox)Page.FindControl(objid);

        objid = string.Format("genassignedvis{0}_{1}", paneltype, rownumber);
        CheckBox cassignedvis = (CheckBox)Page.FindControl(objid);

        objid = string.Format("genassignedvischange{0}_{1}", paneltype, rownumber);
        CheckBox cassignedvischange = (CheckBox)Page.FindControl(objid);
        bool okcol;
        // okcol is the assigned state a row needs for this table: unassigned (false) for mode 0
        // and assigned (true) otherwise.
        if(mode==0) okcol=false;
        else okcol=true;
        if (cassigned != null && cassignedvis != null && cassignedvischange != null )
        {
            // When the change box is unchecked, the stored assigned state is compared with okcol;
            // when it is checked, the visible-state box is compared instead. For example, in mode
            // 1 with the change box unchecked and genassigned ticked, positionok is true.
            if ( (!cassignedvischange.Checked && cassigned.Checked == okcol) || ( cassignedvischange.Checked && cassignedvis.Checked ==okcol))
                positionok = true;
        }
        else
            VGglobal.global_log_to_file("admin", string.Format("show_genrows {0} not found", objid), 2005, 0);

        // check checkok
        objid = string.Format("gencheck{0}_{1}_{2}", mode, paneltype, rownumber);
        chk = (CheckBox)Page.FindControl(objid);
        if (chk != null)
        {
            if (chk.Checked == true) checkok = true;
            // This trace is written on every call where the box exists.
            VGglobal.global_log_to_file("admin", string.Format("checkedok =  {0} from id {1}", checkok, objid), 2001, 8);
        }
        else
            VGglobal.global_log_to_file("admin", string.Format("gencheck {0} not found", objid), 2001, 0);
        // check if visible required

        objid = string.Format("genrow{0}_{1}_{2}", mode, paneltype, rownumber);
        TableRow currrow = (TableRow)Page.FindControl(objid);
        if (currrow != null)
        {

            // groupok != false is the same as groupok. Worked case: positionok true, textok false
            // and checkok true gives visible.
            if (positionok && ((textok && groupok != false) || checkok))
            {
                VGglobal.global_log_to_file("admin", string.Format("{5} :Visible:  row {0} with id ({1} on basis: positionok = {2}, textok ={3} groupok={4} checkok={6}", rownumber, objid, positionok, textok, groupok, orgprocess, checkok), (int)VGglobal.log_type.event_programflow, 8);
                returnval = true;
            }
            else
            {
                VGglobal.global_log_to_file("admin", string.Format("{5} :Not visible: row {0} with id ({1} on basis: positionok = {2}, textok ={3} groupok={4} checkok={6}", rownumber, objid, positionok, textok, groupok, orgprocess, checkok), (int)VGglobal.log_type.event_tool, 8);
                returnval = false;
            }
        }
        else
            VGglobal.global_log_to_file("admin", string.Format("show_genrows {0} not found", objid), 2010, 0);
        return returnval;
    }

    /// <summary>
    /// For rows 1 to rowcount, it clears both mode variants of gencheck and gensel plus gensel2. It
    /// then empties both search boxes, selects the first group entry and unchecks both check-all
    /// boxes. The genassigned boxes are not touched. Afterwards textok and groupok are true for
    /// every row, so each row's visibility depends only on positionok. Missing controls are skipped
    /// without logging.
    /// </summary>
    private void cleanup_vars(int paneltype, int rowcount)
    {
        int i;
        CheckBox chk;
        for (i = 1; i <= rowcount; i++)
        {
           
            chk = (CheckBox)Page.FindControl(string.Format("gencheck0_{0}_{1}", paneltype, i));
            if (chk != null)
                chk.Checked = false;

            chk = (CheckBox)Page.FindControl(string.Format("gencheck1_{0}_{1}", paneltype, i));
            if (chk != null)
                chk.Checked = false;


            chk = (CheckBox)Page.FindControl(string.Format("gensel0_{0}_{1}", paneltype, i));
            if (chk != null)
                chk.Checked = false;

            chk = (CheckBox)Page.FindControl(string.Format("gensel1_{0}_{1}", paneltype, i));
            if (chk != null)
                chk.Checked = false;

            chk = (CheckBox)Page.FindControl(string.Format("gensel2_{0}_{1}", paneltype, i));
            if (chk != null)
                chk.Checked = false;
        }

        TextBox sear = (TextBox)Page.FindControl(string.Format("gensearch0_{0}", paneltype));
        if (sear != null)
            sear.Text = "";
        sear = (TextBox)Page.FindControl(string.Format("gensearch1_{0}", paneltype));
        if (sear != null)
            sear.Text = "";

        DropDownList drop = (DropDownList)Page.FindControl(string.Format("gengroup{0}", paneltype));
        // The count check leaves an empty list untouched.
        if (drop != null)
            if (drop.Items.Count > 0)
                drop.SelectedIndex = 0;

        chk = (CheckBox)Page.FindControl(string.Format("checkall0_{0}", paneltype));
        if (chk != null)
            chk.Checked = false;
        
        chk = (CheckBox)Page.FindControl(string.Format("checkall1_{0}", paneltype));
        if (chk != null)
            chk.Checked = false;
        
    }

}
