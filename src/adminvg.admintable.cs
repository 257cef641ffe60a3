/*
 * Builds the admin page's server-side controls for one admin type at a time. For users (3), queues
 * (4), reports (6), wallboards (9) and call categories (14) it makes a list table, and it makes
 * the add or edit form with its save and cancel buttons. create_admintable runs once with
 * only_header true to build the sortable header table, and once with false to query the database
 * and build the data rows. Both passes pick the column count and widths from admintype, and every
 * control ID carries the admintype and a 1-based column or row index. create_admin_edit calls the
 * form builder for the type and then appends the buttons; Cancel_Edit handles the cancel click.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;
using System.Data.SqlClient;

/// <summary>
/// aspx code behind form of class adminvg
/// </summary>
public partial class adminvg : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Create admin table for admintype 
    /// </summary>
    /// <param name="pan">The pan.</param>
    /// <param name="only_header">if set to <c>true</c> [only_header].</param>
    /// <param name="admintype">The admintype.</param>
    private void create_admintable(Panel pan, bool only_header, int admintype)
    {
        // Number of header columns, counting the leading checkbox column. The data rows use one
        // column fewer, because coltot is lowered after reading. Types 5, 7 and 8, and any other
        // unlisted type, leave it at 0, so neither the header nor the data rows get any cells.
        long coltot = 0;
        // Progress marker. It is raised before each risky step and written to the log by the catch
        // at the end. For example, a logged 1034 means the failure came after the command was
        // built and before ExecuteReader returned, which is where 2000 is set.
        int stap = 1000;
        // Declared outside the try so the catch can log the query that was running. In header mode
        // it stays empty.
        string strsql = string.Empty;
        try
        {
            // One datacolsel per record read. It holds recordid and up to four display strings,
            // column1 to column4, which fill data cells 2 to 5 in that order.
            List<datacolsel> datacol = new List<datacolsel>();
            // Users, queues and wallboards get 6 columns: checkbox, four sortable columns and one
            // narrow end column. Reports get checkbox, three sortable and the end column (5). Call
            // categories get checkbox, two sortable and the end column (4).
            switch (admintype)
            {
                case 3:  // Users
                    coltot = 6;  // includes a colomn for select check box
                    break;
                case 4:  // Queues
                    coltot = 6;
                    break;
                case 6:  // Reports
                    coltot = 5;
                    break;
                case 9: // wallboards
                    coltot = 6;
                    break;
                case 14: // callcategories
                    coltot = 4;
                    break;
                case 5:  // text to speech messages
                    break;
                case 7: // task voice mail
                    break;
                case 8: // task fax
                    break;

            }

            Table vgtable = new Table();
            // Header and data are separate tables. For queues the header table is
            // "admintablehead4" and the data table is "admintable4".
            vgtable.ID = string.Format("admintable{0}{1}", only_header ? "head" : "", admintype);
            vgtable.Width = Unit.Percentage(100);
            // Both panels get a 1px border. The header panel loses its bottom edge, and the table
            // draws its own 1px bottom line instead.
            pan.BorderWidth = 1;
            if (only_header)
                pan.Style.Add("border-bottom-width", "0px");
            vgtable.Style.Add("margin-left", "0px");
            vgtable.Style.Add("margin-right", "0px");
            vgtable.Style.Add("border-width", "0px");
            vgtable.Style.Add("border-bottom-width", "1px");
            vgtable.Style.Add("border-bottom-style", "solid");
            vgtable.Style.Add("border-bottom-color", "#505050");
            // Horizontal grid lines draw rules between rows only, not between columns.
            vgtable.GridLines = GridLines.Horizontal;

            if (only_header)
            {
                // create admintablehead
                TableRow vgtabrowHeader = new TableRow();
                vgtabrowHeader.Width = Unit.Percentage(100);

                // Each header column width is a pixel share of 844, turned into a percentage. For
                // users the shares are 21+317+110+150+230+16 = 844, and likewise for queues,
                // reports and wallboards, so those percentages add up to 100.
                for (int k = 1; k <= coltot; k++)
                {
                    TableCell vgtcellHeader = new TableCell();

                    switch (k)
                    {
                        case 1:
                            CheckBox checkall = new CheckBox();
                            checkall.ID = string.Format("admincheckall{0}", admintype);
                            // Convert.ToInt32 on a missing session entry (null) gives 0. A value
                            // that is not numeric throws, and the catch logs it and falls back to
                            // 0. The result goes to the client check-all handler together with
                            // admintype.
                            int queuecreator = 0; // create queue                          
                            try
                            {
                                queuecreator = Convert.ToInt32(Session["queuecreator"]);
                            }
                            catch (Exception exc)
                            {
                                VGglobal.global_log_to_file("admin", string.Format("Error defining rights to create queue {0}", exc.Message), 733);
                                queuecreator = 0;
                            } 
                            // The onclick returns the script's result, so a false return stops the
                            // browser's default toggle of the check-all box.
                            checkall.Attributes.Add("onclick", string.Format("return admincheckall({0} , {1});", admintype, queuecreator));
                            vgtcellHeader.Controls.Add(checkall);
                            vgtcellHeader.Width = 21; // 21/848  
                            vgtcellHeader.Width = 21;
                            // The percentage set last is the width the cell keeps: 100*21/844 =
                            // 2.488%.
                            vgtcellHeader.Width = Unit.Percentage(2.488);
                            break;
                        case 2:
                            if (admintype == 3)
                            {
                                vgtcellHeader.Width = 175;  // (175/848*100)
                                vgtcellHeader.Width = 407;  // (407/848*100)
                                vgtcellHeader.Width = 317;  // 317/848   
                                // Worked value: 100*317.0/844 ≈ 37.56%. The .0 makes the division
                                // floating-point; integer arithmetic would give 37.
                                vgtcellHeader.Width = Unit.Percentage(100 * 317.0 / 844);
                            } 
                            if (admintype == 4)
                            {
                                vgtcellHeader.Width = 175;  // (175/848*100)
                                vgtcellHeader.Width = 407;  // (407/848*100)
                                vgtcellHeader.Width = 317;  // 317/848   
                                vgtcellHeader.Width = Unit.Percentage(100 * 317.0 / 844);
                            } 
                            if (admintype == 6)
                            {
                                vgtcellHeader.Width = 211;  // (211/848*100)
                                vgtcellHeader.Width = 453;  // (453/848*100)
                                // Report name column: 100*453.0/844 ≈ 53.67%.
                                vgtcellHeader.Width = Unit.Percentage(100 * 453.0 / 844);
                            }
                            if (admintype == 9)
                            {
                                vgtcellHeader.Width = 175;  // (175/848*100)
                                vgtcellHeader.Width = 407;  // (407/848*100)
                                vgtcellHeader.Width = 317;  // 317/848   
                                // Wallboard name column: 100*267.0/844 ≈ 31.64%, whatever pixel
                                // values come before it.
                                vgtcellHeader.Width = Unit.Percentage(100 * 267.0 / 844);
                            } 
                            if (admintype == 14)
                                vgtcellHeader.Width = Unit.Percentage(100 * 267.0 / 844);
                            break;
                        case 3:
                            if (admintype == 3)
                            {
                                vgtcellHeader.Width = 110;  // (110/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 110.0 / 844);
                            } 
                            if (admintype == 4)
                            {
                                vgtcellHeader.Width = 180;  // (180/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 180.0 / 844);
                            } 
                            if (admintype == 6)
                            {
                                vgtcellHeader.Width = 177;  // (177/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 177.0 / 844);
                            } 
                            if (admintype == 9)
                            {
                                vgtcellHeader.Width = 180;  // (180/848*100)
                                // Wallboard columns 3 and 4 each take 100/844 ≈ 11.85%, and column
                                // 5 takes 340/844 ≈ 40.28%, which together with 21, 267 and 16
                                // makes 844.
                                vgtcellHeader.Width = Unit.Percentage(100 * 100.0 / 844);
                            } 
                            if (admintype == 14)
                                vgtcellHeader.Width = Unit.Percentage(100 * 100.0 / 844);
                            break;
                        case 4:
                            if (admintype == 3)
                            {
                                vgtcellHeader.Width = 150;  // (150/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 150.0 / 844);
                            } 
                            if (admintype == 4)
                            {
                                vgtcellHeader.Width = 130;  // (130/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 130.0 / 844);
                            } 
                            if (admintype == 6)
                            {
                                vgtcellHeader.Width = 177;  // (177/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 177.0 / 844);
                            } 
                            if (admintype == 9)
                            {
                                vgtcellHeader.Width = 130;  // (130/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 100.0 / 844);
                            } 
                            // Call categories end with the narrow 16/844 ≈ 1.90% column. It has no
                            // label and no sort arrows.
                            if (admintype == 14)
                                vgtcellHeader.Width = Unit.Percentage(100 * 16.0 / 844);
                            break;
                        case 5:
                            if (admintype == 3)
                            {
                                vgtcellHeader.Width = 130;  // (130/848*100)
                                vgtcellHeader.Width = 230;  // (230/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 230.0 / 844);
                            } 
                            if (admintype == 4)
                            {
                                vgtcellHeader.Width = 130;  // (130/848*100)
                                vgtcellHeader.Width = 180;  // (180/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 180.0 / 844);
                            } 
                            if (admintype == 6)
                            {
                                // For reports, column 5 is the narrow 16px end column.
                                vgtcellHeader.Width = 16;  // (16/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 16.0 / 844);
                            }
                            if (admintype == 9)
                            {
                                vgtcellHeader.Width = 130;  // (130/848*100)
                                vgtcellHeader.Width = 180;  // (180/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 340.0 / 844);    
                            }
                            break;
                        case 6:
                            if (admintype == 3)
                            {
                                vgtcellHeader.Width = 16;  // (16/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 16.0 / 844);
                            } 
                            if (admintype == 4)
                            {
                                vgtcellHeader.Width = 16;  // (16/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 16.0 / 844);
                            } 
                            if (admintype == 9)
                            {
                                vgtcellHeader.Width = 16;  // (16/848*100)
                                vgtcellHeader.Width = Unit.Percentage(100 * 16.0 / 844);
                            } 
                            break;
 

                    }
                    // && binds tighter than ||, so this reads per type. Columns 2–5 get a label
                    // and sort arrows for users, queues and wallboards, columns 2–4 for reports,
                    // and columns 2–3 for call categories. Column 1 (checkbox) and the end column
                    // never do.
                    if (k > 1 && ((admintype == 3 || admintype == 4 || admintype == 9) && k <= 5 || admintype == 6 && k <= 4
                        || admintype == 14 && k <=3))
                    {
                        Label lblColHeader = new Label();
                        // Label IDs take the form idvg_{type}_{column}, for example idvg_4_2 for
                        // the first sortable queue column.
                        lblColHeader.ID = string.Format("idvg_{0}_{1}", admintype, k);
                        // Header text comes from get_tekst by a per-type, per-column id. A type
                        // and column pair not listed here leaves the label text empty.
                        switch (k)
                        {
                            case 2:
                                if (admintype == 3)
                                    lblColHeader.Text = get_tekst(77);
                                if (admintype == 4)
                                    lblColHeader.Text = get_tekst(106);
                                if (admintype == 6)
                                    lblColHeader.Text = get_tekst(165);
                                if (admintype == 9)
                                    lblColHeader.Text = get_tekst(361);
                                if (admintype == 14)
                                    lblColHeader.Text = get_tekst(468);
                                break;
                            case 3:
                                if (admintype == 3)
                                    lblColHeader.Text = get_tekst(78);
                                if (admintype == 4)
                                    lblColHeader.Text = get_tekst(107);
                                if (admintype == 6)
                                    lblColHeader.Text = get_tekst(166);
                                if (admintype == 9)
                                    lblColHeader.Text = get_tekst(362);
                                if (admintype == 14)
                                    lblColHeader.Text = get_tekst(469);
                                break;
                            case 4:
                                if (admintype == 3)
                                    lblColHeader.Text = get_tekst(79);
                                if (admintype == 4)
                                    lblColHeader.Text = get_tekst(108);
                                if (admintype == 6)
                                    lblColHeader.Text = get_tekst(167);
                                if (admintype == 9)
                                    lblColHeader.Text = get_tekst(363);
                                break;
                            case 5:
                                if (admintype == 3)
                                    lblColHeader.Text = get_tekst(80);
                                if (admintype == 4)
                                    lblColHeader.Text = get_tekst(109);
                                if (admintype == 9)
                                    lblColHeader.Text = get_tekst(410);
                                break;
                        }


                        vgtcellHeader.Controls.Add(lblColHeader);
                        Image imageup = new Image();
                        // Arrow IDs take the form admintabheaderimageasc_{type}_0_{column}, with a
                        // constant 0 in the middle. Only column 2's up arrow gets the
                        // "headerimagerightvis" class, which matches the SQL below: every list is
                        // ordered by the name shown in column 2.
                        imageup.ID = string.Format("admintabheaderimageasc_{0}_0_{1}", admintype, k);
                        imageup.ImageUrl = "images\\Omhoog_NEUTRAAL_500.png";
                        if (k == 2)
                            imageup.CssClass = "headerimagerightvis";
                        else
                            imageup.CssClass = "headerimageright";
                        vgtcellHeader.Controls.Add(imageup);
                        Image imagedown = new Image();
                        imagedown.ID = string.Format("admintabheaderimagedesc_{0}_0_{1}", admintype, k);
                        imagedown.ImageUrl = "images\\Omlaag_NEUTRAAL_500.png";
                        imagedown.CssClass = "headerimageright";

                        vgtcellHeader.Controls.Add(imagedown);

                        // A click anywhere in the header cell, not only on the arrows, calls
                        // adminsort with the type and the 1-based column number.
                        vgtcellHeader.Attributes.Add("onclick", string.Format("return adminsort({0},{1})", admintype, k));
                    }

                    vgtcellHeader.Font.Bold = false;
                    vgtcellHeader.Style.Add("padding", "0px");
                    vgtabrowHeader.Cells.Add(vgtcellHeader);
                }
                vgtable.Rows.Add(vgtabrowHeader);

            }
            else
            {
                int loopcount = 0;
                stap = 1001;
                // Read the data
                string connector = VGglobal.get_registry_generalconnectionstring("admin");

                stap = 1002;

                // The using block closes the connection even when a query or read throws.
                using (SqlConnection myConnection = new SqlConnection(connector))
                {
                    stap = 1003;
                    myConnection.Open();
                    stap = 1004;

                    // The default query lists active users with their waiting state. Types that
                    // have no query of their own (5, 7, 8) keep it.
                    strsql = string.Format("select dbo.svg_ta_users.userid, dbo.svg_ta_users.name, dbo.svg_ta_queuewaitingusers.state " + 
                        ", dbo.svg_ta_queuewaitingusers.waitingsince" +
                        " from  dbo.svg_ta_users left join " +
                        "dbo.svg_ta_queuewaitingusers on dbo.svg_ta_users.userid = dbo.svg_ta_queuewaitingusers.userid" +
                       " where dbo.svg_ta_users.active = 1 order by dbo.svg_ta_users.name");

                    // Users query result indexes: 0 userid, 1 name, 2 state, 3 waitingsince, 4
                    // number of queue memberships, 5 a flag that is 1 when the heartbeat is under
                    // 60 seconds old. The left join keeps users who have no waiting row. Their
                    // state and heartbeat are NULL, datediff then yields NULL, and the CASE falls
                    // to 0.
                    if (admintype == 3)  // add heartbeat
                        strsql = string.Format("select dbo.svg_ta_users.userid, dbo.svg_ta_users.name, dbo.svg_ta_queuewaitingusers.state " +
                        ", dbo.svg_ta_queuewaitingusers.waitingsince, " +
                        " (select count(*) from svg_ta_queuemembers where svg_ta_queuemembers.userid = dbo.svg_ta_users.userid) "+
                        ", case when datediff(second, dbo.svg_ta_queuewaitingusers.heartbeat, getdate()) < 60 " +
                        "then 1 else 0 end " +
                        "from  dbo.svg_ta_users left join " +
                        "dbo.svg_ta_queuewaitingusers on dbo.svg_ta_users.userid = dbo.svg_ta_queuewaitingusers.userid" +
                       " where dbo.svg_ta_users.active = 1 order by dbo.svg_ta_users.name");

                    // Queues: 0 id, 1 name, 2 wrapuptime, 3 maxwaitingtime, 4 member count from a
                    // subquery.
                    if (admintype == 4)
                         strsql = string.Format("select dbo.svg_ta_queuenames.queuenameid, dbo.svg_ta_queuenames.queuename, dbo.svg_ta_queuenames.wrapuptime " +
                        ", dbo.svg_ta_queuenames.maxwaitingtime" +
                        ", (select count(*) from svg_ta_queuemembers where svg_ta_queuemembers.queuenameid = svg_ta_queuenames.queuenameid)  " +
                        " from  dbo.svg_ta_queuenames where svg_ta_queuenames.active = 1 order by dbo.svg_ta_queuenames.queuename");
                    // Reports: 0 id, 1 name, 2 frequencytype, 3 latest executiondatetime from the
                    // logs. max() returns NULL for a report that has never run, which later shows
                    // as an empty cell.
                    if (admintype == 6)
                         strsql = string.Format("select dbo.svg_ta_reportdefinitions.reportid, svg_ta_reportdefinitions.name, dbo.svg_ta_reportdefinitions.frequencytype " +
                        ", ( select max(executiondatetime) from " +
                        " dbo.svg_ta_reportlogs where dbo.svg_ta_reportlogs.reportid = dbo.svg_ta_reportdefinitions.reportid ) " +
                        "from  dbo.svg_ta_reportdefinitions "+
                        "  order by dbo.svg_ta_reportdefinitions.name");

                    // Wallboards: 0 id, 1 name, 2 language code, 3 design code.
                    if (admintype == 9)
                        strsql = string.Format("select wallboardid, wallboardname, language , design , refreshinseconds from " +
                            " dbo.svg_ta_wallboardconfigurations "+
                        "  order by wallboardname");

                    // Call categories read only index 0 (id) and index 1 (name).
                    if (admintype == 14)
                        strsql = string.Format("select callcategoryid, name from " +
                            " dbo.svg_ta_callcategories where active = 1" +
                        "  order by name");

                    stap = 1033;
                    VGglobal.global_log_to_file("admin", strsql, 14099, 4);
                    using (SqlCommand myCommand = new SqlCommand(strsql, myConnection))
                    {
                        stap = 1034;
                        myCommand.CommandType = CommandType.Text;
                        // The first Read decides whether any row exists. With no rows, datacol
                        // stays empty and the data table gets no rows.
                        SqlDataReader myReader = myCommand.ExecuteReader();
                        stap = 2000;
                        if (myReader.Read())
                        {
                            do
                            {
                                // Used only for users. It stays -1 when the state column is NULL,
                                // which lands in the default status text later on.
                                int state = -1;
                                // A row whose id is NULL is skipped entirely, so it never gets a
                                // table row.
                                if (!myReader.IsDBNull(0))
                                {
                                    stap = 2010;
                                    datacolsel sel;
                                    sel = new datacolsel();
                                    sel.recordid = myReader.GetInt32(0);
                                    if (!myReader.IsDBNull(1))
                                        sel.column1 = myReader.GetString(1);
                                    else
                                        sel.column1 = "";
                                    stap = 2020;
                                    // Call categories show their own id in the third cell, for
                                    // example id 12 gives "12". Indexes 2 and higher are never
                                    // read, because this query has only two columns.
                                    if (admintype == 14)
                                    {
                                        sel.column2 = Convert.ToString(sel.recordid);
                                        sel.column3 = string.Empty;
                                        sel.column4 = string.Empty;
                                    }
                                    else
                                    {
                                        // What index 2 holds depends on the type. It is mapped to
                                        // text for reports and wallboards, kept aside for users,
                                        // and printed as a number for queues.
                                        if (!myReader.IsDBNull(2)) // frequency type for reports
                                        {
                                            if (admintype == 6)
                                            {
                                                int frqtype = myReader.GetInt32(2);
                                                // Frequency codes 0, 1 and 4 map to text ids 37, 38
                                                // and 39. Any other value shows literally, for
                                                // example 2 gives "Unknown 2".
                                                switch (frqtype)
                                                {
                                                    case 0:
                                                        sel.column2 = get_tekst(37);
                                                        break;
                                                    case 1:
                                                        sel.column2 = get_tekst(38);
                                                        break;
                                                    case 4:
                                                        sel.column2 = get_tekst(39);
                                                        break;
                                                    default:
                                                        sel.column2 = string.Format("Unknown {0}", frqtype);
                                                        break;
                                                }
                                            } else if (admintype == 3)  // state for users is not show as number, but next
                                            {
                                                // For users, column2 is not set here. It is filled
                                                // after this block from the state and the heartbeat
                                                // flag.
                                                state = myReader.GetInt32(2);
                                                 
                                            }
                                            else if (admintype ==9)
                                            {
                                                // wallboard language
                                                switch (myReader.GetInt32(2))
                                                {
                                                    case 0:
                                                        sel.column2 = get_tekst(49); // Nederlands
                                                        break;
                                                    case 1:
                                                        sel.column2 = get_tekst(50); // English
                                                        break;
                                                    case 2:
                                                        sel.column2 = get_tekst(51); // German
                                                        break;
                                                    case 3:
                                                        sel.column2 = get_tekst(52); // French
                                                        break;
                                                    case 4:
                                                        sel.column2 = get_tekst(53); // Armenian
                                                        break;
                                                }
                                            } 
                                            else
                                            {
                                                // Queue wrapuptime is compared as text after
                                                // conversion: the value -9999 becomes "-9999" and is
                                                // replaced by get_tekst_static(503). Every other
                                                // number shows as it is.
                                                if (admintype != 4)  // for queues don't format
                                                    sel.column2 = Convert.ToString(myReader.GetInt32(2));
                                                else
                                                {
                                                    sel.column2 = Convert.ToString(myReader.GetInt32(2));
                                                    if (sel.column2 == "-9999")
                                                    sel.column2 = get_tekst_static(503);
                                                    
                                                }
                                            }
                                        } else
                                        sel.column2 = "";
                                        stap = 2030;
                                        // For users (waitingsince) and reports (last run), index 3
                                        // is a datetime. It is zero-padded into year-month-day
                                        // hour:minute:second, so month 3 and hour 2 appear as 03
                                        // and 02.
                                        if (admintype == 3 || admintype == 6)
                                            if (!myReader.IsDBNull(3))
                                            {
                                                DateTime waitingsince = myReader.GetDateTime(3);
                                                sel.column3 = string.Format("{0}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}",
                                                    waitingsince.Year, waitingsince.Month, waitingsince.Day,
                                                    waitingsince.Hour, waitingsince.Minute, waitingsince.Second);
                                            }
                                            else
                                            sel.column3 = "";
                                        else
                                            if (!myReader.IsDBNull(3))
                                            {
                                                // Wallboard design codes 0 and 1 map to text ids 365
                                                // and 366. For queues, maxwaitingtime shows as a
                                                // plain number.
                                                if (admintype == 9)
                                                {
                                                    switch (myReader.GetInt32(3))
                                                        {
                                                            case 0:
                                                                sel.column3 = get_tekst(365); // chart
                                                                break;
                                                            case 1:
                                                                sel.column3 = get_tekst(366); // table
                                                                break;
                                                        }
                                                }
                                                else
                                                sel.column3 = Convert.ToString(myReader.GetInt32(3));
                                            }
                                            else
                                                sel.column3 = "";
                                        stap = 2040;
                                        // Users and queues show the membership count from index 4.
                                        // Wallboards get a link built from the current request
                                        // URL, with "adminvg.aspx" replaced by
                                        // "wallboardvg.aspx?wallboardid=N". For example, id 7
                                        // turns …/adminvg.aspx into
                                        // …/wallboardvg.aspx?wallboardid=7. The link is
                                        // attribute-encoded in the href, HTML-encoded as its text,
                                        // and opens in a new window. Reports get an empty cell.
                                        if (admintype == 4 || admintype == 3|| admintype == 9)
                                            if (admintype == 4 || admintype == 3)
                                                if (!myReader.IsDBNull(4))
                                                    sel.column4 = Convert.ToString(myReader.GetInt32(4));
                                                else
                                                    sel.column4 = "";
                                            else
                                                sel.column4 = "<a href=\"" +
                                                    HttpUtility.HtmlAttributeEncode(Request.Url.OriginalString.Replace("adminvg.aspx", string.Format("wallboardvg.aspx?wallboardid={0}",sel.recordid)))
                                                + "\" target=\"_blank\">" +
                                                    HttpUtility.HtmlEncode(Request.Url.OriginalString.Replace("adminvg.aspx", string.Format("wallboardvg.aspx?wallboardid={0}", sel.recordid)))
                                                + "</a>";
                                        else
                                            sel.column4 = "";

                                    }
                                    // User status text depends on both state and heartbeat. Only a
                                    // heartbeat under 60 seconds lets state 3, 4 or 5 choose text
                                    // 296, 297 or 298. Everything else, including no waiting row,
                                    // shows text 299.
                                    if (admintype == 3)
                                    {
                                        int heartbeat = 0;
                                        // The CASE in the query always yields 0 or 1, so the NULL
                                        // branch only guards against an unexpected NULL.
                                        if (myReader.IsDBNull(5))
                                            heartbeat = 0;
                                        else
                                            heartbeat = myReader.GetInt32(5);
                                        VGglobal.global_log_to_file("admin", string.Format("Userid {0} state = {1} heartbeat = {2}", myReader.GetInt32(0), state, heartbeat), 5888, 4);
                                         // For example, state 4 with a heartbeat 30s old gives a flag of
                                         // 1 and text 297. The same state with a heartbeat 90s old
                                         // gives a flag of 0 and text 299.
                                         if (heartbeat == 1)
                                        switch (state)
                                        {
                                            case 3:
                                                sel.column2 = get_tekst(296);
                                                break;
                                            case 4:
                                                sel.column2 = get_tekst(297);
                                                break;
                                            case 5:
                                                sel.column2 = get_tekst(298);
                                                break;
                                            default:
                                                sel.column2 = get_tekst(299);
                                                break;

                                        }
                                     
                                        else
                                            sel.column2 = get_tekst(299);
                                    }
                                    // Only records with a non-NULL id reach the list, in the SQL's
                                    // name order. That order fixes the 1-based row index i used in
                                    // all the IDs below.
                                    datacol.Add(sel);
                                }

                            } while (myReader.Read());

                            myReader.Close();
                            stap = 3000;
                        }
                      
                    }
                }
                // Data rows have no cell under the header's narrow end column. Users go from 6 to
                // 5 cells: checkbox plus column1–column4. Reports get checkbox plus
                // column1–column3. Types with coltot 0 go to -1, so no cells are made.
                coltot = coltot-1;
                // i is 1-based for the control IDs, so each record is read as datacol[i - 1].
                for (int i = 1; i <= datacol.Count; i++)
                {
                    TableRow vgtabrowData = new TableRow();

                    for (int j = 1; j <= coltot; j++)
                    {
                        VGglobal.global_log_to_file("admin", string.Format("Creating list for {0} {1} {2} {3}", datacol[i - 1].column1, datacol[i - 1].column2, datacol[i - 1].column3, datacol[i - 1].column4), 557, 4);
                        TableCell vgtcellData = new TableCell();
                        // Example: admincell4_2_3 is the third cell of the second queue row.
                        vgtcellData.ID = string.Format("admincell{0}_{1}_{2}", admintype, i, j);
                        vgtcellData.CssClass = "cellinfo";

                        switch (j)
                        {
                            // The first cell holds the visible selection box plus hidden controls
                            // for the same row. All their IDs end in {type}_{i}.
                            case 1:
                                CheckBox chkBox = new CheckBox();        //assigning item
                                chkBox.ID = string.Format("admincheck{0}_{1}", admintype, i);
                                int queuecreator = 0; // create queue                          
                                try
                                {
                                    // Same fallback as in the header: a missing session value
                                    // gives 0, and a conversion error is logged and also gives 0.
                                    queuecreator = Convert.ToInt32(Session["queuecreator"]);
                                }
                                catch (Exception exc)
                                {
                                    VGglobal.global_log_to_file("admin", string.Format("Error defining rights to create queue {0}", exc.Message), 733);
                                    queuecreator = 0;
                                } 
                                // The row checkbox passes the type and queuecreator to
                                // admincheckbuttonstates. The script's return value decides
                                // whether the click's default action goes ahead.
                                chkBox.Attributes.Add("onclick", string.Format("return admincheckbuttonstates({0} , {1});", admintype, queuecreator));

                                vgtcellData.Width = 21;
                                vgtcellData.Controls.Add(chkBox);
                                // The hidden textbox carries the record id. As a TextBox it is
                                // rendered and posted back with the form while staying invisible.
                                TextBox id = new TextBox();
                                id.ID = string.Format("admincheckt{0}_{1}", admintype, i);
                                id.Style.Add(HtmlTextWriterStyle.Display, "none");
                                id.Text = Convert.ToString(datacol[i - 1].recordid);
                                vgtcellData.Controls.Add(id);
                                // A hidden per-row checkbox that is always rendered checked.
                                CheckBox vis = new CheckBox();
                                vis.ID = string.Format("adminvis{0}_{1}", admintype, i);
                                vis.Checked = true;
                                vis.Style.Add(HtmlTextWriterStyle.Display, "none");
                                vgtcellData.Controls.Add(vis);

                                // A second hidden copy of the record id, this time as a label with
                                // view state on.
                                Label lblVarID = new Label();
                                lblVarID.ID = string.Format("admintabdatavarid1_{0}_{1}", admintype, i);
                                lblVarID.Style.Add("display", "none");
                                lblVarID.Text = Convert.ToString(datacol[i - 1].recordid);
                                lblVarID.EnableViewState = true;
                                vgtcellData.Controls.Add(lblVarID);
                                // Hidden search flag, always rendered as "1". With view state off
                                // it is rebuilt at "1" on each render.
                                Label lblSearch = new Label();
                                lblSearch.ID = string.Format("admintabdatavarsearch_{0}_{1}", admintype, i);
                                lblSearch.Style.Add("display", "none");
                                lblSearch.Text = "1";
                                lblSearch.EnableViewState = false;
                                vgtcellData.Controls.Add(lblSearch);

                                break;

                            case 2:
                                // Data cells use the same pixel shares as the header percentages,
                                // for example 317 for user and queue names. Types 14 and unknown
                                // types fall to the default values.
                                switch (admintype)
                                {
                                    case 3:
                                        vgtcellData.Width = 317;  // 317/848   
                                        break;
                                    case 4:
                                        vgtcellData.Width = 317;  // 317/848   
                                        break;
                                    case 6:
                                        vgtcellData.Width = 453;  // 453/848   
                                        break;
                                    case 9:
                                        vgtcellData.Width = 267;  // 267/848   
                                        break;
                                    default:
                                        vgtcellData.Width = 453;  // 453/848   
                                        break;
                                }
                                // The name from the database is HTML-encoded. column2–column4 are
                                // set without encoding, so the wallboard anchor markup in column4
                                // renders as a link.
                                vgtcellData.Text = HttpUtility.HtmlEncode(datacol[i - 1].column1);
                                break;
                            case 3:
                                switch (admintype)
                                {
                                    case 3:
                                        vgtcellData.Width = 110;
                                        break;
                                    case 4:
                                        vgtcellData.Width = 180; // (17%)
                                        break;
                                    case 6:
                                        vgtcellData.Width = 177;  // (177/848*100)
                                        break;
                                    case 9:
                                        vgtcellData.Width = 100;
                                        break;
                                    default:
                                        vgtcellData.Width = 177;
                                        break;
                                }
                                vgtcellData.Text = datacol[i - 1].column2;
                                break;
                            case 4:
                                switch (admintype)
                                {
                                    case 3:
                                        vgtcellData.Width = 150;
                                        break;
                                    case 4:
                                        vgtcellData.Width = 130; // (15%)
                                        break;
                                    case 6:
                                        vgtcellData.Width = 177;  // (177/848*100)
                                        break;
                                    case 9:
                                        vgtcellData.Width = 100;
                                        break;
                                    default:
                                        vgtcellData.Width = 177;
                                        break;
                                }
                                vgtcellData.Text = datacol[i - 1].column3;
                                break;
                            case 5:
                                switch (admintype)
                                {
                                    case 3:
                                        vgtcellData.Width = 230;
                                        break;
                                    case 4:
                                        vgtcellData.Width = 180;
                                        break;
                                    case 6:
                                        vgtcellData.Width = 177;
                                        break;
                                    case 9:
                                        vgtcellData.Width = 337;
                                        break;
                                    default:
                                        vgtcellData.Width = 177;
                                        break;
                                }
                                vgtcellData.Text = datacol[i - 1].column4;
                                break;

                        }
                        vgtcellData.Style.Add("padding", "0px");
                        vgtabrowData.Cells.Add(vgtcellData);
                        // Row IDs take the form adminrow{type}_{i}, for example adminrow9_3 for
                        // the third wallboard.
                        vgtabrowData.ID = string.Format("adminrow{0}_{1}", admintype, i);
                    }

                    vgtable.Rows.Add(vgtabrowData);

                }
            }
            // The table is added to the panel only after it is fully built. If anything throws,
            // the catch runs and the panel gets no table.
            pan.Controls.Add(vgtable);
        }
        catch (Exception exp)
        {
            // Both the running query (empty in header mode) and the progress marker are logged.
            // The exception is not rethrown, so the page still renders.
            VGglobal.global_log_to_file("admin", strsql, 4233);
            VGglobal.global_log_to_file("admin", string.Format("{1} Error in create_admintable: {0}", exp.Message,stap), 4232);
        }
    }
    /// <summary>
    /// Maak add resp edit-form voor panel panadmincontenttop en admintype op basis van recordid
    /// </summary>
    /// <param name="panadmincontenttop">The panadmincontenttop.</param>
    /// <param name="admintype">The admintype.</param>
    /// <param name="recordid">The recordid.</param>
    private void create_admin_edit(Panel panadmincontenttop, int admintype, int recordid)
    {
        // Logged at level 4 with the type and record id.
        VGglobal.global_log_to_file("admin", string.Format("Creating admin_edit for admintype {0} and recordid {1} ", admintype,recordid),2255, 4);
        //  Add fields

        if (admintype != 3 && admintype != 4 && admintype != 6 && admintype != 9 && admintype != 14)
        {
            Label title = new Label();
            if (admintype == 3)
                title.Text = "<h1>Edit User - edit</h1>";
            if (admintype == 4)
                title.Text = "<h1>Edit Queue - edit</h1>";
            if (admintype == 6)
                title.Text = "<h1>Edit Report - edit</h1>";
            if (admintype == 9)
                title.Text = "<h1>Edit Wallboard - edit</h1>";
            if (admintype == 14)
                title.Text = "<h1>Edit callcategory - edit</h1>";

            title.ID = "601";
            title.EnableViewState = false;
            panadmincontenttop.Controls.Add(title);
        }
        // For users, recordid -1 means add. That path builds the add panel with panel type 11
        // instead of the single-user edit form.
        if (admintype == 3)
            if (recordid == -1)
                add_users_from_swyx(panadmincontenttop, 11);
            else
                create_edit_user(panadmincontenttop, recordid);
        // Each remaining type has its own builder, which gets recordid as it was passed in.
        if (admintype == 4)
            create_edit_queue(panadmincontenttop, recordid);
        if (admintype == 6)
            create_edit_report(panadmincontenttop, recordid);
        if (admintype == 9)
            create_edit_wallboard(panadmincontenttop, recordid);
        if (admintype == 14)
            create_edit_callcategory(panadmincontenttop, recordid);
        // After one break, the buttons are wrapped in a div with class "savecanceldiv", opened and
        // closed by two Literals around them.
        add_breaks(panadmincontenttop, 1);
        // Add save/cancel buttons
        Literal litDIV3 = new Literal();
        litDIV3.Text = "<div class=\"savecanceldiv\">";
        panadmincontenttop.Controls.Add(litDIV3);
        // The button is created in code, so its Click fires only if the page builds it again with
        // the same ID, "canceledit{type}", on the postback. The anonymous handler captures
        // admintype for Cancel_Edit.
        Button btnCancel = new Button();
        btnCancel.Text = get_tekst(90);
        btnCancel.ID = string.Format("canceledit{0}",admintype);
        btnCancel.CssClass = "navbuttons";
        btnCancel.Click += delegate(object s, System.EventArgs e)
        {
            this.Cancel_Edit(s, e, admintype);
        };
        btnCancel.EnableViewState = false;
        panadmincontenttop.Controls.Add(btnCancel);
        Button btnSave = new Button();
        // For language 1, the save text is padded with a space on each side.
        if (get_language() == 1)
            btnSave.Text = @" " + get_tekst(91) + " ";
        else
            btnSave.Text = get_tekst(91);
        btnSave.ID = string.Format("saveedit{0}", admintype);
        btnSave.CssClass = "navbuttons";
        // The users add path pairs the client script write_doublepaneldata(11,0) with a server
        // Click calling Save_Edit with 11, the add panel's type. A false return from the script
        // cancels the postback.
        if (admintype == 3 && recordid == -1)
        {
            btnSave.OnClientClick = string.Format("return write_doublepaneldata({0},0);", 11);
            btnSave.Click += delegate(object s, System.EventArgs e)
            {
                this.Save_Edit(s, e, 11);
            };
        }
        else
            if (admintype == 4)
                btnSave.OnClientClick = string.Format("return write_queuedata({0},0);", admintype);
            else
                if (admintype == 9)
                    btnSave.OnClientClick = string.Format("return write_wallboarddata({0},0);", admintype);
                else
                    if (admintype == 6)
                        btnSave.OnClientClick = string.Format("return write_reportdata({0},0);", admintype);
                    else
                    if (admintype == 14)
                        btnSave.OnClientClick = string.Format("return write_callcatdata({0},0);", admintype);
                    else
                        btnSave.OnClientClick = string.Format("return write_doublepaneldata({0},0);", admintype);
        // The buttons are rebuilt on each request, so view state is turned off for them.
        btnSave.EnableViewState = false;
        panadmincontenttop.Controls.Add(btnSave);

        Literal endDIV3 = new Literal();
        endDIV3.Text = "</div>";
        panadmincontenttop.Controls.Add(endDIV3);

    }
    /// <summary>
    /// Click handler of the cancel refresh button; does nothing
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    public void CancelRef_Click(Object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Cancels the edit/add 
    /// remove possibly created updatepanels
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    /// <param name="admintype">The admintype.</param>
    private void Cancel_Edit(Object sender, EventArgs e, int admintype)
    {
        // Only reports keep a "reporttypevar" session entry, which is removed on cancel. An error
        // while removing it is logged at level 4 and then ignored.
        if (admintype == 6)
            // remove reporting type
            try
            {
                Session.Remove("reporttypevar");
            }
            catch (Exception exc)
            {
                VGglobal.global_log_to_file("admin", string.Format("error removing session {0}", exc.Message), 123, 4);
            }
        VGglobal.global_log_to_file("admin", string.Format("cancel edit for admintype {0}", admintype), 97, 4);
        // Clears the record id kept in hiddenrecordid.
        hiddenrecordid.Text = "";
        // Sets Timer1 to tick after 300 ms and enables it, so the next step runs on that tick
        // instead of inside this click.
        Timer1.Interval = 300;
        Timer1.Enabled = true;

    }

}
