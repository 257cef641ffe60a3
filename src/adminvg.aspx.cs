/*
 * Builds the admin page's dynamic controls: paired left and right tables for each admintype, the
 * login form and the login-denied panel. With only_header true, create_gentable makes one header
 * row whose cells hold select-all checkboxes, headings and sort arrows. With only_header false, it
 * passes empty body tables to a fill method picked by admintype. Control IDs embed admintype,
 * column and row numbers so that client script and Checkie_CheckedChanged can rebuild a name and
 * find the control. The login panels go into UpdatePanel1, and their buttons lead to cdslogin or
 * to Backtologin, which sets session flags and starts Timer1.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Security;
using System.Security.Cryptography;


public partial class adminvg : System.Web.UI.Page, IRequiresSessionState
{


    /// <summary>
    /// Builds one table for the left panel and one for the right panel, and appends them to panleft
    /// and panright only after all their rows exist. IDs follow genltab or genrtab, then header or
    /// data, then admintype. For example, admintype 3 with only_header false gives genltabdata_3
    /// and genrtabdata_3, so the header and body tables of one admintype get distinct IDs.
    /// </summary>
    private void create_gentable(Panel panleft, Panel panright, bool only_header, int admintype, int curselitem)
    {
        VGglobal.global_log_to_file("admin", string.Format("create gen table for admintype {0} and itemvalue {1} only header = {2}", admintype, curselitem, only_header), 557, (int)LogPrioLabel.DEBUG);

        Table curltable = new Table();
        Table currtable = new Table();
        curltable.Width = new Unit(100, UnitType.Percentage);
        currtable.Width = new Unit(100, UnitType.Percentage);
        curltable.ID = string.Format("genltab{0}_{1}", only_header ? "header" : "data", admintype);
        currtable.ID = string.Format("genrtab{0}_{1}", only_header ? "header" : "data", admintype);
        VGglobal.global_log_to_file("admin", string.Format("creating table with id {0} and {1}", curltable.ID, currtable.ID), 112, (int)LogPrioLabel.DEBUG);
        curltable.Style.Add("margin-left", "0px");
        curltable.Style.Add("margin-right", "0px");
        curltable.Style.Add("border-width", "0px");
        curltable.Style.Add("border-bottom-width", "1px");
        curltable.Style.Add("border-bottom-style", "solid");
        curltable.Style.Add("border-bottom-color", "#505050");
        curltable.GridLines = GridLines.Horizontal;
        currtable.Style.Add("margin-left", "0px");
        currtable.Style.Add("margin-right", "0px");
        currtable.Style.Add("border-width", "0px");
        currtable.Style.Add("border-bottom-width", "1px");
        currtable.Style.Add("border-bottom-style", "solid");
        currtable.Style.Add("border-bottom-color", "#505050");
        // Only the right table uses fixed layout, so its column widths come from the widths and
        // CSS classes set on the header cells below rather than from cell content.
        currtable.Style.Add("table-layout", "fixed");
        currtable.GridLines = GridLines.Horizontal;

        // make header
        if (only_header)
        {
            TableRow curltabrow = new TableRow();
            TableRow currtabrow = new TableRow();
            curltabrow.ID = string.Format("genltabheaderrow_{0}_1", admintype);
            currtabrow.ID = string.Format("genrtabheaderrow_{0}_1", admintype);
            // All six columns are built in both rows even when a cell stays empty, so the left and
            // right rows keep matching cell counts and cell IDs of the form
            // genltabheadercell_{admintype}_1_{i}.
            for (int i = 1; i <= 6; i++)
            {
                TableCell TC = new TableCell();
                TableCell TC2 = new TableCell();
                TC.ID = string.Format("genltabheadercell_{0}_1_{1}", admintype, i);
                TC2.ID = string.Format("genrtabheadercell_{0}_1_{1}", admintype, i);
                // Column 2 of the left table holds the name heading plus ascending and descending
                // arrow images. Clicking the cell calls doublesort with 0 for the left table, then
                // the admintype and the column number.
                if (i == 2)
                {
                    var text = new Label
                    {
                        ID = string.Format("idvg_{0}", admintype),
                        Text = admintype == (int)UserType.CallGroup ||
                               admintype == (int)UserType.RingGroup ||
                               admintype == (int)UserType.DirectoryGroup ? get_tekst(97) : get_tekst(35)
                    };
                    // This check runs after the initializer, so WorkFlow overrides the earlier
                    // choice: CallGroup, RingGroup and DirectoryGroup get text 97, WorkFlow gets
                    // 468, and every other type gets 35.
                    if (admintype == (int)UserType.WorkFlow) text.Text = get_tekst(468);
                    TC.Controls.Add(text);
                    var myImage = new Image();
                    myImage.ID = string.Format("genltabheaderimageasc_{0}_1_{1}", admintype, i);
                    myImage.ImageUrl = ("images\\Omhoog_NEUTRAAL_500.png");
                    // Only the ascending arrow of column 2 gets the headerimagerightvis class;
                    // every other arrow uses headerimageright, so this one arrow is styled apart
                    // from the start.
                    myImage.CssClass = "headerimagerightvis";
                    TC.Controls.Add(myImage);
                    var myImage2 = new Image();
                    myImage2.ID = string.Format("genltabheaderimagedesc_{0}_1_{1}", admintype, i);
                    myImage2.ImageUrl = ("images\\Omlaag_NEUTRAAL_500.png");
                    myImage2.CssClass = "headerimageright"; ;
                    TC.Controls.Add(myImage2);
                    TC.Attributes.Add("onclick", string.Format("return doublesort(0,{0},{1})", admintype, i));
                    VGglobal.global_log_to_file("admin","adding buttonleft to header",77883,(int)LogPrioLabel.DEBUG);
                }

                // Right-table columns 2 to 5 get a heading and sort arrows for DirectoryGroup and
                // QueueGroup; every other type gets them in column 2 only. For example, RingGroup
                // at i = 4 skips this block, while QueueGroup at i = 4 gets text 308.
                if (i >= 2 && i <= 5)
                {
                    if (admintype == (int)UserType.DirectoryGroup || admintype == (int)UserType.QueueGroup || i == 2)
                    {
                        var text2 = new Label();
                        text2.ID = string.Format("genrtabheaderlabel_{0}_1_{1}", admintype, i);
                        switch (i)
                        {
                            case 2:
                                text2.Text = admintype == (int)UserType.CallGroup || 
                                             admintype == (int)UserType.RingGroup ||
                                             admintype == (int)UserType.DirectoryGroup ? get_tekst(97) : get_tekst(35);
                                if (admintype == (int)UserType.WorkFlow) text2.Text = get_tekst(468);
                                else { }
                                break;
                            case 3:
                                text2.Text = get_tekst(307);
                                break;
                            case 4:
                                text2.Text = get_tekst(308);
                                break;
                            case 5:
                                text2.Text = get_tekst(309);
                                break;
                            default:
                                text2.Text = get_tekst(35);
                                break;
                        }
                        TC2.Controls.Add(text2);
                        var myImage2 = new Image();
                        myImage2.ID = string.Format("genrtabheaderimageasc_{0}_1_{1}", admintype, i);
                        myImage2.ImageUrl = ("images\\Omhoog_NEUTRAAL_500.png");
                        if (i == 2) myImage2.CssClass = "headerimagerightvis";
                        else myImage2.CssClass = "headerimageright";
                        TC2.Controls.Add(myImage2);
                        var myImage3 = new Image();
                        myImage3.ID = string.Format("genrtabheaderimagedesc_{0}_1_{1}", admintype, i);
                        myImage3.ImageUrl = ("images\\Omlaag_NEUTRAAL_500.png");
                        myImage3.CssClass = "headerimageright"; ;
                        TC2.Controls.Add(myImage3);
                        // Right-table cells pass 1 as the first doublesort argument and left-table
                        // cells pass 0, so one client function receives which table was clicked.
                        TC2.Attributes.Add("onclick", string.Format("return doublesort(1,{0},{1})", admintype, i));
                    }
                }

                // For DirectoryGroup and QueueGroup, the right cells take the classes
                // tablerightcriteria1 to 6 instead of widths. For every other type, and always in
                // the left table, columns 1, 2 and 3 get 5.37%, 90.54% and 4.09%, which add up to
                // 100%, and columns 4 to 6 get no width.
                switch (i)
                {
                    case 1:
                        // Each table gets its own select-all checkbox in column 1. AutoPostBack is
                        // off, so toggling it runs only the client doublecheck with the table side
                        // and the admintype, with no server round trip.
                        var myCheckBox = new CheckBox();
                        myCheckBox.ID = string.Format("genltabheadercheck_{0}", admintype);
                        myCheckBox.Attributes.Add("onclick", string.Format("doublecheck(0,{0})", admintype));
                        myCheckBox.AutoPostBack = false;
                        TC.Controls.Add(myCheckBox);
                        TC.Width = new Unit(5.370843989769821, UnitType.Percentage);

                        var myCheckBox2 = new CheckBox();
                        myCheckBox2.ID = string.Format("genrtabheadercheck_{0}", admintype);
                        myCheckBox2.Attributes.Add("onclick", string.Format("doublecheck(1,{0})", admintype));
                        myCheckBox2.AutoPostBack = false;
                        TC2.Controls.Add(myCheckBox2);
                        if ((admintype == (int) UserType.DirectoryGroup || admintype == (int) UserType.QueueGroup))
                            TC2.CssClass = "tablerightcriteria1";
                        else TC2.Width = new Unit(5.370843989769821, UnitType.Percentage);
                        break;
                    case 2:
                        TC.Width = new Unit(90.53708439897699, UnitType.Percentage);
                        if ((admintype == (int)UserType.DirectoryGroup || admintype == (int)UserType.QueueGroup))
                            TC2.CssClass = "tablerightcriteria2";
                        else TC2.Width = new Unit(90.53708439897699, UnitType.Percentage);
                        break;
                    case 3:
                        TC.Text = "";
                        TC.Width = new Unit(4.092071611253197, UnitType.Percentage);
                        if ((admintype == (int)UserType.DirectoryGroup || admintype == (int)UserType.QueueGroup))
                            TC2.CssClass = "tablerightcriteria3";
                        else
                        {
                            TC2.Text = "";
                            TC2.Width = new Unit(4.092071611253197, UnitType.Percentage);
                        }
                        break;
                    case 4:
                        if ((admintype == (int)UserType.DirectoryGroup || admintype == (int)UserType.QueueGroup))
                            TC2.CssClass = "tablerightcriteria4";
                        else { }
                        break;
                    case 5:
                        if ((admintype == (int)UserType.DirectoryGroup || admintype == (int)UserType.QueueGroup))
                            TC2.CssClass = "tablerightcriteria5";
                        else { }
                        break;
                    case 6:
                        if ((admintype == (int)UserType.DirectoryGroup || admintype == (int)UserType.QueueGroup))
                        {
                            TC2.Text = "";
                            TC2.CssClass = "tablerightcriteria6";
                        }
                        break;
                }

                // Every cell, filled or empty, gets non-bold text and zero padding. Cell i of the
                // left row and cell i of the right row are added in the same pass, which keeps the
                // two rows aligned.
                TC.Font.Bold = false;
                TC.Style.Add("padding", "0");
                TC2.Font.Bold = false;
                TC2.Style.Add("padding", "0");
                curltabrow.Cells.Add(TC);
                currtabrow.Cells.Add(TC2);
            }

            // Each header table holds exactly this one row.
            curltable.Rows.Add(curltabrow);
            currtable.Rows.Add(currtabrow);
        }

        // make body
        else
        {
            VGglobal.global_log_to_file("admin", string.Format("calling fill_doublepanel_with_users with admintype {0} and curselitem {1}", admintype, curselitem), 507, (int)LogPrioLabel.DEBUG);
            // Body rows are filled by admintype: WorkFlow uses
            // fill_doublepanel_with_callcategories; CallGroup, RingGroup and DirectoryGroup use
            // fill_doublepanel_with_queues; every other type, QueueGroup included, uses
            // fill_doublepanel_with_users. Each fill method gets both tables and curselitem.
            if (admintype == (int)UserType.WorkFlow) fill_doublepanel_with_callcategories(curltable, currtable, admintype, curselitem);
            else if (admintype == (int)UserType.CallGroup || admintype == (int)UserType.RingGroup || admintype == (int)UserType.DirectoryGroup)
            {
                fill_doublepanel_with_queues(curltable, currtable, admintype, curselitem);
                VGglobal.global_log_to_file("admin", string.Format("calling fill_doublepanel_with_queues with admintype {0} and curselitem {1}", admintype, curselitem), 507, (int)LogPrioLabel.DEBUG);
            }
            else
            {
                fill_doublepanel_with_users(curltable, currtable, admintype, curselitem);
                VGglobal.global_log_to_file("admin", string.Format("calling fill_doublepanel_with_users with admintype {0} and curselitem {1}", admintype, curselitem), 507, (int)LogPrioLabel.DEBUG);
            }
        }


        // The tables reach the panels only here, so a data table is already filled when it is
        // added.
        panleft.Controls.Add(curltable);
        panright.Controls.Add(currtable);
    }

    /// <summary>
    /// Server handler for a row-selection checkbox. The part of its ID after the first eight
    /// characters names its table and its row checkboxes. For example, ID gencheck1_4 gives id 1_4,
    /// table gentab1_4, and row checkboxes gencheck1_4_1 up to gencheck1_4_N, where N is that
    /// table's row count.
    /// </summary>
    private void Checkie_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox myc = (CheckBox)sender;
        string id;
        // Substring(8) throws ArgumentOutOfRangeException when the ID is shorter than eight
        // characters, and the one-character checks below need at least nine.
        id = myc.ID.Substring(8);

        bool mychecked = myc.Checked;
        VGglobal.global_log_to_file("admin",string.Format("5677 checki changed, by id {0} identifyer {1}", myc.ID, id), 555, (int)LogPrioLabel.DEBUG);
        var tabname = string.Format("gentab{0}", id);
        var curtable = (Table)this.Page.FindControl(tabname);
        // When no control has that table ID, the else branch logs an error and leaves the
        // checkboxes, Hiddenblock and UpdatePanel1 untouched.
        if (curtable != null)
        {
            var count = curtable.Rows.Count;
            // The 0 branch and the 1 branch run the same loop: every row checkbox from 1 to the
            // row count takes the sender's Checked value, and each one not found is logged as an
            // error.
            if (myc.ID.Substring(8, 1) == "0")
            {
                for (int i = 1; i <= count; i++)
                {
                    tabname = string.Format("gencheck{0}_{1}", id, i);
                    var mycb = (CheckBox)this.Page.FindControl(tabname);
                    if (mycb != null) mycb.Checked = mychecked;
                    else VGglobal.global_log_to_file("admin", string.Format("checkbox not found {0}", tabname), 5557, (int) LogPrioLabel.ERROR);
                }
            }

            if (myc.ID.Substring(8, 1) == "1")
            {
                for (int i = 1; i <= count; i++)
                {
                    tabname = string.Format("gencheck{0}_{1}", id, i);
                    var mycb = (CheckBox)this.Page.FindControl(tabname);
                    if (mycb != null) mycb.Checked = mychecked;
                    else VGglobal.global_log_to_file("admin", string.Format("checkbox not found {0}", tabname), 5557, (int)LogPrioLabel.ERROR);
                }
            }
            // Hiddenblock is emptied and UpdatePanel1.Update() is called, so the new checkbox
            // states go out in the partial-page response.
            Hiddenblock.Text = "";
            VGglobal.global_log_to_file("admin", "UpdatePanel1.Update()", 10005, (int)LogPrioLabel.DEBUG);
            UpdatePanel1.Update();

        }
        else VGglobal.global_log_to_file("admin", string.Format("curtable = null for table {0}", tabname),555, (int)LogPrioLabel.ERROR);

    }

    /// <summary>
    /// Writes a debug log entry and changes no state.
    /// </summary>
    private void All_users_CheckedChanged(object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", string.Format("all users changed"), 555, (int)LogPrioLabel.DEBUG);
    }

    /// <summary>
    /// Builds the login form inside panel login30 and adds it to UpdatePanel1. Because these
    /// controls are created in code, they must be built again with the same IDs on the postback for
    /// the Click of but0 to reach cdslogin.
    /// </summary>
    protected void create_login_panel()
    {
        bool showservername = false;
        var logmess = new Panel();
        logmess.CssClass = "trans";
        logmess.ID = "login30";
        var pan = new Panel { HorizontalAlign = HorizontalAlign.Center };
        pan.ID = "pan0";
        pan.BorderWidth = 0;
        pan.CssClass = "centered";

        int numberofexistingqueues = 0;
        numberofexistingqueues = get_number_of_active_queues();
        var lab = new Label {Text = string.Format("<h1>{0}</h1>", get_tekst(1))};
        lab.ID = "lab0";
        pan.Controls.Add(lab);
        add_breaks(pan, 2);
        var lab2 = new Label();
        // The subtitle depends on get_number_of_active_queues: a count of 0 gives text 2, and any
        // other count gives text 3.
        if (numberofexistingqueues == 0)
            lab2.Text = get_tekst(2);
        else
            lab2.Text = get_tekst(3);
        lab2.ID = "lab00";
        pan.Controls.Add(lab2);
        add_breaks(pan, 1);
        // The server-name field appears only when the registry lookup for admin returns an empty
        // string and use_appooluser_to_cds() is false. showservername then records that the field
        // exists, so username takes the class usernameserver instead of username.
        if (VGglobal.get_swyxserver_registry_cu("admin") == String.Empty && !use_appooluser_to_cds())
        {
            showservername = true;
            var servname = new TextBox();
            servname.ID = "servername";
            servname.CssClass = "username";
            servname.Attributes["placeholder"] = get_tekst(306);
            // Each field's keypress calls buttonclick with but0, the login button's ID, which ties
            // typing in any field to that one button.
            servname.Attributes.Add("onkeypress", "buttonclick('but0');");
            pan.Controls.Add(servname);
            add_breaks(pan, 1);
        }
        var username = new TextBox();
        username.ID = "username";
        if (!showservername)
            username.CssClass = "username";
        else
            username.CssClass = "usernameserver";
        username.Attributes["placeholder"] = get_tekst(5);
        username.Attributes.Add("onkeypress", "buttonclick('but0');");
        pan.Controls.Add(username);
        add_breaks(pan, 1);
        var password = new TextBox();
        password.ID = "password";
        password.CssClass = "password";
        password.TextMode = TextBoxMode.Password;
        password.Attributes["placeholder"] = get_tekst(6);
        password.Attributes.Add("onkeypress", "buttonclick('but0');");
        pan.Controls.Add(password);
        add_breaks(pan, 1);
        var button = new Button();
        button.Text = "Login";
        button.ID = "but0";
        button.CssClass = "navbuttons";
        // Clicking runs the client checkfunc(0) first. A false return cancels the postback;
        // otherwise the server Click event runs cdslogin.
        button.Click += new EventHandler(cdslogin);
        button.Attributes.Add("onclick", "return checkfunc(0);");
        pan.Controls.Add(button);
        logmess.Controls.Add(pan);
        // Adding the form to ContentTemplateContainer places it inside UpdatePanel1, so it is
        // rendered in partial-page updates.
        logmess.EnableViewState = false;
        UpdatePanel1.ContentTemplateContainer.Controls.Add(logmess);
    }

    /// <summary>
    /// Builds the login-denied panel with a heading, one message and a back button. When
    /// systemerror is true, the message is always text 489; otherwise three database counts and the
    /// session InvalidUser flag choose it.
    /// </summary>
    protected void create_login_denied(bool systemerror)
    {
        var logmess = new Panel();
        logmess.CssClass = "trans";
        logmess.ID = "denied30";

        // The loginpanel class from the initializer is replaced by centered two lines later, so
        // the panel ends up with class centered.
        var pan = new Panel {CssClass = "loginpanel"};
        pan.HorizontalAlign = HorizontalAlign.Center;
        pan.ID = "denied";
        pan.CssClass = "centered";
        var lab = new Label {Text = string.Format("<h1>{0}</h1>", get_tekst(291))};
        lab.ID = "lab000";
        pan.Controls.Add(lab);
        add_breaks(pan, 2);
        var lab2 = new Label();
        int numberofusers = 0;
        int numberofqueues = 0;
        int numberofupdates = 0;
        // All three counts use one open connection. If a step throws, the catch logs it and any
        // count not yet read stays 0. A failure before the queue count therefore leaves a 0 that
        // selects message 292 unless the user is marked invalid.
        try
        {
            var connectionString = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // Counts rows for the two ...UserCreated setting names plus usewindowsuser when
                // its value is '0'; a result of 0 means none of these rows exists.
                var sqlStatement = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'AppPoolUserCreated' or settingname = 'VelvodexVGUserCreated' or (settingname = 'usewindowsuser' and settingvalue = '0')");
                VGglobal.global_log_to_file("admin", sqlStatement, 8888, (int) LogPrioLabel.DEBUG);
                using (SqlCommand command = new SqlCommand(sqlStatement, connection))
                {
                    numberofusers = Convert.ToInt32(command.ExecuteScalar());
                }

                sqlStatement = string.Format("SELECT count(*) from svg_ta_queuenames where active = 1");
                VGglobal.global_log_to_file("admin", sqlStatement, 8888, (int)LogPrioLabel.DEBUG);
                using (SqlCommand command = new SqlCommand(sqlStatement, connection))
                {
                    numberofqueues = Convert.ToInt32(command.ExecuteScalar());
                }

                // Counts upgrade_script_1_0 rows whose value is still null; any such row makes
                // numberofupdates positive, which can select message 419.
                sqlStatement = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'upgrade_script_1_0' and settingvalue is null");
                VGglobal.global_log_to_file("admin", sqlStatement, 8888, (int)LogPrioLabel.DEBUG);
                using (SqlCommand command = new SqlCommand(sqlStatement, connection))
                {
                    numberofupdates = Convert.ToInt32(command.ExecuteScalar());
                }

                connection.Close();
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in defining errormessage for unsuccesfull login: {0}", ex.Message), 14,
                (int)LogPrioLabel.CRITICAL);
        }

        bool invalidu = false;
        try
        {
            // When InvalidUser is missing from the session, ToString on the null entry throws; the
            // catch logs it at debug level and invalidu stays false.
            if (Session["InvalidUser"].ToString() == "1") invalidu = true;
        }
        catch (Exception ses)
        {
            VGglobal.global_log_to_file("admin", String.Format("Session invaliduser gets error {0}", ses.Message), 10,
                (int)LogPrioLabel.DEBUG);
        }

        // Example: users 2, queues 0 and invalidu false give 292 and jump to out1. Users 1, queues
        // 3, updates 1 and invalidu false give 419. With invalidu true and no system error, the
        // message is always 277.
        if (systemerror)
            lab2.Text = get_tekst(489);
        else
        {
            if (numberofusers == 0 || numberofqueues == 0)
                if (!invalidu)
                {
                    lab2.Text = get_tekst(292);
                    // The goto skips the upgrade check, so 292 is not overwritten by 419 or 277.
                    goto out1;
                }

            if (!invalidu && numberofupdates > 0)
                lab2.Text = get_tekst(419);
            else
                lab2.Text = get_tekst(277);
        }
        out1:

        lab2.ID = "lab001";
        // The int converts to a Unit in pixels, so the message label is 40 pixels high.
        lab2.Height = 40;
        lab2.Style.Add(HtmlTextWriterStyle.MarginLeft, "8px");
        lab2.Style.Add(HtmlTextWriterStyle.MarginRight, "8px");
        lab2.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
        lab2.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
        pan.Controls.Add(lab2);
        add_breaks(pan, 4);
        var button = new Button();
        button.Text = get_tekst(16);
        button.ID = "backto";
        button.Enabled = true;
        // checkfunc(-1) runs first on the client; if it returns false, the postback is cancelled
        // and Backtologin does not run.
        button.Attributes.Add("onclick", "return checkfunc(-1);");
        button.CssClass = "navbuttons";
        button.Click += new EventHandler(Backtologin);
        pan.Controls.Add(button);
        var lt = new Literal();
        lt.Text = "<br />";

        pan.Controls.Add(lt);
        logmess.Controls.Add(pan);
        logmess.EnableViewState = false;
        UpdatePanel1.ContentTemplateContainer.Controls.Add(logmess);

    }

    /// <summary>
    /// Writes a debug log entry and does nothing else.
    /// </summary>
    private void But_BackClick(object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "But_BackClick", 557, (int)LogPrioLabel.DEBUG);
    }


    /// <summary>
    /// Sets the session values userstate and userreaction to 1, then starts Timer1 at 100
    /// milliseconds so the page posts back shortly afterward with these values in place. Being
    /// virtual, it can be overridden by a derived page.
    /// </summary>
    protected virtual void Backtologin(object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "Backtologin setting userreaction to 1", 554, (int)LogPrioLabel.ERROR);
        Session["userstate"] = 1;
        Session["userreaction"] = 1;
        Timer1.Interval = 100;
        Timer1.Enabled = true;
        VGglobal.global_log_to_file("admin", "Backtologin after setting timer", 554, (int)LogPrioLabel.ERROR);
    }
}
