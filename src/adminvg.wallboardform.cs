/*
 * Builds the whole server-side form for creating or editing a wallboard inside the panel it is
 * given. When recordid is positive, the saved wallboard row is loaded first. One configuration
 * query fills locals that preset the name, display name, type, access, language, design and
 * refresh fields, plus six overall metric thresholds. A second query lists every queue with any
 * per-queue thresholds and adds a block of the same six thresholds for each active queue. Every
 * editable threshold box calls a client script on key-up, and two startup scripts run once on page
 * load. Any exception is logged with the last progress marker and leaves the form partly built.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Appends controls to panadmincontenttop in display order, so the order of the Controls.Add
    /// calls is the on-screen order. A recordid above zero means edit mode: saved values are preset
    /// and the edit heading is shown. Zero or below means create mode: every field is left empty or
    /// at its first list item, even though both queries still run. Keep control IDs stable, because
    /// dynamically added controls get their posted values back only when they are rebuilt with the
    /// same IDs on the next request.
    /// </summary>
    private void create_edit_wallboard(Panel panadmincontenttop, int recordid)
    {
        // Progress marker, reassigned as the work advances, and the only location detail the outer
        // catch writes to the log. For example, a failure while reading the display name or design
        // column logs 1002, because 1002 is set after the name is read and before those two.
        int pos = 100;
        // Width in pixels of the three disabled coloured boxes that follow each threshold input.
        int num_width = 65;
        // Width in pixels of each editable threshold input and of the refresh box.
        int num_width_mini = 40;

        // Saved values start at defaults (empty strings for the names, 0 for the numbers), which
        // stay in place when no row is found or a column is NULL.
        string wallname = string.Empty;
        string displayname = string.Empty;
        int desvalue = 0, lanvalue = 0, refrvalue = 0;

        // The six overall thresholds. A stored -9999 leaves the matching box empty, while a NULL
        // column leaves 0 here and the box then shows 0.
        int waitingvalue = 0, agentsbusyvalue = 0, agentsaviavalue = 0;
        int avgwaitingvalue = 0, serlevelvalue = 0, missedvalue = 0;

        // Type and access preset their dropdowns, so each must equal one of the list values 0, 1
        // or 2.
        int wallboardtype = 0;
        int authorization = 0;

        // Pixel width shared by every field label, so the inputs after the labels start at the
        // same horizontal position.
        int labwidth = 150;

        // Writes a start entry to the admin log before any database work begins.
        VGglobal.global_log_to_file("admin", "Create edit wallboard() starting", 9234, 4);

        if (get_language() == 0) labwidth = 140;
        else labwidth = 140; 

        

        try
        {
            // The same connection string serves both the configuration query and the queue query
            // further down.
            string connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            string sqlQuery1;
            SqlDataReader myReader;



            // The using block closes the connection before any control is built, so all saved
            // values are already in locals by then.
            using (SqlConnection con1 = new SqlConnection(connectionstring))
            {
                con1.Open();

                // The column order here fixes the ordinals read below: 0 name, 1 display name, 2
                // design, 3 language, 4 refresh seconds, 5 to 10 the six thresholds, 11 type, 12
                // authorisation. Reordering the SELECT list means renumbering every Get call.
                sqlQuery1 = string.Format("SELECT [wallboardname], [displayname] ,[design],[language],[refreshinseconds],[waiting_parameter] ," +
                                    "[agentsbusy_parameter],[agentsavailable_parameter],[avgwaitingtime_parameter] ,[servicelevel_parameter] ,[missed_parameter], " +
                                    "[wallboardtype] , [authorisation] " +
                        "FROM [dbo].[svg_ta_wallboardconfigurations] where [wallboardid] = {0}", recordid);

                using (SqlCommand scmd1 = new SqlCommand(sqlQuery1, con1))
                {

                    // Marker 1034 covers command setup and execution, and 2000 covers the first
                    // read.
                    pos = 1034;
                    scmd1.CommandType = CommandType.Text;
                    myReader = scmd1.ExecuteReader();
                    pos = 2000;


                    // At most one row is read. When no row matches, as for a new wallboard, every
                    // local keeps its default.
                    if (myReader.Read())
                    {
                        // Each column is tested for NULL first because GetString and GetInt32
                        // throw on a NULL value. They also throw InvalidCastException if the
                        // column type differs, for example a bigint column, and that lands in the
                        // outer catch with the current marker.
                        if (!myReader.IsDBNull(0)) wallname = myReader.GetString(0);
                        pos = 1002;
                        if (!myReader.IsDBNull(1)) displayname = myReader.GetString(1);
                        if (!myReader.IsDBNull(2)) desvalue = myReader.GetInt32(2);
                        pos = 1009;
                        if (!myReader.IsDBNull(3)) lanvalue = myReader.GetInt32(3);
                        pos = 1003;
                        if (!myReader.IsDBNull(4)) refrvalue = myReader.GetInt32(4);

                        if (!myReader.IsDBNull(5)) waitingvalue = myReader.GetInt32(5);
                        if (!myReader.IsDBNull(6)) agentsbusyvalue = myReader.GetInt32(6);
                        if (!myReader.IsDBNull(7)) agentsaviavalue = myReader.GetInt32(7);
                        pos = 1007;
                        if (!myReader.IsDBNull(8)) avgwaitingvalue = myReader.GetInt32(8);
                        pos = 1008;
                        if (!myReader.IsDBNull(9)) serlevelvalue = myReader.GetInt32(9);
                        pos = 4009;
                        if (!myReader.IsDBNull(10)) missedvalue = myReader.GetInt32(10);
                        // Markers 7777 and 8888 bracket the type and authorisation reads, so a
                        // logged value narrows a failure to those last columns.
                        pos = 7777;
                        if (!myReader.IsDBNull(11)) wallboardtype = myReader.GetInt32(11);

                        pos = 8888;
                        if (!myReader.IsDBNull(12)) authorization = myReader.GetInt32(12);
                        pos = 9999;
                        pos = 1010;
                        pos = 1012;


                    }

                    // Only the reader is closed here; the connection closes when its using block
                    // ends.
                    myReader.Close();

                }

            }
            // In edit mode, the string from get_tekst(367) has its [Name] placeholder replaced by
            // the wallboard name. The name is HTML-encoded because Label text is written to the
            // page unencoded. In create mode, get_tekst(368) is used as it is.
            Label titlelab = new Label();
            if (recordid>0)
                titlelab.Text = string.Format("<h1>{0}</h1>", get_tekst(367).Replace("[Name]", HttpUtility.HtmlEncode(wallname)));
            else
                titlelab.Text = string.Format("<h1>{0}</h1>", get_tekst(368));
            titlelab.ID = "lab10008";
            // With view state off, the heading text comes only from this build and is set afresh
            // on every request.
            titlelab.EnableViewState = false;
            panadmincontenttop.Controls.Add(titlelab);

            add_breaks(panadmincontenttop, 2);

            Label aboutwall = new Label();

            // The introductory text also follows the mode: get_tekst(370) when editing,
            // get_tekst(369) when creating.
            if (recordid > 0)
                aboutwall.Text = get_tekst(370);
            else
                aboutwall.Text = get_tekst(369);

            aboutwall.ID = "lab10009";
            aboutwall.EnableViewState = false;
            panadmincontenttop.Controls.Add(aboutwall);

            add_breaks(panadmincontenttop, 2);

            // Name row: the label is labwidth wide and the text box is offset 32px, a pattern
            // every field row below repeats.
            Label labname = new Label();

            labname.Text = get_tekst(371);

            labname.ID = "lab511";
            labname.Width = labwidth;
            labname.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

            panadmincontenttop.Controls.Add(labname);

            TextBox txtname = new TextBox();
            txtname.ID = "namewallboard";

            // Name boxes are 200px wide, wider than the 150px dropdowns and the 40px numeric
            // inputs.
            txtname.Width = 200;
            txtname.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txtname.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            // TextBox encodes its value when rendering, so the raw name is assigned here, unlike
            // the encoded heading.
            if (recordid > 0) txtname.Text = wallname;

            panadmincontenttop.Controls.Add(txtname);

            Label labname2 = new Label();

            labname2.Text = get_tekst(372);

            labname2.ID = "lab5111";
            labname2.Width = labwidth;
            labname2.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            // No break comes before this label, so the 117px left margin keeps the display-name
            // field on the same line as the name box.
            labname2.Style.Add(HtmlTextWriterStyle.MarginLeft, "117px");

            panadmincontenttop.Controls.Add(labname2);

            TextBox txtname2 = new TextBox();
            txtname2.ID = "displayname";

            txtname2.Width = 200;
            txtname2.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txtname2.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            if (recordid > 0) txtname2.Text = displayname;

            panadmincontenttop.Controls.Add(txtname2);

            add_breaks(panadmincontenttop, 1);

            // Row label for the type dropdown, taken from get_tekst(430).
            Label laballbcast = new Label();

            laballbcast.Text = get_tekst(430);

            laballbcast.ID = "lab2252";
            laballbcast.Width = labwidth;
            laballbcast.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

            panadmincontenttop.Controls.Add(laballbcast);

            // Wallboard type list with values 0, 1 and 2. Changing it calls the client function
            // make_formulae_visible(0,1), the same function the page calls on load with (1,0).
            DropDownList wallt = new DropDownList();
            wallt.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            wallt.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            wallt.ID = "wallboardtype";
            wallt.Width = 150;

            ListItem recrd = new ListItem();
            recrd.Text = get_tekst(431);
            recrd.Value = "0";
            wallt.Items.Add(recrd);
            ListItem recwlb = new ListItem();
            recwlb.Text = get_tekst(432);
            recwlb.Value = "1";
            wallt.Items.Add(recwlb);
            ListItem recwba = new ListItem();
            recwba.Text = get_tekst(495);
            recwba.Value = "2";
            wallt.Items.Add(recwba);

            wallt.Attributes.Add("onchange", string.Format("return make_formulae_visible(0,1);"));

            // SelectedValue must name an existing item. A stored type outside 0 to 2 makes the
            // setter throw ArgumentOutOfRangeException, which ends the build in the outer catch
            // with only the controls added so far. The access, language and design lists behave
            // the same way.
            if (recordid > 0)
                wallt.SelectedValue = Convert.ToString(wallboardtype);

            panadmincontenttop.Controls.Add(wallt);

            Label auth = new Label();

            auth.Text = get_tekst(433);

            auth.ID = "lab221511";
            auth.Width = labwidth;
            auth.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            // The 171px margin puts the access field beside the type dropdown on the same row.
            auth.Style.Add(HtmlTextWriterStyle.MarginLeft, "171px");

            panadmincontenttop.Controls.Add(auth);

            // Access list with values 0 to 2. Unlike the type list, it has no fixed width, so it
            // sizes to its longest text.
            DropDownList authl = new DropDownList();
            authl.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            authl.ID = "authorisation";

            ListItem me = new ListItem();
            me.Text = get_tekst(434);
            me.Value = "0";
            authl.Items.Add(me);
            ListItem med = new ListItem();
            med.Text = get_tekst(435);
            med.Value = "1";
            authl.Items.Add(med);
            ListItem everyone = new ListItem();
            everyone.Text = get_tekst(436);
            everyone.Value = "2";
            authl.Items.Add(everyone);


            if (recordid > 0)
                authl.SelectedValue = Convert.ToString(authorization);
            
            panadmincontenttop.Controls.Add(authl);

            add_breaks(panadmincontenttop, 1);

            // Language row begins on a new line after the single break above.
            Label lablanguage = new Label();

            lablanguage.Text = get_tekst(173);

            lablanguage.ID = "lab52";
            lablanguage.Width = labwidth;
            lablanguage.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

            panadmincontenttop.Controls.Add(lablanguage);

            // Language list with values 0 to 4, in the order of get_tekst ids 174 to 178. A stored
            // language above 4 has no matching item.
            DropDownList droplanguage = new DropDownList();
            droplanguage.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            droplanguage.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            droplanguage.ID = "language";
            droplanguage.Width = 150;

            ListItem len = new ListItem();
            len.Text = get_tekst(174);
            len.Value = "0";
            droplanguage.Items.Add(len);
            ListItem lde = new ListItem();
            lde.Text = get_tekst(175);
            lde.Value = "1";
            droplanguage.Items.Add(lde);
            ListItem ldk = new ListItem();
            ldk.Text = get_tekst(176);
            ldk.Value = "2";
            droplanguage.Items.Add(ldk);
            ListItem lno = new ListItem();
            lno.Text = get_tekst(177);
            lno.Value = "3";
            droplanguage.Items.Add(lno);
            ListItem lit = new ListItem();
            lit.Text = get_tekst(178);
            lit.Value = "4";
            droplanguage.Items.Add(lit);

            if (recordid > 0)
                droplanguage.SelectedValue = Convert.ToString(lanvalue);

            panadmincontenttop.Controls.Add(droplanguage);

            Label disl = new Label();

            disl.Text = get_tekst(373);

            disl.ID = "lab1511";
            disl.Width = labwidth;
            disl.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            disl.Style.Add(HtmlTextWriterStyle.MarginLeft, "171px");

            panadmincontenttop.Controls.Add(disl);

            // Design list with only values 0 and 1, so only those stored designs can be preset.
            DropDownList dropdesign = new DropDownList();
            dropdesign.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            dropdesign.ID = "design";
            dropdesign.Width = 150;

            ListItem option1 = new ListItem();
            option1.Text = get_tekst(374);
            option1.Value = "0";
            dropdesign.Items.Add(option1);
            ListItem option2 = new ListItem();
            option2.Text = get_tekst(375);
            option2.Value = "1";
            dropdesign.Items.Add(option2);

            if (recordid > 0)
                dropdesign.SelectedValue = Convert.ToString(desvalue);
            
            panadmincontenttop.Controls.Add(dropdesign);

            add_breaks(panadmincontenttop, 1);    



            // Refresh row: the label comes from get_tekst(376) and the input shares the narrow
            // numeric width.
            Label lab = new Label();

            lab.Text = get_tekst(376);

            lab.ID = "lab1512";
            lab.Width = labwidth;
            lab.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

            panadmincontenttop.Controls.Add(lab);

            TextBox txt = new TextBox();
            txt.ID = "refresh";
                     

            txt.Width = num_width_mini;
            txt.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            // In edit mode, the box shows the stored seconds, including 0 when the column was
            // NULL, because no -9999 test applies here.
            if (recordid > 0) txt.Text = Convert.ToString(refrvalue);
            
            panadmincontenttop.Controls.Add(txt);

            add_breaks(panadmincontenttop, 2);


            /////DESIGN

            Label labdesign = new Label();

            // Section heading for the overall thresholds. The same text, followed by a queue name,
            // heads each per-queue block later.
            labdesign.Text = get_tekst(377);

            labdesign.ID = "lab1513";
            labdesign.Width = labwidth;
            labdesign.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

            panadmincontenttop.Controls.Add(labdesign);

            add_breaks(panadmincontenttop, 2);


            Label labled = new Label();

            labled.Text = get_tekst(378);

            labled.ID = "lab1514";
            labled.Width = labwidth;
            labled.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

            panadmincontenttop.Controls.Add(labled);

            // Each metric row is one editable input followed by three disabled boxes bordered
            // green, orange and red. Their ids are the input's id plus gr, or and re. The disabled
            // boxes get no text on the server.
            TextBox txt1 = new TextBox();
            txt1.ID = "waiting";


            txt1.Width = num_width_mini;

            txt1.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt1.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            // Key-up passes the metric index to check_all_formulae: 0 waiting, 1 agents busy, 2
            // agents available, 3 average waiting, 4 service level, 5 missed. The per-queue rows
            // reuse the same indices.
            txt1.Attributes.Add("onkeyup", string.Format("return check_all_formulae(0);"));

            // Worked values: stored 30 shows 30, stored -9999 shows nothing, and in create mode
            // nothing is shown whatever the query returned.
            if (recordid > 0 && waitingvalue != -9999) txt1.Text = Convert.ToString(waitingvalue);
            panadmincontenttop.Controls.Add(txt1);

            TextBox txt2 = new TextBox();
            txt2.ID = "waitinggr";
            txt2.Width = num_width;
            txt2.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt2.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt2.BorderColor = System.Drawing.Color.Green;
            // A disabled input is rendered with the disabled attribute, so browsers leave it out
            // of the posted form values.
            txt2.Enabled = false;
            panadmincontenttop.Controls.Add(txt2);

            TextBox txt3 = new TextBox();
            txt3.ID = "waitingor";
            txt3.Width = num_width;
            txt3.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt3.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt3.BorderColor = System.Drawing.Color.Orange;
            txt3.Enabled = false;
            panadmincontenttop.Controls.Add(txt3);

            TextBox txt4 = new TextBox();
            txt4.ID = "waitingre";
            txt4.Width = num_width;
            txt4.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt4.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt4.BorderColor = System.Drawing.Color.Red;
            txt4.Enabled = false;
            panadmincontenttop.Controls.Add(txt4);

            // Opens span formex, which wraps the agents-busy row, the break and the
            // agents-available row, and is closed after the agav boxes. The opening and closing
            // literals must stay paired so the span encloses exactly these rows.
            var literal17 = new Literal();
            literal17.Text = "<span id=\"formex\">";
            panadmincontenttop.Controls.Add(literal17);

            Label labled2 = new Label();

            labled2.Text = get_tekst(379);

            labled2.ID = "lab1515";
            labled2.Width = labwidth;
            labled2.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            // No break precedes this label, so the 60px margin places the agents-busy row on the
            // same line as waiting.
            labled2.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");

            panadmincontenttop.Controls.Add(labled2);


            TextBox txt21 = new TextBox();
            txt21.ID = "agentsbusy";
            txt21.Width = num_width_mini;

            txt21.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt21.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            if (recordid > 0 && agentsbusyvalue != -9999) txt21.Text = Convert.ToString(agentsbusyvalue);
            txt21.Attributes.Add("onkeyup", string.Format("return check_all_formulae(1);"));
            panadmincontenttop.Controls.Add(txt21);

            TextBox txt22 = new TextBox();
            txt22.ID = "agentsbusygr";
            txt22.Width = num_width;
            txt22.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt22.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt22.BorderColor = System.Drawing.Color.Green;
            txt22.Enabled = false;
            panadmincontenttop.Controls.Add(txt22);

            TextBox txt23 = new TextBox();
            txt23.ID = "agentsbusyor";
            txt23.Width = num_width;
            txt23.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt23.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt23.BorderColor = System.Drawing.Color.Orange;
            txt23.Enabled = false;
            panadmincontenttop.Controls.Add(txt23);

            TextBox txt24 = new TextBox();
            txt24.ID = "agentsbusyre";
            txt24.Width = num_width;
            txt24.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt24.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt24.BorderColor = System.Drawing.Color.Red;
            txt24.Enabled = false;
            panadmincontenttop.Controls.Add(txt24);


            // This break is the only line break inside formex, so agents available starts a new
            // line within the span.
            add_breaks(panadmincontenttop, 1);

            Label labled3 = new Label();

            labled3.Text = get_tekst(380);

            labled3.ID = "lab1516";
            labled3.Width = labwidth;
            labled3.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

            panadmincontenttop.Controls.Add(labled3);

            TextBox txt31 = new TextBox();
            txt31.ID = "agav";
            

            txt31.Width = num_width_mini;

            txt31.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt31.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            // Agents available follows the same -9999 rule as the other thresholds and reports
            // index 2 on key-up.
            if (recordid > 0 && agentsaviavalue != -9999) txt31.Text = Convert.ToString(agentsaviavalue);
            txt31.Attributes.Add("onkeyup", string.Format("return check_all_formulae(2);"));

            panadmincontenttop.Controls.Add(txt31);

            TextBox txt32 = new TextBox();
            txt32.ID = "agavgr";
            txt32.Width = num_width;
            txt32.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt32.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt32.BorderColor = System.Drawing.Color.Green;
            txt32.Enabled = false;
            panadmincontenttop.Controls.Add(txt32);

            TextBox txt33 = new TextBox();
            txt33.ID = "agavor";
            txt33.Width = num_width;
            txt33.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt33.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt33.BorderColor = System.Drawing.Color.Orange;
            txt33.Enabled = false;
            panadmincontenttop.Controls.Add(txt33);

            TextBox txt34 = new TextBox();
            txt34.ID = "agavre";
            txt34.Width = num_width;
            txt34.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt34.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt34.BorderColor = System.Drawing.Color.Red;
            txt34.Enabled = false;
            panadmincontenttop.Controls.Add(txt34);

            // Closes formex after the agav boxes.
            var literal15 = new Literal();
            literal15.Text = "</span>";
            panadmincontenttop.Controls.Add(literal15);

            // Opens span formex21 around the average-waiting row and the break after it. The 60px
            // label margin keeps that row on the same line as agents available.
            var literal16 = new Literal();
            literal16.Text = "<span id=\"formex21\">";
            panadmincontenttop.Controls.Add(literal16);


            Label labled5 = new Label();

            labled5.Text = get_tekst(381);

            labled5.ID = "lab1517";
            labled5.Width = labwidth;
            labled5.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            labled5.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");

            panadmincontenttop.Controls.Add(labled5);

            TextBox txt41 = new TextBox();
            txt41.ID = "avwa";
            

            txt41.Width = num_width_mini;

            txt41.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt41.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            // Average waiting reports index 3 and is left empty for a stored -9999.
            if (recordid > 0 && avgwaitingvalue != -9999)  txt41.Text = Convert.ToString(avgwaitingvalue);
            txt41.Attributes.Add("onkeyup", string.Format("return check_all_formulae(3);"));

            panadmincontenttop.Controls.Add(txt41);

            TextBox txt42 = new TextBox();
            txt42.ID = "avwagr";
            txt42.Width = num_width;
            txt42.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt42.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt42.BorderColor = System.Drawing.Color.Green;
            txt42.Enabled = false;
            panadmincontenttop.Controls.Add(txt42);

            TextBox txt43 = new TextBox();
            txt43.ID = "avwaor";
            txt43.Width = num_width;
            txt43.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt43.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt43.BorderColor = System.Drawing.Color.Orange;
            txt43.Enabled = false;
            panadmincontenttop.Controls.Add(txt43);

            TextBox txt44 = new TextBox();
            txt44.ID = "avware";
            txt44.Width = num_width;
            txt44.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt44.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt44.BorderColor = System.Drawing.Color.Red;
            txt44.Enabled = false;
            panadmincontenttop.Controls.Add(txt44);

            add_breaks(panadmincontenttop, 1);

            // Closing formex21 after the break puts the break inside the span, so the row after it
            // starts on its own line.
            var literal18 = new Literal();
            literal18.Text = "</span>";
            panadmincontenttop.Controls.Add(literal18);

            Label labled7 = new Label();

            labled7.Text = get_tekst(382);

            labled7.ID = "lab1518";
            labled7.Width = labwidth;
            labled7.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

            panadmincontenttop.Controls.Add(labled7);

            // The service-level row starts a new line outside any span.
            TextBox txt51 = new TextBox();
            txt51.ID = "sele";
            

            txt51.Width = num_width_mini;

            txt51.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt51.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            // Service level reports index 4 and is left empty for a stored -9999.
            if (recordid > 0 && serlevelvalue != -9999) txt51.Text = Convert.ToString(serlevelvalue);
            txt51.Attributes.Add("onkeyup", string.Format("return check_all_formulae(4);"));

            panadmincontenttop.Controls.Add(txt51);

            TextBox txt52 = new TextBox();
            txt52.ID = "selegr";
            txt52.Width = num_width;
            txt52.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt52.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt52.BorderColor = System.Drawing.Color.Green;
            txt52.Enabled = false;
            panadmincontenttop.Controls.Add(txt52);

            TextBox txt53 = new TextBox();
            txt53.ID = "seleor";
            txt53.Width = num_width;
            txt53.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt53.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt53.BorderColor = System.Drawing.Color.Orange;
            txt53.Enabled = false;
            panadmincontenttop.Controls.Add(txt53);

            TextBox txt54 = new TextBox();
            txt54.ID = "selere";
            txt54.Width = num_width;
            txt54.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt54.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt54.BorderColor = System.Drawing.Color.Red;
            txt54.Enabled = false;
            panadmincontenttop.Controls.Add(txt54);


            // Opens span formex22 around the missed row and its trailing break. The missed row
            // sits beside service level.
            var literal19 = new Literal();
            literal19.Text = "<span id=\"formex22\">";
            panadmincontenttop.Controls.Add(literal19);

            Label labled9 = new Label();

            labled9.Text = get_tekst(383);

            labled9.ID = "lab1519";
            labled9.Width = labwidth;
            labled9.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            labled9.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");

            panadmincontenttop.Controls.Add(labled9);

            TextBox txt61 = new TextBox();
            txt61.ID = "missed";
            

            txt61.Width = num_width_mini;

            txt61.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt61.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            // Missed reports index 5 and is left empty for a stored -9999.
            if (recordid> 0 && missedvalue != -9999) txt61.Text = Convert.ToString(missedvalue);
            txt61.Attributes.Add("onkeyup", string.Format("return check_all_formulae(5);"));

            panadmincontenttop.Controls.Add(txt61);

            TextBox txt62 = new TextBox();
            txt62.ID = "missedgr";
            txt62.Width = num_width;
            txt62.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt62.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt62.BorderColor = System.Drawing.Color.Green;
            txt62.Enabled = false;
            panadmincontenttop.Controls.Add(txt62);

            TextBox txt63 = new TextBox();
            txt63.ID = "missedor";
            txt63.Width = num_width;
            txt63.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt63.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt63.BorderColor = System.Drawing.Color.Orange;
            txt63.Enabled = false;
            panadmincontenttop.Controls.Add(txt63);

            TextBox txt64 = new TextBox();
            txt64.ID = "missedre";
            txt64.Width = num_width;
            txt64.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txt64.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            txt64.BorderColor = System.Drawing.Color.Red;
            txt64.Enabled = false;
            panadmincontenttop.Controls.Add(txt64);

            add_breaks(panadmincontenttop, 1);

            var literal20 = new Literal();
            // Closes formex22, which ends the overall threshold rows.
            literal20.Text = "</span>";
            panadmincontenttop.Controls.Add(literal20);

            add_breaks(panadmincontenttop, 3);

            // create_doublepanel is called twice with different first arguments. Only the second
            // panel sits inside the wallusersection div, so the markup around it must stay in this
            // order.
            create_doublepanel(panadmincontenttop, 9, recordid);

            var literal29 = new Literal();
            // Opens wallusersection, closed right after the second panel.
            literal29.Text = "<div ID=\"wallusersection\">";
            panadmincontenttop.Controls.Add(literal29);

            add_breaks(panadmincontenttop, 3);

            create_doublepanel(panadmincontenttop, 109, recordid);
            var literal30 = new Literal();
            literal30.Text = "</div>";
            panadmincontenttop.Controls.Add(literal30);


            // Marker for failures after the overall form. The queue section sets 1034 and 2000
            // again, the same values the configuration query used.
            pos = 10000;

            // Opens formulasection, which holds every per-queue block and is closed only after the
            // queue section, even when that section fails.
            var literal2 = new Literal();
            literal2.Text = "<div ID=\"formulasection\">";
            panadmincontenttop.Controls.Add(literal2);

            // Declared outside the loop, so a NULL queue id or name on a row keeps the previous
            // row's value.
            string queuename = string.Empty;
            int queue_id = 0;

            // A separate try means a failure in the queue section does not skip the closing div or
            // the startup scripts below.
            try
            {
                using (SqlConnection con = new SqlConnection(connectionstring))
                {
                    // A new connection is opened for the queue query, since the first one closed
                    // with its using block.
                    con.Open();

                    // The wallboardid test sits in the ON clause rather than a WHERE, so every
                    // queue in queuenames appears, with NULL thresholds when this wallboard has no
                    // row for it. Rows come sorted by queuename, which sets the order of the
                    // blocks on the page.
                    sqlQuery1 = string.Format("SELECT [svg_ta_queuenames].[queuenameid], [svg_ta_queuenames].[queuename], [svg_ta_wallboardqueues].[waiting_parameter], [svg_ta_wallboardqueues].[agentsbusy_parameter],[svg_ta_wallboardqueues].[agentsavailable_parameter],[svg_ta_wallboardqueues].[avgwaitingtime_parameter],[svg_ta_wallboardqueues].[servicelevel_parameter],[svg_ta_wallboardqueues].[missed_parameter] , [svg_ta_queuenames].[active] "   +
                        "FROM [dbo].[svg_ta_queuenames] left join [dbo].[svg_ta_wallboardqueues] on  [svg_ta_queuenames].[queuenameid] = [svg_ta_wallboardqueues].[queuenameid] and  [svg_ta_wallboardqueues].[wallboardid] = {0}   order by queuename", recordid);

                    using (SqlCommand cmd = new SqlCommand(sqlQuery1, con))
                    {
                        pos = 1034;

                        // Per-row thresholds, assigned on every shown row, with NULL mapped to
                        // -9999 so the same empty-box test as the overall fields applies.
                        int wpar, agsbpar, agavpar, aqwpar, slpar, mispar;
                        bool showit;

                        cmd.CommandType = CommandType.Text;
                        myReader = cmd.ExecuteReader();
                        pos = 2000;

                        // The first row is read before the do-while, so when the query returns no
                        // queues no block is emitted.
                        if (myReader.Read())
                        {
                            do
                            {
                                showit = true;

                                // Column 8 is the queue's active flag. Only an explicit false
                                // hides the queue; NULL or true shows it. A row with active false
                                // emits no controls at all.
                                if (!myReader.IsDBNull(8) && !myReader.GetBoolean(8)) showit = false;

                                if (showit)
                                {
                                    if (!myReader.IsDBNull(0)) queue_id = myReader.GetInt32(0);
                                    if (!myReader.IsDBNull(1)) queuename = myReader.GetString(1);
                                    // Worked case: a queue with no saved row for this wallboard
                                    // gets NULL in columns 2 to 7, so all six values become -9999
                                    // and its inputs render empty.
                                    if (!myReader.IsDBNull(2)) wpar = myReader.GetInt32(2); else wpar = -9999;
                                    if (!myReader.IsDBNull(3)) agsbpar = myReader.GetInt32(3); else agsbpar = -9999;
                                    if (!myReader.IsDBNull(4)) agavpar = myReader.GetInt32(4); else agavpar = -9999;
                                    if (!myReader.IsDBNull(5)) aqwpar = myReader.GetInt32(5); else aqwpar = -9999;
                                    if (!myReader.IsDBNull(6)) slpar = myReader.GetInt32(6); else slpar = -9999;
                                    if (!myReader.IsDBNull(7)) mispar = myReader.GetInt32(7); else mispar = -9999;


                                    var literalsub = new Literal();
                                    // Each queue block is a div whose id ends in the queue id, for
                                    // example formulasub_12 for queue 12. Every control inside
                                    // uses the same suffix, so ids differ between queues.
                                    literalsub.Text = string.Format("<div ID=\"formulasub_{0}\">", queue_id);
                                    panadmincontenttop.Controls.Add(literalsub);

                                    add_breaks(panadmincontenttop, 2);

                                    Label labdesignsub = new Label();

                                    // The queue name is HTML-encoded because it is appended to
                                    // label text that is rendered as raw HTML.
                                    labdesignsub.Text = get_tekst(377) + " (" + HttpUtility.HtmlEncode(queuename) + ")";

                                    // The overall heading uses lab1513, so the per-queue heading
                                    // id differs only by the underscore and queue-id suffix.
                                    labdesignsub.ID = "lab1513_" + Convert.ToString(queue_id);
                                    labdesignsub.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

                                    panadmincontenttop.Controls.Add(labdesignsub);

                                    add_breaks(panadmincontenttop, 2);


                                    Label labledsub = new Label();

                                    labledsub.Text = get_tekst(378);

                                    // The waiting label id is lab151_ plus the queue id, not
                                    // lab1514_ plus it, so code looking this label up must use
                                    // this form.
                                    labledsub.ID = "lab151_" + queue_id;
                                    labledsub.Width = labwidth;
                                    labledsub.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

                                    panadmincontenttop.Controls.Add(labledsub);

                                    TextBox txt1sub = new TextBox();
                                    txt1sub.ID = "waiting_" + queue_id;


                                    txt1sub.Width = num_width_mini;

                                    txt1sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt1sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

                                    // Per-queue inputs call check_all_subformulae with the same
                                    // metric index as the overall rows plus the queue id, for
                                    // example (0,12) for waiting on queue 12.
                                    txt1sub.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(0,{0});", queue_id));

                                    if (recordid > 0 && wpar != -9999) txt1sub.Text = Convert.ToString(wpar);
                                    panadmincontenttop.Controls.Add(txt1sub);

                                    TextBox txt2sub = new TextBox();
                                    txt2sub.ID = "waitinggr_" + queue_id;
                                    txt2sub.Width = num_width;
                                    txt2sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt2sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt2sub.BorderColor = System.Drawing.Color.Green;
                                    txt2sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt2sub);

                                    TextBox txt3sub = new TextBox();
                                    txt3sub.ID = "waitingor_" + queue_id;
                                    txt3sub.Width = num_width;
                                    txt3sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt3sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt3sub.BorderColor = System.Drawing.Color.Orange;
                                    txt3sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt3sub);

                                    TextBox txt4sub = new TextBox();
                                    txt4sub.ID = "waitingre_" + queue_id;
                                    txt4sub.Width = num_width;
                                    txt4sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt4sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt4sub.BorderColor = System.Drawing.Color.Red;
                                    txt4sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt4sub);

                                    // Here the agents-busy and agents-available rows are wrapped
                                    // in a div with class unseen, closed after the agav boxes, in
                                    // place of the overall formex span.
                                    var literal17sub = new Literal();
                                    literal17sub.Text = "<div class=\"unseen\">";
                                    panadmincontenttop.Controls.Add(literal17sub);

                                    Label labled2sub = new Label();

                                    labled2sub.Text = get_tekst(379);

                                    labled2sub.ID = "lab1515_" + queue_id;
                                    labled2sub.Width = labwidth;
                                    labled2sub.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                                    labled2sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");

                                    panadmincontenttop.Controls.Add(labled2sub);


                                    TextBox txt21sub = new TextBox();
                                    txt21sub.ID = "agentsbusy_" + queue_id;
                                    txt21sub.Width = num_width_mini;

                                    txt21sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt21sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

                                    // Agents busy for this queue is filled only in edit mode and
                                    // only when a value was stored.
                                    if (recordid > 0 && agsbpar != -9999) txt21sub.Text = Convert.ToString(agsbpar);
                                    txt21sub.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(1,{0});", queue_id));
                                    panadmincontenttop.Controls.Add(txt21sub);

                                    TextBox txt22sub = new TextBox();
                                    txt22sub.ID = "agentsbusygr_" + queue_id;
                                    txt22sub.Width = num_width;
                                    txt22sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt22sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt22sub.BorderColor = System.Drawing.Color.Green;
                                    txt22sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt22sub);

                                    TextBox txt23sub = new TextBox();
                                    txt23sub.ID = "agentsbusyor_" + queue_id;
                                    txt23sub.Width = num_width;
                                    txt23sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt23sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt23sub.BorderColor = System.Drawing.Color.Orange;
                                    txt23sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt23sub);

                                    TextBox txt24sub = new TextBox();
                                    txt24sub.ID = "agentsbusyre_" + queue_id;
                                    txt24sub.Width = num_width;
                                    txt24sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt24sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt24sub.BorderColor = System.Drawing.Color.Red;
                                    txt24sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt24sub);


                                    // Break between agents busy and agents available inside the
                                    // unseen div, matching the overall layout.
                                    add_breaks(panadmincontenttop, 1);

                                    Label labled3sub = new Label();

                                    labled3sub.Text = get_tekst(380);

                                    labled3sub.ID = "lab1516_" + queue_id;
                                    labled3sub.Width = labwidth;
                                    labled3sub.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

                                    panadmincontenttop.Controls.Add(labled3sub);

                                    TextBox txt31sub = new TextBox();
                                    txt31sub.ID = "agav_" + queue_id;


                                    txt31sub.Width = num_width_mini;

                                    txt31sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt31sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

                                    if (recordid > 0 && agavpar != -9999) txt31sub.Text = Convert.ToString(agavpar);
                                    txt31sub.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(2,{0});", queue_id));

                                    panadmincontenttop.Controls.Add(txt31sub);

                                    TextBox txt32sub = new TextBox();
                                    txt32sub.ID = "agavgr_" + queue_id;
                                    txt32sub.Width = num_width;
                                    txt32sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt32sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt32sub.BorderColor = System.Drawing.Color.Green;
                                    txt32sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt32sub);

                                    TextBox txt33sub = new TextBox();
                                    txt33sub.ID = "agavor_" + queue_id;
                                    txt33sub.Width = num_width;
                                    txt33sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt33sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt33sub.BorderColor = System.Drawing.Color.Orange;
                                    txt33sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt33sub);

                                    TextBox txt34sub = new TextBox();
                                    txt34sub.ID = "agavre_" + queue_id;
                                    txt34sub.Width = num_width;
                                    txt34sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt34sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt34sub.BorderColor = System.Drawing.Color.Red;
                                    txt34sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt34sub);

                                    // Closes the unseen div, so average waiting below is outside
                                    // it.
                                    var literal15sub = new Literal();
                                    literal15sub.Text = "</div>";
                                    panadmincontenttop.Controls.Add(literal15sub);



                                    // Average waiting keeps its 60px margin but has no span around
                                    // it here, so no per-queue id groups it.
                                    Label labled5sub = new Label();

                                    labled5sub.Text = get_tekst(381);

                                    labled5sub.ID = "lab1517_" + queue_id;
                                    labled5sub.Width = labwidth;
                                    labled5sub.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                                    labled5sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");

                                    panadmincontenttop.Controls.Add(labled5sub);

                                    TextBox txt41sub = new TextBox();
                                    txt41sub.ID = "avwa_" + queue_id;


                                    txt41sub.Width = num_width_mini;

                                    txt41sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt41sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

                                    if (recordid > 0 && aqwpar != -9999) txt41sub.Text = Convert.ToString(aqwpar);
                                    txt41sub.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(3,{0});", queue_id));

                                    panadmincontenttop.Controls.Add(txt41sub);

                                    TextBox txt42sub = new TextBox();
                                    txt42sub.ID = "avwagr_" + queue_id;
                                    txt42sub.Width = num_width;
                                    txt42sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt42sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt42sub.BorderColor = System.Drawing.Color.Green;
                                    txt42sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt42sub);

                                    TextBox txt43sub = new TextBox();
                                    txt43sub.ID = "avwaor_" + queue_id;
                                    txt43sub.Width = num_width;
                                    txt43sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt43sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt43sub.BorderColor = System.Drawing.Color.Orange;
                                    txt43sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt43sub);

                                    TextBox txt44sub = new TextBox();
                                    txt44sub.ID = "avware_" + queue_id;
                                    txt44sub.Width = num_width;
                                    txt44sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt44sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt44sub.BorderColor = System.Drawing.Color.Red;
                                    txt44sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt44sub);

                                    // Break after average waiting, so service level starts a new
                                    // line.
                                    add_breaks(panadmincontenttop, 1);
                                                                     


                                    Label labled7sub = new Label();

                                    labled7sub.Text = get_tekst(382);

                                    labled7sub.ID = "lab1518_" + queue_id;
                                    labled7sub.Width = labwidth;
                                    labled7sub.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");

                                    panadmincontenttop.Controls.Add(labled7sub);

                                    // The service-level input reports index 4 with the queue id,
                                    // like its overall counterpart.
                                    TextBox txt51sub = new TextBox();
                                    txt51sub.ID = "sele_" + queue_id;


                                    txt51sub.Width = num_width_mini;

                                    txt51sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt51sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

                                    if (recordid > 0 && slpar != -9999) txt51sub.Text = Convert.ToString(slpar);
                                    txt51sub.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(4,{0});", queue_id));

                                    panadmincontenttop.Controls.Add(txt51sub);

                                    TextBox txt52sub = new TextBox();
                                    txt52sub.ID = "selegr_" + queue_id;
                                    txt52sub.Width = num_width;
                                    txt52sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt52sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt52sub.BorderColor = System.Drawing.Color.Green;
                                    txt52sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt52sub);

                                    TextBox txt53sub = new TextBox();
                                    txt53sub.ID = "seleor_" + queue_id;
                                    txt53sub.Width = num_width;
                                    txt53sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt53sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt53sub.BorderColor = System.Drawing.Color.Orange;
                                    txt53sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt53sub);

                                    TextBox txt54sub = new TextBox();
                                    txt54sub.ID = "selere_" + queue_id;
                                    txt54sub.Width = num_width;
                                    txt54sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt54sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt54sub.BorderColor = System.Drawing.Color.Red;
                                    txt54sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt54sub);


                                    // Missed follows on the same line as service level, and no
                                    // span wraps it in the per-queue block.
                                    Label labled9sub = new Label();

                                    labled9sub.Text = get_tekst(383);

                                    labled9sub.ID = "lab1519_" + queue_id;
                                    labled9sub.Width = labwidth;
                                    labled9sub.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                                    labled9sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "60px");

                                    panadmincontenttop.Controls.Add(labled9sub);

                                    TextBox txt61sub = new TextBox();
                                    txt61sub.ID = "missed_" + queue_id;


                                    txt61sub.Width = num_width_mini;

                                    txt61sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt61sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

                                    if (recordid > 0 && mispar != -9999) txt61sub.Text = Convert.ToString(mispar);
                                    txt61sub.Attributes.Add("onkeyup", string.Format("return check_all_subformulae(5,{0});", queue_id));

                                    panadmincontenttop.Controls.Add(txt61sub);

                                    TextBox txt62sub = new TextBox();
                                    txt62sub.ID = "missedgr_" + queue_id;
                                    txt62sub.Width = num_width;
                                    txt62sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt62sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt62sub.BorderColor = System.Drawing.Color.Green;
                                    txt62sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt62sub);

                                    TextBox txt63sub = new TextBox();
                                    txt63sub.ID = "missedor_" + queue_id;
                                    txt63sub.Width = num_width;
                                    txt63sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt63sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt63sub.BorderColor = System.Drawing.Color.Orange;
                                    txt63sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt63sub);

                                    TextBox txt64sub = new TextBox();
                                    txt64sub.ID = "missedre_" + queue_id;
                                    txt64sub.Width = num_width;
                                    txt64sub.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
                                    txt64sub.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    txt64sub.BorderColor = System.Drawing.Color.Red;
                                    txt64sub.Enabled = false;
                                    panadmincontenttop.Controls.Add(txt64sub);

                                    add_breaks(panadmincontenttop, 2);

                                    // The changeall checkbox carries the queue id in its id. Its
                                    // label is get_tekst(437) with [queuename] replaced by the
                                    // encoded queue name. It is always unchecked when built.
                                    CheckBox changeallbox = new CheckBox();
                                    changeallbox.ID = "changeall_" + queue_id;
                                    changeallbox.Text = get_tekst(437).Replace("[queuename]", HttpUtility.HtmlEncode(queuename));
                                    panadmincontenttop.Controls.Add(changeallbox);

                                    add_breaks(panadmincontenttop, 1);

                                    // Closes this queue's formulasub div, so each block is
                                    // self-contained.
                                    var literal20sub = new Literal();
                                    literal20sub.Text = "</div>";
                                    panadmincontenttop.Controls.Add(literal20sub);
                                }



                            } while (myReader.Read());

                            myReader.Close();
                        }

                    }
                }
            }
            catch (Exception)
            {

            }

            // Closes formulasection. This runs even when the queue section threw, so the div is
            // always closed once this point is reached.
            var literal1 = new Literal();
            literal1.Text = "</div>";
            panadmincontenttop.Controls.Add(literal1);


            // Startup scripts run in the browser after the form markup, so the elements with the
            // ids above exist. check_all_formulae(-1) is the load-time call, distinct from the 0
            // to 5 indices the key-up handlers pass.
            // The type and key pair identifies the registration. A second registration with the
            // same pair during the request is ignored, and true makes the framework add the script
            // tags.
            ScriptManager.RegisterStartupScript(this.Page, typeof(StringArrayConverter), "clientScriptLength", string.Format("check_all_formulae(-1);"), true);

            // A different type and key keep this registration separate from the one above.
            // make_formulae_visible(1,0) is the load-time counterpart of the type list's onchange
            // call.
            ScriptManager.RegisterStartupScript(this.Page, typeof(ulong), "formulae_vis", string.Format("make_formulae_visible(1,0);"), true);

        }
        catch (Exception ex)
        {
            // Any failure outside the queue section ends up here. The marker and exception message
            // are logged, nothing is rethrown, and the panel keeps the controls added so far.
            VGglobal.global_log_to_file("admin", string.Format("eoor in edit wallboard on pos: {0} error: {1}", pos, ex.Message), 223, 0);

        }
    }
}
