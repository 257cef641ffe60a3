/*
 * Builds and updates the two drag-and-drop user tables of the admin page, and the rows inside
 * them, for several list types. fill_doublepanel_with_users reads users from SQL Server for one
 * list type and one selected queue or wallboard. It emits a pair of rows per user, one in each
 * table, hides the side that does not apply, and ends each table with a hidden trailer row. Hidden
 * labels in each row carry ids and state flags for client-side script. genqueuechanged and
 * gengroupschanged are dropdown change handlers: they take the list type from the sender's ID,
 * fetch the ids of the selected queue's or group's members, then walk numbered controls to toggle
 * row visibility or checkboxes. All three log through VGglobal.global_log_to_file and swallow
 * exceptions after logging, so a failure leaves the page partly updated instead of raising an
 * error.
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
using System.Collections.Generic;
using System.Data.SqlClient;
using System.DirectoryServices;

public partial class adminvg : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState  {

    /// <summary>
    /// Appends to curtableft and curtabright one paired row per user: the left row is the one shown
    /// when the user is not assigned, the right row the one shown when assigned, and the other row
    /// of the pair is hidden. admintype picks the query and goes into every control ID, so several
    /// list types can share one page. curselitem is the selected queue or wallboard id inserted
    /// into the query. Rows already in the tables are kept.
    /// </summary>
    private void fill_doublepanel_with_users(Table curtableft, Table curtabright, int admintype, int curselitem)
    {
        // Row number used in every control ID. It starts at 1 and advances for every reader row,
        // skipped ones included, so IDs can have gaps and the trailer rows get the number after
        // the last reader row.
        int row = 1;
        bool firstuse = false;

        if (HiddenDoubleSort0.Text == "" && HiddenDoubleSort1.Text == "")
            firstuse = true;

        VGglobal.global_log_to_file("admin", string.Format("FIRSTUSE = {0}, sort2 = {1} sort3 = {2}", firstuse, HiddenDoubleSort0.Text, HiddenDoubleSort1.Text), 3535, 4);

        VGglobal.global_log_to_file("admin", string.Format("fill_double_panel_with_users for admintype X{0}X group value {1}", admintype,curselitem), 91, 4);
        try
        {
            string connectionString1 = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection dbConn1 = new SqlConnection(connectionString1))
            {
                dbConn1.Open();

                string query1;
                // Every query returns the same first four columns: an id (0), a display name (1),
                // a users-table id (2), and a value that is null unless the user is assigned to
                // curselitem (3). The null test on column 3 decides which list the user starts in.
                switch (admintype)
                {
                    case 1:
               			// Type 1 lists all phone users, with their users-table id where the left
               			// join finds one. Column 3 is the queue id when the user is a member of
               			// queue curselitem.
               			query1 = string.Format("select dbo.svg_ta_swyxusers.swyxuserid, dbo.svg_ta_swyxusers.swyxusername, dbo.svg_ta_users.userid , (select dbo.svg_ta_queuemembers.queuenameid from  dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}) from dbo.svg_ta_swyxusers left join dbo.svg_ta_users on svg_ta_users.swyxuserid = svg_ta_swyxusers.swyxuserid  order by dbo.svg_ta_swyxusers.swyxusername", curselitem);
                        break;
                    case 11:
                        // Type 11 lists only phone users with no users-table record or an inactive
                        // one. Column 2 is forced to null for inactive records, so these users
                        // look as if they have no record.
                        query1 = string.Format("select dbo.svg_ta_swyxusers.swyxuserid, dbo.svg_ta_swyxusers.swyxusername, case when dbo.svg_ta_users.active = 0 then null else dbo.svg_ta_users.userid end , (select dbo.svg_ta_queuemembers.queuenameid from  dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}) from dbo.svg_ta_swyxusers left join dbo.svg_ta_users on svg_ta_users.swyxuserid = svg_ta_swyxusers.swyxuserid where dbo.svg_ta_users.userid is null or dbo.svg_ta_users.active = 0 order by dbo.svg_ta_swyxusers.swyxusername", curselitem);
                        break;
                    case 109:
                        // Type 109 assigns users to a wallboard. Column 3 is the user's sequence
                        // on wallboard curselitem, and ordering by it puts users with a null
                        // sequence first in SQL Server, then assigned users in sequence order.
                        query1 = string.Format("select dbo.svg_ta_users.userid, dbo.svg_ta_users.name, dbo.svg_ta_users.userid , (select dbo.svg_ta_wallboardusers.sequence from  dbo.svg_ta_wallboardusers where dbo.svg_ta_wallboardusers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_wallboardusers.wallboardid = {0} ) as [sequence] from dbo.svg_ta_users  order by [sequence]", curselitem);
                        break;
                    default:
                        // The default query, used by type 4, lists only active users with a
                        // users-table record, because of the inner join and the active filter.
                        // Columns 4 and 5 add the member's mode and priority in queue curselitem,
                        // which feed the three dropdowns built below for type 4.
                        query1 = string.Format("select dbo.svg_ta_swyxusers.swyxuserid, dbo.svg_ta_swyxusers.swyxusername, dbo.svg_ta_users.userid , (select dbo.svg_ta_queuemembers.queuenameid from  dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}) ,(select dbo.svg_ta_queuemembers.mode from dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}),(select dbo.svg_ta_queuemembers.[priority] from dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.userid = dbo.svg_ta_users.userid and dbo.svg_ta_queuemembers.queuenameid = {0}) from dbo.svg_ta_swyxusers inner join dbo.svg_ta_users on svg_ta_users.swyxuserid = svg_ta_swyxusers.swyxuserid where dbo.svg_ta_users.active = 1  order by dbo.svg_ta_swyxusers.swyxusername", curselitem,curselitem,curselitem);
                        break;
                       
                    
                }

                VGglobal.global_log_to_file("admin", string.Format("Left panel from double sorted with {0}, admintype = {1} hiddensort2 {2} ", query1, admintype, HiddenDoubleSort0.Text), 772, 4);

                using (SqlCommand dbCmd1 = new SqlCommand(query1, dbConn1))
                {
                    dbCmd1.CommandType = CommandType.Text;
                    SqlDataReader dbR1 = dbCmd1.ExecuteReader();

                    // Calling Read before the do/while means an empty result adds no user rows,
                    // only the trailer rows.
                    if (dbR1.Read())
                    {
                        do
                        {
                            bool isassigned = false;
                            // A row with a null column 0 is skipped entirely but still advances
                            // row.
                            if (!dbR1.IsDBNull(0))
                            {
                                isassigned = false;

                                // tr goes to the left table and tr2 to the right; both are
                                // draggable and wired to the client-side functions
                                // dragstart_handler and dragend_handler.
                                TableRow tr = new TableRow();
                                tr.Attributes.Add("draggable","true");
                                tr.Attributes.Add("ondragstart","dragstart_handler(event)");
                                tr.Attributes.Add("ondragend","dragend_handler(event)");

                                TableRow tr2 = new TableRow();
                                tr2.Attributes.Add("draggable","true");
                                tr2.Attributes.Add("ondragstart","dragstart_handler(event)");
                                tr2.Attributes.Add("ondragend","dragend_handler(event)");

                                TableCell td1 = new TableCell();
                                TableCell td2 = new TableCell();

                                td1.CssClass = "cellinfo";
                                td2.CssClass = "cellinfo";

                                // IDs follow the pattern
                                // gen{l|r}tab..._{admintype}_{row}[_{column}], which lets script
                                // address a given list, side, row and column.
                                td1.ID = string.Format("genltabdatacell_{0}_{1}_{2}",admintype,row,1);
                                td2.ID = string.Format("genrtabdatacell_{0}_{1}_{2}",admintype,row,1);

                                CheckBox cb1 = new CheckBox();
                                CheckBox cb2 = new CheckBox();
                                cb2.ID = string.Format("genrtabdatacheck_{0}_{1}", admintype, row);
                                cb1.ID = string.Format("genltabdatacheck_{0}_{1}", admintype, row);

                                // The 5.37% checkbox column plus the 94.63% name column sum to
                                // 100%. In type 4 the right table has extra columns, so its
                                // checkbox cell gets a CSS class instead of a width.
                                td1.Width = Unit.Percentage(5.370843989769821);
                            if (admintype != 4)
                                td2.Width = Unit.Percentage(5.370843989769821);
                            else
                                td2.CssClass = "cellinfo , tablerightcriteria1";
                            
                                td1.Controls.Add(cb1);
                                td2.Controls.Add(cb2);

                                // The hidden labels carry per-row state as text: the search and
                                // group flags start at "1", ids are copied into both halves, and
                                // the active, visible and new flags are set as complements below.
                                // View state is off, so their values are not kept across postbacks
                                // and come from this fill.
                                Label lb1 = new Label();
                                lb1.ID = string.Format("genltabdatavarsearch_{0}_{1}", admintype, row);
                                lb1.Style.Add("display", "none");
                                lb1.Text = "1";
                                lb1.EnableViewState = false;
                                td1.Controls.Add(lb1);

                                Label lb2 = new Label();
                                lb2.ID = string.Format("genrtabdatavarsearch_{0}_{1}", admintype, row);
                                lb2.Style.Add("display", "none");
                                lb2.Text = "1";
                                lb2.EnableViewState = false;
                                td2.Controls.Add(lb2);

                                Label lb3 = new Label();
                                lb3.ID = string.Format("genltabdatavargroup_{0}_{1}", admintype, row);
                                lb3.Style.Add("display", "none");
                                lb3.Text = "1";
                                lb3.EnableViewState = false;
                                td1.Controls.Add(lb3);

                                Label lb4 = new Label();
                                lb4.ID = string.Format("genltabdatavarid1_{0}_{1}", admintype, row);
                                lb4.Style.Add("display", "none");
                                // GetInt32 requires column 0 to be an int column.
                                lb4.Text = Convert.ToString(dbR1.GetInt32(0));
                                lb4.EnableViewState = false;
                                td1.Controls.Add(lb4);

                                Label lb5 = new Label();
                                lb5.ID = string.Format("genltabdatavarid2_{0}_{1}", admintype, row);
                                lb5.Style.Add("display", "none");
                                
                                // The second id is the column-0 id for types 1 and 11. Other types
                                // take the users-table id from column 2, or an empty string when
                                // it is null.
                                switch (admintype)
                            {case 11: 
                                    lb5.Text = lb4.Text;
                                    break;
                                case 1:
                                    lb5.Text = lb4.Text;
                                    break;
                                default:
                                    if (!dbR1.IsDBNull(2))
                                        lb5.Text = Convert.ToString(dbR1.GetInt32(2));
                                    else
                                        lb5.Text = "";
                                    break;
                                }
                                lb5.EnableViewState = false;
                                td1.Controls.Add(lb5);

                                Label lb6 = new Label();
                                lb6.ID = string.Format("genrtabdatavarid1_{0}_{1}", admintype, row);
                                lb6.Style.Add("display", "none");
                                // The right-hand labels mirror the left-hand ids, so both rows of
                                // a pair carry the same identity whichever side is shown.
                                lb6.Text = lb4.Text;
                                lb6.EnableViewState = false;
                                td2.Controls.Add(lb6);

                                Label lb7 = new Label();
                                lb7.ID = string.Format("genrtabdatavarid2_{0}_{1}", admintype, row);
                                lb7.Style.Add("display", "none");
                                lb7.Text = lb5.Text;
                                lb7.EnableViewState = false;
                                td2.Controls.Add(lb7);

                                Label lb8 = new Label();
                                lb8.ID = string.Format("genltabdatavaractive_{0}_{1}", admintype, row);
                                lb8.Style.Add("display", "none");
                                Label lb9 = new Label();
                                lb9.ID = string.Format("genrtabdatavaractive_{0}_{1}", admintype, row);
                                lb9.Style.Add("display", "none");
                                Label lb10 = new Label();
                                lb10.ID = string.Format("genltabdatavarvisible_{0}_{1}", admintype, row);
                                lb10.Style.Add("display", "none");
                                Label lb11 = new Label();
                                lb11.ID = string.Format("genrtabdatavarvisible_{0}_{1}", admintype, row);
                                lb11.Style.Add("display", "none");
                                Label lb12 = new Label();
                                lb12.ID = string.Format("genltabdatavarnew_{0}_{1}", admintype, row);
                                lb12.Style.Add("display", "none");
                                Label lb13 = new Label();
                                lb13.ID = string.Format("genrtabdatavarnew_{0}_{1}", admintype, row);
                                lb13.Style.Add("display", "none");

                                // A null column 3 means not assigned: the left row gets active
                                // "1", visible "1", new "0" and the right row the opposite set,
                                // while an assigned user gets the reverse. isassigned then chooses
                                // which row of the pair is hidden.
                                if (dbR1.IsDBNull(3))
                                {
                                    isassigned = false;
                                    lb8.Text = "1";
                                    lb9.Text = "0";
                                    lb10.Text = "1";
                                    lb11.Text = "0";
                                    lb12.Text = "0";
                                    lb13.Text = "1";
                                }
                                else
                                {
                                    isassigned = true;
                                    lb8.Text = "0";
                                    lb9.Text = "1";
                                    lb10.Text = "0";
                                    lb11.Text = "1";
                                    lb12.Text = "1";
                                    lb13.Text = "0";
                                }
                                td1.Controls.Add(lb8);
                                td2.Controls.Add(lb9);
                                td1.Controls.Add(lb10);
                                td2.Controls.Add(lb11);
                                td1.Controls.Add(lb12);
                                td2.Controls.Add(lb13);

                                // The update flag exists only on the right row and starts at "0".
                                Label lb14 = new Label();
                                lb14.ID = string.Format("genrtabdatavarupdate_{0}_{1}", admintype, row);
                                lb14.Style.Add("display", "none");
                                lb14.Text = "0";
                                td2.Controls.Add(lb14);

                                tr.Cells.Add(td1);
                                tr2.Cells.Add(td2);

                                TableCell td3 = new TableCell();
                                TableCell td4 = new TableCell();

                                td3.ID = string.Format("genltabdatacell_{0}_{1}_{2}",admintype,row,2);
                                td4.ID = string.Format("genrtabdatacell_{0}_{1}_{2}",admintype,row,2);

                                // A null name shows as "Unknown" in both lists.
                                if (!dbR1.IsDBNull(1))
                                {
                                    td3.Text = dbR1.GetString(1);
                                    td4.Text = td3.Text;
                                }
                                else
                                {
                                    td3.Text = "Unknown";
                                    td4.Text = td3.Text;
                                }
                                td3.Width = Unit.Percentage(94.62915601023018);
                                td3.EnableViewState = false;
                                tr.Cells.Add(td3);
                                // Type 4 right rows get a 29.16% name column, two 20.46% dropdown
                                // columns and a last dropdown column with no width; the left row
                                // keeps its two columns.
                                if (admintype != 4)
                                {
                                    td4.Width = Unit.Percentage(94.62915601023018); 
                                    tr2.Cells.Add(td4);
                                }
                                else
                                    {
                                    td4.Width = Unit.Percentage(29.156010230179028);
                                    td4.CssClass = "tablerightcriteria2";
                                    tr2.Cells.Add(td4); 

                                    TableCell tdd6 = new TableCell();
                                    tdd6.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, row, 3);
                                    tdd6.Width = Unit.Percentage(20.460358056265985);
                                    tdd6.CssClass = "tablerightcriteria3";
                                    // The first dropdown offers value "0" plus values 2 to 10,
                                    // with text built from get_tekst strings. Its onchange calls
                                    // the client dropchange with admintype, row and column 3.
                                    DropDownList dropd6 = new DropDownList();
                                    dropd6.ID = string.Format("genrtabdatadrop_{0}_{1}_{2}", admintype, row, 3);
                                    dropd6.Attributes.Add("onchange", String.Format("return dropchange({0},{1},{2})", admintype, row, 3));

                                    ListItem lid6 = new ListItem();
                                    lid6.Text = get_tekst(314);
                                    lid6.Value = "0";
                                    dropd6.Items.Add(lid6);
                                    for (int kk = 2; kk <= 10; kk++)
                                    {
                                        ListItem lidk = new ListItem();
                                        lidk.Text = get_tekst(315) + String.Format(" {0} ", kk) + get_tekst(316);
                                        lidk.Value = Convert.ToString(kk);
                                        dropd6.Items.Add(lidk);
                                    }
                                    if (!dbR1.IsDBNull(4))
                                        dropd6.SelectedValue = dbR1.GetInt32(4) % 100/2 == 1 ? "0" : Convert.ToString(dbR1.GetInt32(4) % 100/2);

                                    tdd6.Controls.Add(dropd6);
                                    tr2.Cells.Add(tdd6);

                                    TableCell tdd7 = new TableCell();
                                    tdd7.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, row, 4);
                                    tdd7.Width = Unit.Percentage(20.460358056265985);
                                    tdd7.CssClass = "tablerightcriteria4";
                                    DropDownList dropd7 = new DropDownList();
                                    dropd7.ID = string.Format("genrtabdatadrop_{0}_{1}_{2}", admintype, row, 4);
                                    dropd7.Attributes.Add("onchange", String.Format("return dropchange({0},{1},{2})", admintype, row, 4));

                                    // The second dropdown's values run 1, 2, 3, 4, then 0, so
                                    // index and value differ, and the switch below selects by
                                    // index.
                                    ListItem lid7 = new ListItem();
                                    lid7.Text = get_tekst(318); lid7.Value = "1";
                                    dropd7.Items.Add(lid7);
                                    ListItem li71 = new ListItem();
                                    li71.Text = get_tekst(319) + " 6 " + get_tekst(321); li71.Value = "2";
                                    dropd7.Items.Add(li71);
                                    ListItem li72 = new ListItem();
                                    li72.Text = get_tekst(319) + " 30 " + get_tekst(321); li72.Value = "3";
                                    dropd7.Items.Add(li72);
                                    ListItem li73 = new ListItem();
                                    li73.Text = get_tekst(319) + " 60 " + get_tekst(321); li73.Value = "4";
                                    dropd7.Items.Add(li73);
                                    ListItem lid7w = new ListItem();
                                    lid7w.Text = get_tekst(314); lid7w.Value = "0";
                                    dropd7.Items.Add(lid7w);

                                if (!dbR1.IsDBNull(4))
                                        switch (dbR1.GetInt32(4) / 100)
                                        {
                                            case 0:
                                            case 5:
                                                dropd7.SelectedIndex = 4;
                                                break;
                                            case 1:
                                                dropd7.SelectedIndex = 0;
                                                break;
                                            case 2:
                                                dropd7.SelectedIndex = 1;
                                                break;
                                            case 3:
                                                dropd7.SelectedIndex = 2;
                                                break;
                                            case 4:
                                                dropd7.SelectedIndex = 3;
                                                break;
                                            default:
                                                break;
                                        }
                                    else
                                        dropd7.SelectedIndex = 0;
                                    TableCell tdd8 = new TableCell();
                                    tdd8.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, row, 5);
                                    tdd8.CssClass = "tablerightcriteria5";
                                    // The third dropdown buckets priority (column 5): 5 selects
                                    // "5", 1 to 4 select "3", above 5 selects "7", and 0 selects
                                    // "0". A priority of 0 also disables the other two dropdowns.
                                    // A negative priority matches no bucket, so the first item
                                    // stays selected and the other two are enabled. A null
                                    // priority leaves all three at their defaults.
                                    DropDownList dropd8 = new DropDownList();
                                    dropd8.EnableViewState = true;
                                    dropd8.ID = string.Format("genrtabdatadrop_{0}_{1}_{2}", admintype, row, 5);
                                    dropd8.Attributes.Add("onchange", String.Format("return dropchange({0},{1},{2})", admintype, row, 5));

                                    ListItem lid8 = new ListItem();
                                    lid8.Text = get_tekst(310); lid8.Value = "5";
                                    dropd8.Items.Add(lid8);
                                    ListItem li81 = new ListItem();
                                    li81.Text = get_tekst(311); li81.Value = "3";
                                    dropd8.Items.Add(li81);
                                    ListItem li82 = new ListItem();
                                    li82.Text = get_tekst(312); li82.Value = "7"; 
                                    dropd8.Items.Add(li82);
                                    ListItem li83 = new ListItem();
                                    li83.Text = get_tekst(313); li83.Value = "0";
                                    dropd8.Items.Add(li83);
                                    if (!dbR1.IsDBNull(5))
                                    {
                                        int priority = dbR1.GetInt32(5);
                                        if (priority == 5) dropd8.SelectedIndex = 0;
                                        if ( priority > 0 && priority < 5) dropd8.SelectedIndex = 1;
                                        if ( priority > 5) dropd8.SelectedIndex = 2;
                                        if (priority == 0) dropd8.SelectedIndex = 3;
                                        if (priority == 0)
                                        {
                                            dropd6.Enabled = false;
                                            dropd7.Enabled = false;
                                        }
                                        else
                                        {
                                            dropd6.Enabled = true;
                                            dropd7.Enabled = true;
                                        }
                                    }

                                    tdd6.Controls.Add(dropd6);
                                    tr2.Cells.Add(tdd6);
                                    tdd7.Controls.Add(dropd7);
                                    tr2.Cells.Add(tdd7);
                                    tdd8.Controls.Add(dropd8);
                                    tr2.Cells.Add(tdd8);
                                }

                                // Row IDs share admintype and row, so the left and right rows of a
                                // pair can be found from each other.
                                tr.ID = string.Format("genltabdatarow_{0}_{1}", admintype, row);
                                tr2.ID = string.Format("genrtabdatarow_{0}_{1}", admintype, row);

                                // Exactly one row of the pair is visible: unassigned users show on
                                // the left, assigned users on the right.
                                if (!isassigned)
                                    tr2.Style.Add("display", "none");
                                else
                                    tr.Style.Add("display", "none");

                                curtableft.Rows.Add(tr);
                                curtabright.Rows.Add(tr2);
                            }
                            row++;
                        }
                        while (dbR1.Read());
                    }
                    dbR1.Close();
                }
            }

            // After all users, each table gets a hidden trailer row numbered one past the last
            // reader row. Its single cell spans 5 columns for type 4, otherwise 2, to cover the
            // full width. The right trailer has class Dragizone and centred italic text from
            // get_tekst(494).
            TableRow tr3 = new TableRow();
            tr3.ID = string.Format("genltabdatarow_{0}_{1}", admintype, row);
            curtableft.Rows.Add(tr3);

            TableRow tr4 = new TableRow();
            tr4.ID = string.Format("genrtabdatarow_{0}_{1}", admintype, row);
            tr4.CssClass = "Dragizone";
            TableCell td31 = new TableCell();
            TableCell td32 = new TableCell();

            td31.CssClass = "cellinfo";
            td32.CssClass = "cellinfo";

            td31.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, row, 1);
            td32.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, row, 1);

            if (admintype == 4)
            {
                td31.ColumnSpan = 5;
                td32.ColumnSpan = 5;
            }
            else
            {
                td31.ColumnSpan = 2;
                td32.ColumnSpan = 2;
            }
          
            Label lb20 = new Label();
            lb20.ID = string.Format("genrtabpasterow_{0}_{1}", admintype, row);
            lb20.Text = get_tekst(494);
            lb20.Style.Add("font-style","italic");
            td32.Controls.Add(lb20);
            td32.Style.Add("text-align", "center");

            tr3.Cells.Add(td31);
            tr4.Cells.Add(td32);

            tr3.Style.Add("display", "none");
            tr4.Cells.Add(td32);
            tr4.Style.Add("display", "none");

            curtableft.Rows.Add(tr3);
            curtabright.Rows.Add(tr4);
        }
        catch (Exception ex)
        {
            // Any failure here (connection, cast, a bad SelectedValue) is logged and swallowed.
            // User rows already added remain, and the trailer rows may be missing.
            VGglobal.global_log_to_file("admin", string.Format("Error in fill_doublepanel_with_users   error {0}", ex.Message), 1041, 0);
        }
    }

    /// <summary>
    /// Change handler for a queue dropdown. It calls savequeueuserwizard, stores the new selection
    /// in hiddenrecordsubid, and for list type 1 shows or hides each row pair by membership in the
    /// selected queue. It then always starts Timer1.
    /// </summary>
    private void genqueuechanged(object sender, EventArgs e)
    {
  		VGglobal.global_log_to_file("admin", string.Format("GENQUEUECHANGED called" ), 333, 4);
        List<int> memberids = new List<int>();

        try
        {
            DropDownList sen = (DropDownList)sender;
            VGglobal.global_log_to_file("admin", string.Format("genqueuechanged selected value = {0} sender = {1} ", sen.SelectedValue, sen.ID), 333, 4);

            // The list type is the single character at index 5 of the sender ID, so only one-digit
            // types work here. A non-digit there throws and lands in the catch, and Timer1 still
            // starts afterwards.
            int paneltype = Convert.ToInt32(sen.ID.Substring(5, 1)); 
			// savequeueuserwizard receives the list type and runs before hiddenrecordsubid is
			// overwritten with the newly selected queue id.
			savequeueuserwizard(paneltype);
			hiddenrecordsubid.Text = sen.SelectedValue;
			VGglobal.global_log_to_file ("admin", string.Format ("paneltype == {0}", paneltype), 88, 4);
            // Only list type 1 re-evaluates rows; other types stop after the save and the
            // hidden-field update.
            if (paneltype == 1)
            {
                string connectionString1 = VGglobal.get_registry_generalconnectionstring("admin");
                string query1;

                using (SqlConnection dbConn1 = new SqlConnection(connectionString1))
                {
                    dbConn1.Open();

                    // The parameterised query loads the member user ids of the selected queue into
                    // memberids, skipping nulls.
                    query1 = "select userid from  dbo.svg_ta_queuemembers where queuenameid = @queuenameid";

                    using (SqlCommand dbCmd1 = new SqlCommand(query1, dbConn1))
                    {
                        dbCmd1.CommandType = CommandType.Text;
                        dbCmd1.Parameters.AddWithValue("@queuenameid", sen.SelectedValue);
                        SqlDataReader dbR1 = dbCmd1.ExecuteReader();

                        if (dbR1.Read())
                        {
                            do
                            {
                                if (!dbR1.IsDBNull(0))
                                    memberids.Add(dbR1.GetInt32(0));
                            }
                            while (dbR1.Read());
                        }
                        dbR1.Close();
                    }
                }
                string controlname = string.Format("gentab0_{0}", paneltype);
                Table tb = (Table)this.Page.FindControl(controlname);
                if (tb != null)
                {
                    // The row count of gentab0_{paneltype} is the loop bound, and controls are
                    // looked up by number 1..maxrow. cleanup_vars receives the same bound and runs
                    // before the loop.
                    int maxrow = tb.Rows.Count;

                    cleanup_vars(paneltype, maxrow);
                                        
                    for (int i = 1; i <= maxrow; i++)
                    {
                        bool isused = false;
                        // The user id in TextBox genrecid2_{type}_{i} is matched against memberids
                        // by linear search. A missing or empty box leaves isused false, and
                        // non-numeric text throws, which ends the loop through the catch.
                        controlname = string.Format("genrecid2_{0}_{1}", paneltype, i);
                        TextBox txb = (TextBox)this.Page.FindControl(controlname);
                        if (txb != null)
                        {
                            if (txb.Text.Length > 0)
                            {
                                int ri = Convert.ToInt32(txb.Text);
                                for (int num = 0; num < memberids.Count; num++)
                                    if (ri == memberids[num])
                                    {
                                        isused = true;
                                        break;
                                    }
                            }
                        }

                        // genrow0 is shown for non-members and genrow1 for members; a missing row
                        // is logged and the loop goes on.
                        controlname = string.Format("genrow{0}_{1}_{2}", 0, paneltype, i);
                        string controlname2 = string.Format("genrow{0}_{1}_{2}", 1, paneltype, i);

                        TableRow tr = (TableRow)this.Page.FindControl(controlname);
                        TableRow tr2 = (TableRow)this.Page.FindControl(controlname2);

                        if (tr != null)
                            if (!isused)
                                tr.Style.Add("display", "table-row");
                            else
                                tr.Style.Add("display", "none");
                        else
                            VGglobal.global_log_to_file("admin", string.Format("id {0} not found", controlname), 99, 0);
                        
                        if (tr2 != null)
                            if (!isused)
                                tr2.Style.Add("display", "none");
                            else
                                tr2.Style.Add("display", "table-row");
                        else
                            VGglobal.global_log_to_file("admin", string.Format("id {0} not found", controlname2), 100, 0);

                        // Both checkboxes mirror membership in the selected queue; a missing box
                        // is logged.
                        controlname = string.Format("genassigned{0}_{1}", paneltype, i);
                        controlname2 = string.Format("genassignedvis{0}_{1}", paneltype, i);

                        CheckBox cb = (CheckBox)this.Page.FindControl(controlname);
                        CheckBox cb2 = (CheckBox)this.Page.FindControl(controlname2);
                        if (cb != null)
                            cb.Checked = isused;
                        else
                            VGglobal.global_log_to_file("admin", string.Format("id {0} not found", controlname), 99, 0);
                       
                        if (cb2 != null)
                            cb2.Checked = isused;
                        else
                            VGglobal.global_log_to_file("admin", string.Format("id {0} not found", controlname2), 100, 0);
                    }
                }
                else
                    VGglobal.global_log_to_file("admin", string.Format("id {0} not found", controlname), 100, 0);
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in genqueuechanged   error {0}", ex.Message), 1041, 0);
        }

        // This runs after the try/catch, so Timer1 fires after 100 ms whether or not the update
        // succeeded.
        Timer1.Interval = 100;
        Timer1.Enabled = true;

    }
    /// <summary>
    /// Change handler for a group dropdown. It marks with the gensel2 checkboxes the rows whose
    /// user is not in the selected group, then calls show_genrows.
    /// </summary>
    private void gengroupschanged(object sender, EventArgs e)
    {
        List<int> memberids = new List<int>();

        try
        {
            DropDownList sen = (DropDownList)sender;

            VGglobal.global_log_to_file("admin", string.Format("gengroupschanged changed selected value = {0} sender = {1} ",  sen.SelectedValue, sen.ID), 333, 4);
            // The list type is everything after the first eight characters of the sender ID, so it
            // can have several digits; for example, a suffix of "11" gives 11. SelectedValue must
            // parse as an int, otherwise the catch logs and nothing changes.
            int paneltype = Convert.ToInt32(sen.ID.Substring(8));
            int group = Convert.ToInt32(sen.SelectedValue);
            VGglobal.global_log_to_file("admin", string.Format("paneltype = {0}", paneltype), 88, 4);
            // Only types 1, 4 and 11 react; all other types are ignored.
            switch (paneltype)
            {
                case 1:
                case 4:
                case 11:
                    {
                        string connectionString1;
                        string query1;
                        // A group of 0 or below skips the query, and every row then counts as in
                        // the group, so all gensel2 boxes end up unchecked.
                        if (group > 0)
                        {
                            connectionString1 = VGglobal.get_registry_generalconnectionstring("admin");

                            using (SqlConnection dbConn1 = new SqlConnection(connectionString1))
                            {
                                dbConn1.Open();

                                // The group members' ids are compared below with genrecid1, the
                                // first id, not with genrecid2 as genqueuechanged does.
                                query1 = "select swyxuserid from  dbo.svg_ta_swyxgroupmembers where swyxgroupid = @swyxgroupid";
 
                                using (SqlCommand dbCmd1 = new SqlCommand(query1, dbConn1))
                                {
                                    dbCmd1.CommandType = CommandType.Text;
                                    dbCmd1.Parameters.AddWithValue("@swyxgroupid", group);
                                    SqlDataReader dbR1 = dbCmd1.ExecuteReader();

                                    if (dbR1.Read())
                                    {
                                        do
                                        {
                                            if (!dbR1.IsDBNull(0))
                                                memberids.Add(dbR1.GetInt32(0));
                                        }
                                        while (dbR1.Read());
                                    }
                                    dbR1.Close();
                                }
                            }
                        }
                        

                        string controlname = string.Format("gentab0_{0}", paneltype);
                        Table tb = (Table)this.Page.FindControl(controlname);
                        if (tb != null)
                        {
                            VGglobal.global_log_to_file("admin", string.Format("tab {0} found", controlname), 88, 4);
                            int maxrow = tb.Rows.Count;

                            for (int i = 1; i <= maxrow; i++)
                            {
                                bool isused;
                                if (group > 0)
                                {
                                    isused = false;
                                    // A missing genrecid1 box is logged and the row counts as not
                                    // in the group, so its checkbox becomes checked.
                                    controlname = string.Format("genrecid1_{0}_{1}", paneltype, i);
                                    TextBox txb = (TextBox)this.Page.FindControl(controlname);
                                    if (txb != null)
                                    {
                                        if (txb.Text.Length > 0)
                                        {
                                            int ri = Convert.ToInt32(txb.Text);
                                            for (int num = 0; num < memberids.Count; num++)
                                                if (ri == memberids[num])
                                                {
                                                    isused = true;
                                                    break;
                                                }
                                        }
                                    }
                                    else
                                        VGglobal.global_log_to_file("admin", string.Format("id {0} not found", controlname), 299, 0);
                                }
                                else
                                    isused = true;

                                // gensel2 is the inverse of membership. For example, if group 3
                                // holds ids 7 and 9, rows with genrecid1 7 or 9 are unchecked and
                                // all other rows are checked.
                                controlname = string.Format("gensel2_{0}_{1}", paneltype, i);

                                CheckBox cb = (CheckBox)this.Page.FindControl(controlname);
                                if (cb != null)
                                    cb.Checked = !isused;
                                else
                                    VGglobal.global_log_to_file("admin", string.Format("id {0} not found", controlname), 299, 0);
                            }
                        // show_genrows(0, paneltype) runs only when the table was found, after
                        // every checkbox has been set.
                        show_genrows(0, paneltype);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", string.Format("Error in gengroupschanged   error {0}", ex.Message), 1041, 0);
        }
    }
}
