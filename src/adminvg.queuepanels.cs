/*
 * Builds the paired drag-and-drop lists on the admin page. For a selected agent, report, wallboard
 * or queue, it reads every active queue or call category from the database. For each record it
 * adds one row to a left table and a twin row to a right table. Whether the record is already
 * linked to the selected item decides which twin is visible, while the other gets display:none, so
 * each record is always present in both tables. Hidden labels inside each row carry the record id
 * and paired state flags, and every control ID is built from the list type and a running row
 * counter, so both twins of a record share one suffix. Agent rows also get three selectors decoded
 * from stored integers, each table ends with a hidden trailing row, and a small helper appends
 * HTML line breaks to a panel.
 */
using System;
using System.Text;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.DirectoryServices;
using System.Net.NetworkInformation;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Reads all active queues, joined to the link table chosen by admintype through scalar
    /// subqueries on curselitem, and appends one twin row per queue to each table in query order.
    /// It finishes with a hidden trailing pair. Any exception is logged and swallowed, so the
    /// tables keep whatever rows were added before the failure and the trailing pair is then
    /// missing.
    /// </summary>
    void fill_doublepanel_with_queues(Table curtableft, Table curtabright, int admintype, int curselitem)
    {
        string sql = string.Empty;
        // Row counter used in every control ID. It advances for each fetched record, including
        // ones skipped for a null id, so ID numbers can have gaps. After the loop it is the index
        // given to the trailing pair.
        int i = 1;
        try
        {
            string conn_string = VGglobal.get_registry_generalconnectionstring("admin");

            // The using block disposes the connection even when reading throws, before control
            // reaches the catch below.
            using (SqlConnection connection = new SqlConnection(conn_string))
            {
                connection.Open();

                // Only 3, 6 and 9 set a query. Any other admintype leaves sql empty, ExecuteReader
                // then throws, and the catch logs it with no rows added, not even the trailing
                // pair. For type 3, column 2 is null when curselitem is not a member of the queue;
                // columns 3 and 4 come from the mode and priority subqueries. Each subquery must
                // match at most one row per queue and user, or SQL Server rejects it at run time
                // and the whole list is lost.
                if (admintype == 3)
                    sql = string.Format("select dbo.svg_ta_queuenames.queuenameid, dbo.svg_ta_queuenames.queuename, (select dbo.svg_ta_queuemembers.userid from  dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.queuenameid = dbo.svg_ta_queuenames.queuenameid and dbo.svg_ta_queuemembers.userid = {0} ), (select dbo.svg_ta_queuemembers.mode from  dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.queuenameid = dbo.svg_ta_queuenames.queuenameid and dbo.svg_ta_queuemembers.userid = {0} ), (select dbo.svg_ta_queuemembers.priority from  dbo.svg_ta_queuemembers where dbo.svg_ta_queuemembers.queuenameid = dbo.svg_ta_queuenames.queuenameid and dbo.svg_ta_queuemembers.userid = {0} ) from dbo.svg_ta_queuenames where svg_ta_queuenames.active = 1 order by dbo.svg_ta_queuenames.queuename", curselitem);

                // For reports, column 2 is the linked queue id, null when the queue is not on
                // report curselitem; that null test alone sorts the record into the left or right
                // list.
                if (admintype == 6)
                    sql = string.Format("select dbo.svg_ta_queuenames.queuenameid, dbo.svg_ta_queuenames.queuename, (select dbo.svg_ta_reportqueues.queuenameid from  dbo.svg_ta_reportqueues where dbo.svg_ta_reportqueues.queuenameid = dbo.svg_ta_queuenames.queuenameid and dbo.svg_ta_reportqueues.reportid = {0} ) from dbo.svg_ta_queuenames where svg_ta_queuenames.active = 1 order by dbo.svg_ta_queuenames.queuename", curselitem);

                // Wallboards add the link's sequence and sort by it first. SQL Server puts nulls
                // first in ascending order, so unassigned queues come first alphabetically,
                // followed by assigned ones in stored sequence with name as tie-break.
                if (admintype == 9)
                    sql = string.Format("select dbo.svg_ta_queuenames.queuenameid, dbo.svg_ta_queuenames.queuename, (select dbo.svg_ta_wallboardqueues.queuenameid from  dbo.svg_ta_wallboardqueues where dbo.svg_ta_wallboardqueues.queuenameid = dbo.svg_ta_queuenames.queuenameid and dbo.svg_ta_wallboardqueues.wallboardid = {0} ),  (select dbo.svg_ta_wallboardqueues.sequence from  dbo.svg_ta_wallboardqueues where dbo.svg_ta_wallboardqueues.queuenameid = dbo.svg_ta_queuenames.queuenameid and dbo.svg_ta_wallboardqueues.wallboardid = {0} ) as sequence from dbo.svg_ta_queuenames where svg_ta_queuenames.active = 1 order by sequence , dbo.svg_ta_queuenames.queuename", curselitem);

                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    command.CommandType = CommandType.Text;
                    SqlDataReader reader = command.ExecuteReader();

                    // One Read before the do-while lets an empty result skip the loop entirely;
                    // the trailing pair is still added below, with index 1.
                    if (reader.Read())
                    {
                        do
                        {
                            // A null id produces no rows, but i is still incremented at the end of
                            // the loop body.
                            if (!reader.IsDBNull(0))
                            {
                                // True when the record is already linked to curselitem; it decides
                                // which twin is hidden and which flags each twin gets.
                                bool islinked = false;

                                TableRow tabrowleft;
                                TableRow tabrowright;
                                tabrowleft = new TableRow();
                                // Both twins carry the same drag attributes and call the page's
                                // client handlers with the browser event.
                                tabrowleft.Attributes.Add("draggable", "true");
                                tabrowleft.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                tabrowleft.Attributes.Add("ondragend", "dragend_handler(event)");

                                tabrowright = new TableRow();
                                tabrowright.Attributes.Add("draggable", "true");
                                tabrowright.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                tabrowright.Attributes.Add("ondragend", "dragend_handler(event)");

                                TableCell tabcellleft_1;
                                TableCell tabcellright_1;
                                tabcellleft_1 = new TableCell();
                                tabcellright_1 = new TableCell();
                                tabcellleft_1.CssClass = "cellinfo";
                                tabcellright_1.CssClass = "cellinfo , tablerightcriteria1u";
                                // Cell, checkbox and label IDs share the suffix admintype_i, with
                                // prefix genl for the left table and genr for the right, plus a
                                // column number for cells. For example, record 4 in an agent list
                                // gets cells genltabdatacell_3_4_1 and genrtabdatacell_3_4_1.
                                tabcellleft_1.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, i, 1);
                                tabcellright_1.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, i, 1);

                                CheckBox lcheckdat = new CheckBox();
                                CheckBox rcheckdat = new CheckBox();
                                lcheckdat.ID = string.Format("genltabdatacheck_{0}_{1}", admintype, i);
                                rcheckdat.ID = string.Format("genrtabdatacheck_{0}_{1}", admintype, i);
                                // This width and the 94.629…% of the left name cell add up to 100%
                                // of the row.
                                tabcellleft_1.Width = new Unit(5.370843989769821, UnitType.Percentage);
                                tabcellleft_1.Controls.Add(lcheckdat);
                                tabcellright_1.Controls.Add(rcheckdat);

                                Label labeltabvarsearch_1;
                                Label labeltabvarsearch_2;
                                Label labeltabvargroup_1;
                                Label labeltabvaractive;
                                Label labeltabvarid1, labeltabvarid2, labeltabvarid3, labeltabvarid4;
                                Label labeltabvarupdate;
                                Label labeltabvarnew;
                                Label labeltabvarvisible;
                                labeltabvarsearch_1 = new Label();
                                labeltabvarsearch_1.ID = string.Format("genltabdatavarsearch_{0}_{1}", admintype, i);
                                labeltabvarsearch_1.Style.Add("display", "none");
                                // Search and group flags start at 1 on every row, whatever the
                                // link state.
                                labeltabvarsearch_1.Text = "1";
                                // Search, group and id labels have view state turned off, so their
                                // text comes from this build alone and is not restored from view
                                // state on postback.
                                labeltabvarsearch_1.EnableViewState = false;
                                tabcellleft_1.Controls.Add(labeltabvarsearch_1);
                                labeltabvarsearch_2 = new Label();
                                labeltabvarsearch_2.ID = string.Format("genrtabdatavarsearch_{0}_{1}", admintype, i);
                                labeltabvarsearch_2.Style.Add("display", "none");
                                labeltabvarsearch_2.Text = "1"; 
                                labeltabvarsearch_2.EnableViewState = false;
                                tabcellright_1.Controls.Add(labeltabvarsearch_2);

                                labeltabvargroup_1 = new Label();
                                labeltabvargroup_1.ID = string.Format("genltabdatavargroup_{0}_{1}", admintype, i);
                                labeltabvargroup_1.Style.Add("display", "none");
                                labeltabvargroup_1.Text = "1";
                                labeltabvargroup_1.EnableViewState = false;
                                tabcellleft_1.Controls.Add(labeltabvargroup_1);

                                labeltabvarid1 = new Label();
                                labeltabvarid1.ID = string.Format("genltabdatavarid1_{0}_{1}", admintype, i);
                                labeltabvarid1.Style.Add("display", "none");
                                // The id from column 0 is copied into four labels, two per twin,
                                // so either visible row carries it. GetInt32 requires column 0 to
                                // be an int.
                                labeltabvarid1.Text = Convert.ToString(reader.GetInt32(0));
                                labeltabvarid1.EnableViewState = false;
                                tabcellleft_1.Controls.Add(labeltabvarid1);

                                labeltabvarid2 = new Label();
                                labeltabvarid2.ID = string.Format("genltabdatavarid2_{0}_{1}", admintype, i);
                                labeltabvarid2.Style.Add("display", "none");
                                labeltabvarid2.Text = labeltabvarid1.Text;
                                labeltabvarid2.EnableViewState = false;
                                tabcellleft_1.Controls.Add(labeltabvarid2);

                                labeltabvarid3 = new Label();
                                labeltabvarid3.ID = string.Format("genrtabdatavarid1_{0}_{1}", admintype, i);
                                labeltabvarid3.Style.Add("display", "none");
                                labeltabvarid3.Text = labeltabvarid1.Text;
                                labeltabvarid3.EnableViewState = false;
                                tabcellright_1.Controls.Add(labeltabvarid3);

                                labeltabvarid4 = new Label();
                                labeltabvarid4.ID = string.Format("genrtabdatavarid2_{0}_{1}", admintype, i);
                                labeltabvarid4.Style.Add("display", "none");
                                labeltabvarid4.Text = labeltabvarid2.Text;
                                labeltabvarid4.EnableViewState = false;
                                tabcellright_1.Controls.Add(labeltabvarid4);

                                // The active, visible and new flags are created empty and set in
                                // the branch below, which runs before they are added to the cells.
                                labeltabvaractive = new Label();
                                labeltabvaractive.ID = string.Format("genltabdatavaractive_{0}_{1}", admintype, i);
                                labeltabvaractive.Style.Add("display", "none");
                                labeltabvaractive.Text = "";

                                Label labeltabvaractive2 = new Label();
                                labeltabvaractive2.ID = string.Format("genrtabdatavaractive_{0}_{1}", admintype, i);
                                labeltabvaractive2.Style.Add("display", "none");
                                labeltabvaractive2.Text = "";

                                labeltabvarvisible = new Label();
                                labeltabvarvisible.ID = string.Format("genltabdatavarvisible_{0}_{1}", admintype, i);
                                labeltabvarvisible.Style.Add("display", "none");
                                labeltabvarvisible.Text = "";

                                Label labeltabvarvisible2 = new Label();
                                labeltabvarvisible2.ID = string.Format("genrtabdatavarvisible_{0}_{1}", admintype, i);
                                labeltabvarvisible2.Style.Add("display", "none");
                                labeltabvarvisible2.Text = "";

                                Label labeltabvarnew2;
                                labeltabvarnew = new Label();
                                labeltabvarnew.ID = string.Format("genltabdatavarnew_{0}_{1}", admintype, i);
                                labeltabvarnew.Style.Add("display", "none");
                                labeltabvarnew.Text = "";

                                labeltabvarnew2 = new Label();
                                labeltabvarnew2.ID = string.Format("genrtabdatavarnew_{0}_{1}", admintype, i);
                                labeltabvarnew2.Style.Add("display", "none");
                                labeltabvarnew2.Text = "";

                                tabrowleft.Cells.Add(tabcellleft_1);
                                tabrowright.Cells.Add(tabcellright_1);

                                // A null column 2 means no link: the left twin is marked active
                                // and visible, the right one new, and the record starts in the
                                // left list. A non-null value gives the mirrored flags. Each pair
                                // is always complementary; for example, active is 1 on the left
                                // and 0 on the right for an unlinked queue.
                                if (reader.IsDBNull(2))
                                {
                                    islinked = false;
                                    labeltabvaractive.Text = "1";
                                    labeltabvaractive2.Text = "0";
                                    labeltabvarvisible.Text = "1";
                                    labeltabvarvisible2.Text = "0";
                                    labeltabvarnew.Text = "0";
                                    labeltabvarnew2.Text = "1";
                                }
                                else
                                {
                                    islinked = true;
                                    labeltabvaractive.Text = "0";
                                    labeltabvaractive2.Text = "1";
                                    labeltabvarvisible.Text = "0";
                                    labeltabvarvisible2.Text = "1";
                                    labeltabvarnew.Text = "1";
                                    labeltabvarnew2.Text = "0";
                                }

                                tabcellleft_1.Controls.Add(labeltabvaractive);
                                tabcellright_1.Controls.Add(labeltabvaractive2);
                                tabcellleft_1.Controls.Add(labeltabvarvisible);
                                tabcellright_1.Controls.Add(labeltabvarvisible2);
                                tabcellleft_1.Controls.Add(labeltabvarnew);
                                tabcellright_1.Controls.Add(labeltabvarnew2);

                                // Exists only on the right twin and always starts at 0.
                                labeltabvarupdate = new Label();
                                labeltabvarupdate.ID = string.Format("genrtabdatavarupdate_{0}_{1}", admintype, i);
                                labeltabvarupdate.Style.Add("display", "none");
                                labeltabvarupdate.Text = "0";
                                tabcellright_1.Controls.Add(labeltabvarupdate);

                                TableCell tabcellleft_2 = new TableCell();
                                TableCell tabcellright_2 = new TableCell();
                                tabcellleft_2.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, i, 2);
                                tabcellright_2.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, i, 2);

                                // Column 1 is the display name; a null name shows as the literal
                                // text Unknown on both sides.
                                if (!reader.IsDBNull(1))
                                {
                                    tabcellleft_2.Text = reader.GetString(1);
                                    tabcellright_2.Text = reader.GetString(1);
                                }
                                else
                                {
                                    tabcellleft_2.Text = "Unknown";
                                    tabcellright_2.Text = "Unknown";
                                }

                                tabcellleft_2.Width = new Unit(94.62915601023018, UnitType.Percentage);
                                tabrowleft.Cells.Add(tabcellleft_2);

                                tabcellright_2.CssClass = "tablerightcriteria2u";
                                tabrowright.Cells.Add(tabcellright_2);

                                // Only agent lists get three extra right-hand cells, numbered 3 to
                                // 5. That makes these rows five cells wide, which the trailing
                                // pair's ColumnSpan of 5 matches.
                                if (admintype == 3)
                                {
                                    TableCell tabcellright_3 = new TableCell();
                                    tabcellright_3.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, i, 3);
                                    tabcellright_3.CssClass = "tablerightcriteria3u";
                                    DropDownList dropdown1 = new DropDownList();
                                    dropdown1.ID = string.Format("genrtabdatadrop_{0}_{1}_{2}", admintype, i, 3);
                                    // Each selector's onchange passes admintype, the row index and
                                    // the column number, the same three numbers that end its ID,
                                    // so the script can locate the control.
                                    dropdown1.Attributes.Add("onchange", string.Format("return dropchange({0},{1},{2})", admintype, i, 3));
                                    ListItem listitem1 = new ListItem();
                                    listitem1.Text = get_tekst(314);
                                    listitem1.Value = "0";
                                    dropdown1.Items.Add(listitem1);
                                    // Values 2 to 10 follow the value-0 item, each text showing
                                    // its number between two texts; no item has value 1.
                                    for (int k = 2; k <= 10; k++)
                                    {
                                        ListItem listitemloop = new ListItem();
                                        listitemloop.Text = get_tekst(315) + string.Format(" {0} ", k) + get_tekst(316);
                                        listitemloop.Value = Convert.ToString(k);
                                        dropdown1.Items.Add(listitemloop);
                                    }
                                    // Decodes column 3 by taking its last two digits and halving
                                    // them with integer division; a result of 1 maps to value 0.
                                    // For example, 206 gives 6/2 = 3, 102 gives 2/2 = 1 and
                                    // therefore 0, and 120 gives 10. Last two digits from 0 to 21
                                    // land on listed values. When column 3 is null nothing is set
                                    // and the first item, value 0, shows.
                                    if (!reader.IsDBNull(3))
                                        dropdown1.SelectedValue = reader.GetInt32(3) % 100 / 2 == 1 ? "0" : Convert.ToString(reader.GetInt32(3) % 100 / 2);

                                    TableCell tabcellright_4 = new TableCell();
                                    tabcellright_4.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, i, 4);
                                    tabcellright_4.CssClass = "tablerightcriteria4u";
                                    DropDownList dropdown2 = new DropDownList();
                                    dropdown2.ID = string.Format("genrtabdatadrop_{0}_{1}_{2}", admintype, i, 4);
                                    dropdown2.Attributes.Add("onchange", string.Format("return dropchange({0},{1},{2})", admintype, i, 4));
                                    ListItem listitem2 = new ListItem();
                                    // Item order is values 1, 2, 3, 4, 0, so the SelectedIndex
                                    // chosen below differs from the value. The middle three texts
                                    // embed 6, 30 and 60.
                                    listitem2.Text = get_tekst(318);
                                    listitem2.Value = "1";
                                    dropdown2.Items.Add(listitem2);
                                    ListItem listitem3 = new ListItem();
                                    listitem3.Text = get_tekst(319) + " 6 " + get_tekst(321);
                                    listitem3.Value = "2";
                                    dropdown2.Items.Add(listitem3);
                                    ListItem listitem4 = new ListItem();
                                    listitem4.Text = get_tekst(319) + " 30 " + get_tekst(321);
                                    listitem4.Value = "3";
                                    dropdown2.Items.Add(listitem4);
                                    ListItem listitem5 = new ListItem();
                                    listitem5.Text = get_tekst(319) + " 60 " + get_tekst(321);
                                    listitem5.Value = "4";
                                    dropdown2.Items.Add(listitem5);
                                    ListItem listitem6 = new ListItem();
                                    listitem6.Text = get_tekst(314);
                                    listitem6.Value = "0";
                                    dropdown2.Items.Add(listitem6);
                                    // The hundreds of column 3 pick the item. 1, and any value not
                                    // listed including negatives, selects index 0 (value 1); 2, 3
                                    // and 4 select indexes 1 to 3 (values 2 to 4); 0 and 5 select
                                    // index 4 (value 0). For example, 206 gives 2 and value 2,
                                    // while 56 gives 0 and value 0. A null column 3 leaves the
                                    // first item, value 1, shown.
                                    if (!reader.IsDBNull(3))
                                        switch (reader.GetInt32(3) / 100)
                                        {
                                            default:
                                                dropdown2.SelectedIndex = 0;
                                                break;
                                            case 1:
                                                dropdown2.SelectedIndex = 0;
                                                break;
                                            case 2:
                                                dropdown2.SelectedIndex = 1;
                                                break;
                                            case 3:
                                                dropdown2.SelectedIndex = 2;
                                                break;
                                            case 4:
                                                dropdown2.SelectedIndex = 3;
                                                break;
                                            case 0:
                                                dropdown2.SelectedIndex = 4;
                                                break;
                                            case 5:
                                                dropdown2.SelectedIndex = 4;
                                                break;
                                        }

                                    TableCell tabcellright_5 = new TableCell();
                                    tabcellright_5.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, i, 5);
                                    tabcellright_5.CssClass = "tablerightcriteria5u";
                                    DropDownList dropdown3 = new DropDownList();
                                    dropdown3.ID = string.Format("genrtabdatadrop_{0}_{1}_{2}", admintype, i, 5);
                                    dropdown3.Attributes.Add("onchange", string.Format("return dropchange({0},{1},{2})", admintype, i, 5));
                                    ListItem listitem7 = new ListItem();
                                    listitem7.Text = get_tekst(310);
                                    // Item values in order are 5, 3, 7 and 0; the decoding below
                                    // selects by index, not by value.
                                    listitem7.Value = "5";
                                    dropdown3.Items.Add(listitem7);
                                    ListItem listitem8 = new ListItem();
                                    listitem8.Text = get_tekst(311);
                                    listitem8.Value = "3";
                                    dropdown3.Items.Add(listitem8);
                                    ListItem listitem9 = new ListItem();
                                    listitem9.Text = get_tekst(312);
                                    listitem9.Value = "7";
                                    dropdown3.Items.Add(listitem9);
                                    ListItem listitem10 = new ListItem();
                                    listitem10.Text = get_tekst(313);
                                    listitem10.Value = "0";
                                    dropdown3.Items.Add(listitem10);
                                    // Column 4 is matched by range, not exact value: 5 gives index
                                    // 0 (value 5), 1 to 4 give index 1 (value 3), above 5 gives
                                    // index 2 (value 7), and 0 gives index 3 (value 0). Negative
                                    // or null values select nothing, so the first item shows.
                                    if (!reader.IsDBNull(4))
                                    {
                                        int priority = reader.GetInt32(4);
                                        if (priority == 5)
                                            dropdown3.SelectedIndex = 0;
                                        if (priority > 0 && priority < 5)
                                            dropdown3.SelectedIndex = 1;
                                        if (priority > 5)
                                            dropdown3.SelectedIndex = 2;
                                        if (priority == 0)
                                            dropdown3.SelectedIndex = 3;

                                        // A column 4 of 0 renders the first two selectors
                                        // disabled. With any other number they are enabled, and a
                                        // null column 4 leaves them at their enabled default.
                                        if (priority == 0)
                                        {
                                            dropdown1.Enabled = false;
                                            dropdown2.Enabled = false;
                                        }
                                        else
                                        {
                                            dropdown1.Enabled = true;
                                            dropdown2.Enabled = true;
                                        }
                                    }

                                    // Cells are attached in the order 3, 4, 5 after the name cell,
                                    // so the column number in each ID matches its position in the
                                    // row.
                                    tabcellright_3.Controls.Add(dropdown1);
                                    tabrowright.Cells.Add(tabcellright_3);
                                    tabcellright_4.Controls.Add(dropdown2);
                                    tabrowright.Cells.Add(tabcellright_4);
                                    tabcellright_5.Controls.Add(dropdown3);
                                    tabrowright.Cells.Add(tabcellright_5);
                                }

                                // Row IDs are set last. The twin that does not belong to the
                                // record's current list gets display:none, so exactly one twin of
                                // each record is visible.
                                tabrowleft.ID = string.Format("genltabdatarow_{0}_{1}", admintype, i);
                                tabrowright.ID = string.Format("genrtabdatarow_{0}_{1}", admintype, i);
                                if (!islinked)
                                    tabrowright.Style.Add("display", "none");
                                else
                                    tabrowleft.Style.Add("display", "none");
                                // Adding to both tables in the same step keeps positions aligned:
                                // the nth row of each table is the same record.
                                curtableft.Rows.Add(tabrowleft);
                                curtabright.Rows.Add(tabrowright);

                            }
                            i++;
                        }
                        while (reader.Read());
                        reader.Close();
                    }
                }
            }

            //Achteraan en lege row toevoegen
            TableRow tabrowlast = new TableRow();
            // The trailing pair takes the next counter value, so its IDs continue the sequence.
            // For example, after records 1 to 12 it is index 13, and with an empty result it is
            // index 1.
            tabrowlast.ID = string.Format("genltabdatarow_{0}_{1}", admintype, i);
            curtableft.Rows.Add(tabrowlast);
            TableRow tabrowpaste = new TableRow();
            tabrowpaste.ID = string.Format("genrtabdatarow_{0}_{1}", admintype, i);
            // Only the right trailing row gets the Dragizone class and the centred italic text
            // get_tekst(494); the left one holds a single empty cell.
            tabrowpaste.CssClass = "Dragizone";

            TableCell tabcellpastel_1 = new TableCell();
            TableCell tabcellpaster_1 = new TableCell();
            tabcellpastel_1.CssClass = "cellinfo";
            tabcellpaster_1.CssClass = "cellinfo";
            tabcellpastel_1.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, i, 1);
            tabcellpaster_1.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, i, 1);
            // The single cell spans the full row: five cells for agent lists and two otherwise.
            if (admintype == 3)
            {
                tabcellpastel_1.ColumnSpan = 5;
                tabcellpaster_1.ColumnSpan = 5;
            }
            else
            {
                tabcellpastel_1.ColumnSpan = 2;
                tabcellpaster_1.ColumnSpan = 2;
            }
            Label labeltabpaste = new Label();
            labeltabpaste.ID = string.Format("genrtabpasterow_{0}_{1}", admintype, i);
            labeltabpaste.Text = get_tekst(494);
            labeltabpaste.Style.Add("font-style", "italic");
            tabcellpaster_1.Controls.Add(labeltabpaste);
            tabcellpaster_1.Style.Add("text-align", "center");
            tabrowlast.Cells.Add(tabcellpastel_1);
            tabrowpaste.Cells.Add(tabcellpaster_1);
            // Both trailing rows are rendered hidden; nothing in this method shows them.
            tabrowlast.Style.Add("display", "none");
            tabrowpaste.Cells.Add(tabcellpaster_1);
            tabrowpaste.Style.Add("display", "none");
            curtableft.Rows.Add(tabrowlast);
            curtabright.Rows.Add(tabrowpaste);

        }
        catch (Exception err)
        {
            // Only the message is logged. The exception is swallowed, so the page still renders
            // with whatever rows were already in the tables.
            VGglobal.global_log_to_file("admin", string.Format("Error in fill_doublepanel_with_queues   error {0}", err.Message), 1041, 0);
        }

    }

    /// <summary>
    /// Builds the same twin rows as the queue list, without selectors, for every active call
    /// category, linked through the queue category table to queue curselitem. admintype is used
    /// only in IDs and in the trailing pair's span. It logs its entry and the query text before
    /// running.
    /// </summary>
    void fill_doublepanel_with_callcategories(Table curtableft, Table curtabright, int admintype, int curselitem)
    {
        string sql = string.Empty;
        int i = 1;
        VGglobal.global_log_to_file("admin", "fill_doublepanel_with_callcategories", 1041, 4);
        try
        {
            string conn_string = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection connection = new SqlConnection(conn_string))
            {
                connection.Open();

                // Column 2 is the link's sequence, null for categories not attached to the queue.
                // Ordering is by sequence alone; SQL Server places the nulls first, and rows with
                // equal sequence, including all unattached ones, have no stated order among
                // themselves.
                sql = string.Format("select dbo.svg_ta_callcategories.callcategoryid, dbo.svg_ta_callcategories.name, (select dbo.svg_ta_queuecallcategories.sequence from  dbo.svg_ta_queuecallcategories where dbo.svg_ta_queuecallcategories.callcategoryid = dbo.svg_ta_callcategories.callcategoryid and dbo.svg_ta_queuecallcategories.queuenameid = {0} ) as [sequence] from dbo.svg_ta_callcategories where active = 1 order by [sequence]", curselitem);
                VGglobal.global_log_to_file("admin", sql, 104111, 4);

                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    command.CommandType = CommandType.Text;
                    SqlDataReader reader = command.ExecuteReader();

                    // An empty result adds no record rows but still adds the trailing pair with
                    // index 1.
                    if (reader.Read())
                    {
                        do
                        {
                            // A null id skips the record but still consumes a counter value.
                            if (!reader.IsDBNull(0))
                            {
                                bool islinked = false;

                                TableRow tabrowleft;
                                TableRow tabrowright;
                                tabrowleft = new TableRow();
                                tabrowleft.Attributes.Add("draggable", "true");
                                tabrowleft.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                tabrowleft.Attributes.Add("ondragend", "dragend_handler(event)");

                                tabrowright = new TableRow();
                                tabrowright.Attributes.Add("draggable", "true");
                                tabrowright.Attributes.Add("ondragstart", "dragstart_handler(event)");
                                tabrowright.Attributes.Add("ondragend", "dragend_handler(event)");

                                TableCell tabcellleft_1;
                                TableCell tabcellright_1;
                                tabcellleft_1 = new TableCell();
                                tabcellright_1 = new TableCell();
                                tabcellleft_1.CssClass = "cellinfo";
                                // Here the right checkbox cell gets the same 5.37…% width as the
                                // left one but no CSS class, while the left keeps class cellinfo.
                                tabcellright_1.Width = new Unit(5.370843989769821, UnitType.Percentage);
                                tabcellleft_1.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, i, 1);
                                tabcellright_1.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, i, 1);

                                CheckBox lcheckdat = new CheckBox();
                                CheckBox rcheckdat = new CheckBox();
                                lcheckdat.ID = string.Format("genltabdatacheck_{0}_{1}", admintype, i);
                                rcheckdat.ID = string.Format("genrtabdatacheck_{0}_{1}", admintype, i);
                                tabcellleft_1.Width = new Unit(5.370843989769821, UnitType.Percentage);
                                tabcellleft_1.Controls.Add(lcheckdat);
                                tabcellright_1.Controls.Add(rcheckdat);

                                Label labeltabvarsearch_1;
                                Label labeltabvarsearch_2;
                                Label labeltabvargroup_1;
                                Label labeltabvaractive;
                                Label labeltabvarid1, labeltabvarid2, labeltabvarid3, labeltabvarid4;
                                Label labeltabvarupdate;
                                Label labeltabvarnew;
                                Label labeltabvarvisible;
                                // The hidden labels follow the queue list's scheme exactly, so
                                // both lists expose identical IDs and flags per record, differing
                                // only in the admintype part.
                                labeltabvarsearch_1 = new Label();
                                labeltabvarsearch_1.ID = string.Format("genltabdatavarsearch_{0}_{1}", admintype, i);
                                labeltabvarsearch_1.Style.Add("display", "none");
                                labeltabvarsearch_1.Text = "1";
                                labeltabvarsearch_1.EnableViewState = false;
                                tabcellleft_1.Controls.Add(labeltabvarsearch_1);
                                labeltabvarsearch_2 = new Label();
                                labeltabvarsearch_2.ID = string.Format("genrtabdatavarsearch_{0}_{1}", admintype, i);
                                labeltabvarsearch_2.Style.Add("display", "none");
                                labeltabvarsearch_2.Text = "1";
                                labeltabvarsearch_2.EnableViewState = false;
                                tabcellright_1.Controls.Add(labeltabvarsearch_2);

                                labeltabvargroup_1 = new Label();
                                labeltabvargroup_1.ID = string.Format("genltabdatavargroup_{0}_{1}", admintype, i);
                                labeltabvargroup_1.Style.Add("display", "none");
                                labeltabvargroup_1.Text = "1";
                                labeltabvargroup_1.EnableViewState = false;
                                tabcellleft_1.Controls.Add(labeltabvargroup_1);

                                labeltabvarid1 = new Label();
                                labeltabvarid1.ID = string.Format("genltabdatavarid1_{0}_{1}", admintype, i);
                                labeltabvarid1.Style.Add("display", "none");
                                // The category id from column 0 goes into all four id labels;
                                // GetInt32 requires it to be an int.
                                labeltabvarid1.Text = Convert.ToString(reader.GetInt32(0));
                                labeltabvarid1.EnableViewState = false;
                                tabcellleft_1.Controls.Add(labeltabvarid1);

                                labeltabvarid2 = new Label();
                                labeltabvarid2.ID = string.Format("genltabdatavarid2_{0}_{1}", admintype, i);
                                labeltabvarid2.Style.Add("display", "none");
                                labeltabvarid2.Text = labeltabvarid1.Text;
                                labeltabvarid2.EnableViewState = false;
                                tabcellleft_1.Controls.Add(labeltabvarid2);

                                labeltabvarid3 = new Label();
                                labeltabvarid3.ID = string.Format("genrtabdatavarid1_{0}_{1}", admintype, i);
                                labeltabvarid3.Style.Add("display", "none");
                                labeltabvarid3.Text = labeltabvarid1.Text;
                                labeltabvarid3.EnableViewState = false;
                                tabcellright_1.Controls.Add(labeltabvarid3);

                                labeltabvarid4 = new Label();
                                labeltabvarid4.ID = string.Format("genrtabdatavarid2_{0}_{1}", admintype, i);
                                labeltabvarid4.Style.Add("display", "none");
                                labeltabvarid4.Text = labeltabvarid2.Text;
                                labeltabvarid4.EnableViewState = false;
                                tabcellright_1.Controls.Add(labeltabvarid4);

                                labeltabvaractive = new Label();
                                labeltabvaractive.ID = string.Format("genltabdatavaractive_{0}_{1}", admintype, i);
                                labeltabvaractive.Style.Add("display", "none");
                                labeltabvaractive.Text = "";

                                Label labeltabvaractive2 = new Label();
                                labeltabvaractive2.ID = string.Format("genrtabdatavaractive_{0}_{1}", admintype, i);
                                labeltabvaractive2.Style.Add("display", "none");
                                labeltabvaractive2.Text = "";

                                labeltabvarvisible = new Label();
                                labeltabvarvisible.ID = string.Format("genltabdatavarvisible_{0}_{1}", admintype, i);
                                labeltabvarvisible.Style.Add("display", "none");
                                labeltabvarvisible.Text = "";

                                Label labeltabvarvisible2 = new Label();
                                labeltabvarvisible2.ID = string.Format("genrtabdatavarvisible_{0}_{1}", admintype, i);
                                labeltabvarvisible2.Style.Add("display", "none");
                                labeltabvarvisible2.Text = "";

                                Label labeltabvarnew2;
                                labeltabvarnew = new Label();
                                labeltabvarnew.ID = string.Format("genltabdatavarnew_{0}_{1}", admintype, i);
                                labeltabvarnew.Style.Add("display", "none");
                                labeltabvarnew.Text = "";

                                labeltabvarnew2 = new Label();
                                labeltabvarnew2.ID = string.Format("genrtabdatavarnew_{0}_{1}", admintype, i);
                                labeltabvarnew2.Style.Add("display", "none");
                                labeltabvarnew2.Text = "";

                                tabrowleft.Cells.Add(tabcellleft_1);
                                tabrowright.Cells.Add(tabcellright_1);

                                // A non-null sequence means the category is attached to queue
                                // curselitem, so it starts in the right list; a null puts it in
                                // the left list. Flags mirror as in the queue list; for example,
                                // new is 0 on the left and 1 on the right for an unattached
                                // category.
                                if (reader.IsDBNull(2))
                                {
                                    islinked = false;
                                    labeltabvaractive.Text = "1";
                                    labeltabvaractive2.Text = "0";
                                    labeltabvarvisible.Text = "1";
                                    labeltabvarvisible2.Text = "0";
                                    labeltabvarnew.Text = "0";
                                    labeltabvarnew2.Text = "1";
                                }
                                else
                                {
                                    islinked = true;
                                    labeltabvaractive.Text = "0";
                                    labeltabvaractive2.Text = "1";
                                    labeltabvarvisible.Text = "0";
                                    labeltabvarvisible2.Text = "1";
                                    labeltabvarnew.Text = "1";
                                    labeltabvarnew2.Text = "0";
                                }

                                tabcellleft_1.Controls.Add(labeltabvaractive);
                                tabcellright_1.Controls.Add(labeltabvaractive2);
                                tabcellleft_1.Controls.Add(labeltabvarvisible);
                                tabcellright_1.Controls.Add(labeltabvarvisible2);
                                tabcellleft_1.Controls.Add(labeltabvarnew);
                                tabcellright_1.Controls.Add(labeltabvarnew2);

                                // Right-side-only update flag, always starting at 0 as in the
                                // queue list.
                                labeltabvarupdate = new Label();
                                labeltabvarupdate.ID = string.Format("genrtabdatavarupdate_{0}_{1}", admintype, i);
                                labeltabvarupdate.Style.Add("display", "none");
                                labeltabvarupdate.Text = "0";
                                tabcellright_1.Controls.Add(labeltabvarupdate);

                                TableCell tabcellleft_2 = new TableCell();
                                TableCell tabcellright_2 = new TableCell();
                                tabcellleft_2.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, i, 2);
                                tabcellright_2.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, i, 2);

                                // A null category name shows as Unknown on both sides.
                                if (!reader.IsDBNull(1))
                                {
                                    tabcellleft_2.Text = reader.GetString(1);
                                    tabcellright_2.Text = reader.GetString(1);
                                }
                                else
                                {
                                    tabcellleft_2.Text = "Unknown";
                                    tabcellright_2.Text = "Unknown";
                                }

                                tabcellleft_2.Width = new Unit(94.62915601023018, UnitType.Percentage);
                                tabrowleft.Cells.Add(tabcellleft_2);

                                tabcellright_2.CssClass = "tablerightcriteria2u";
                                tabrowright.Cells.Add(tabcellright_2);

                                // Both twins are always added; the one outside the category's
                                // current list gets display:none.
                                tabrowleft.ID = string.Format("genltabdatarow_{0}_{1}", admintype, i);
                                tabrowright.ID = string.Format("genrtabdatarow_{0}_{1}", admintype, i);
                                if (!islinked)
                                    tabrowright.Style.Add("display", "none");
                                else
                                    tabrowleft.Style.Add("display", "none");
                                // Same-step adds keep row n of both tables on the same category.
                                curtableft.Rows.Add(tabrowleft);
                                curtabright.Rows.Add(tabrowright);

                            }
                            // Counts every fetched row, even skipped ones, and ends at the
                            // trailing pair's index.
                            i++;
                        }
                        while (reader.Read());
                        reader.Close();
                    }
                }
            }

            //Achteraan en lege row toevoegen
            TableRow tabrowlast = new TableRow();
            // The trailing pair continues the counter; for example, 8 fetched categories give
            // index 9.
            tabrowlast.ID = string.Format("genltabdatarow_{0}_{1}", admintype, i);
            curtableft.Rows.Add(tabrowlast);
            TableRow tabrowpaste = new TableRow();
            tabrowpaste.ID = string.Format("genrtabdatarow_{0}_{1}", admintype, i);
            tabrowpaste.CssClass = "Dragizone";

            TableCell tabcellpastel_1 = new TableCell();
            TableCell tabcellpaster_1 = new TableCell();
            tabcellpastel_1.CssClass = "cellinfo";
            tabcellpaster_1.CssClass = "cellinfo";
            tabcellpastel_1.ID = string.Format("genltabdatacell_{0}_{1}_{2}", admintype, i, 1);
            tabcellpaster_1.ID = string.Format("genrtabdatacell_{0}_{1}_{2}", admintype, i, 1);
            // The span follows admintype alone: 5 when it is 3, otherwise 2; category rows
            // themselves have two cells.
            if (admintype == 3)
            {
                tabcellpastel_1.ColumnSpan = 5;
                tabcellpaster_1.ColumnSpan = 5;
            }
            else
            {
                tabcellpastel_1.ColumnSpan = 2;
                tabcellpaster_1.ColumnSpan = 2;
            }
            Label labeltabpaste = new Label();
            labeltabpaste.ID = string.Format("genrtabpasterow_{0}_{1}", admintype, i);
            labeltabpaste.Text = get_tekst(494);
            labeltabpaste.Style.Add("font-style", "italic");
            tabcellpaster_1.Controls.Add(labeltabpaste);
            tabcellpaster_1.Style.Add("text-align", "center");
            tabrowlast.Cells.Add(tabcellpastel_1);
            tabrowpaste.Cells.Add(tabcellpaster_1);
            // Both trailing rows start hidden, as in the queue list.
            tabrowlast.Style.Add("display", "none");
            tabrowpaste.Cells.Add(tabcellpaster_1);
            tabrowpaste.Style.Add("display", "none");
            curtableft.Rows.Add(tabrowlast);
            curtabright.Rows.Add(tabrowpaste);

        }
        catch (Exception err)
        {
            // Logged and swallowed like the queue list, leaving rows added so far in place and no
            // trailing pair.
            VGglobal.global_log_to_file("admin", string.Format("Error in fill_doublepanel_with_callcategories   error {0}", err.Message), 1041, 0);
        }

    }

    /// <summary>
    /// Appends one Literal holding number consecutive &lt;br /&gt; tags to the panel; for example,
    /// 3 gives &lt;br /&gt;&lt;br /&gt;&lt;br /&gt;. A negative number adds nothing, while 0 still
    /// adds a Literal with empty text.
    /// </summary>
    void add_breaks(Panel pan, int number)
    {
        string breaks = string.Empty;
        if (number < 0)
            return;
        int i;
        // Builds the markup by concatenating one tag per iteration.
        for (i = 0; i < number; i++)
            breaks = breaks + "<br />";

        Literal Literal1 = new Literal();
        Literal1.Text = breaks;
        // The Literal goes after the panel's existing controls, so the breaks render at its end.
        pan.Controls.Add(Literal1);

    }

}
