/*
 * Runs the admin wizard page. It moves users between the unassigned and assigned lists, fills and
 * validates the queue-name table, and creates each new queue as a locked phone-system user with
 * its script files before storing it in the database. nextwiz55 and Butsave_Click both take the
 * panel number from the clicking control's ID. Nextwizard uses the seventh character of the button
 * ID to pick the wizard step. Controls are matched across methods only by generated IDs such as
 * gencheck0_{panel}_{row} and textqueue{n}, so the ID patterns must stay identical everywhere they
 * are built and looked up.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.Design.WebControls;
using System.Text;
using System.IO;
using System.Net.Mail;
using System.Web.UI.WebControls.WebParts;
using System.Web.Security;
using System.DirectoryServices;
using System.Security.Cryptography;
using System.Security;
using SWConfigDataClientLib;
using System.Web.Services.Protocols;
using System.Web.UI.WebControls.WebParts;
using SWConfigDataClientLib.Proxies.Users;
using System.Runtime.InteropServices;
using SWConfigDataClientLib.Proxies.Files;


public partial class adminvg : System.Web.UI.Page
{

    /// <summary>
    /// Handles the move buttons and the search box of a user panel. For each row of table
    /// gentab0_{panel}, it sets the hidden genassignedvis checkbox to record whether the row is
    /// assigned, and it sets genassignedvischange to mark the row as touched. It then redraws both
    /// lists and refreshes UpdatePanel1.
    /// </summary>
    protected virtual void nextwiz55(object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "NEXTWIZ55", 33000, 4);

        try
        {
            WebControl sendercontrol = (WebControl)sender;
            VGglobal.global_log_to_file("admin", String.Format("Object sending {0}", sendercontrol.ID), 11000, 4);

            // A control whose ID contains "search" is treated as a TextBox and is only logged.
            // Every other sender must be a Button, or the cast throws and the catch below logs it.
            if (sendercontrol.ID.IndexOf("search") < 0)
            {
                Button movebutton = (Button)sender;
                // The panel number is everything after the seventh character of the ID. For
                // example, right1_3 gives "3", so paneltype is 3. A non-numeric tail makes
                // Convert.ToInt32 throw, and the catch logs it with nothing moved.
                int paneltype = Convert.ToInt32(movebutton.ID.Substring(7));

                VGglobal.global_log_to_file("admin", String.Format("nextwiz for sender {0} and paneltype {1}", movebutton.ID, paneltype), 555, 4);

                string controlname = String.Format("gentab0_{0}", paneltype);
                Table curgentab = (Table)this.Page.FindControl(controlname);

                if (curgentab != null)
                {
                    // Row indices run from 1 to the row count of the table, matching the suffix
                    // used when the per-row controls were named.
                    int maxrow = curgentab.Rows.Count;

                    // This logging pass reads every genrecid3 label. A missing label throws before
                    // any checkbox is changed, so the whole click is logged as an error and no
                    // rows move.
                    for (int i = 1; i <= maxrow; i++)
                    {
                        string recidname = String.Format("genrecid3_{0}_{1}", paneltype, i);
                        Label recidlabel = (Label)this.Page.FindControl(recidname);
                        VGglobal.global_log_to_file("admin", String.Format("IMPSORTSWYXBATUSERID = {0}, teller{1} ", recidlabel.Text, i), 3322, 4);
                    }

                    for (int i = 1; i <= maxrow; i++)
                    {
                        // The first six characters of the ID pick the action. right1 and leftt1
                        // move only rows ticked in list 0 or list 1. right2 and leftt2 move every
                        // row that is_genrowvisible reports as visible in that list.
                        if (movebutton.ID.Substring(0, 6) == "right1")
                        {
                            string checkboxname = String.Format("gencheck0_{0}_{1}", paneltype, i);
                            CheckBox cb = (CheckBox)this.Page.FindControl(checkboxname);

                            // A ticked row in list 0 becomes assigned. Setting the change flag as
                            // well lets a later save tell moved rows apart from untouched ones.
                            if (cb != null)
                                if (cb.Checked)
                                {
                                    controlname = String.Format("genassignedvis{0}_{1}", paneltype, i);
                                    CheckBox asvis = (CheckBox)this.Page.FindControl(controlname);
                                    if (asvis != null)
                                        asvis.Checked = true;

                                    controlname = String.Format("genassignedvischange{0}_{1}", paneltype, i);
                                    CheckBox asvisch = (CheckBox)this.Page.FindControl(controlname);
                                    if (asvisch != null)
                                        asvisch.Checked = true;
                                }
                                else
                                    VGglobal.global_log_to_file("admin", String.Format("checkbox not checked {0}", checkboxname), 15557, 4);
                            else
                                VGglobal.global_log_to_file("admin", String.Format("checkbox not found {0}", checkboxname), 5557, 0);
                        }

                        // This mirrors right1. A ticked row in list 1 is unassigned, and its
                        // change flag is still set to true, because the flag records a move, not a
                        // direction.
                        if (movebutton.ID.Substring(0, 6) == "leftt1")
                        {
                            string checkboxname = String.Format("gencheck1_{0}_{1}", paneltype, i);
                            CheckBox cb = (CheckBox)this.Page.FindControl(checkboxname);

                            if (cb != null)
                                if (cb.Checked)
                                {
                                    VGglobal.global_log_to_file("admin", String.Format("Moving {0} to left", i), 443, 4);
                                    controlname = String.Format("genassignedvis{0}_{1}", paneltype, i);
                                    CheckBox asvis = (CheckBox)this.Page.FindControl(controlname);
                                    if (asvis != null)
                                        asvis.Checked = false;

                                    controlname = String.Format("genassignedvischange{0}_{1}", paneltype, i);
                                    CheckBox asvisch = (CheckBox)this.Page.FindControl(controlname);
                                    if (asvisch != null)
                                        asvisch.Checked = true;
                                }
                                else
                                    VGglobal.global_log_to_file("admin", String.Format("checkbox not checked {0}", checkboxname), 25557, 4);
                            else
                                VGglobal.global_log_to_file("admin", String.Format("checkbox not checked {0}", checkboxname), 5557, 0);
                        }

                        // This moves all visible rows of list 0 at once, without looking at their
                        // tick boxes.
                        if (movebutton.ID.Substring(0, 6) == "right2" && is_genrowvisible(0, paneltype, i, "right2"))
                        {
                            controlname = String.Format("genassignedvis{0}_{1}", paneltype, i);
                            CheckBox asvis = (CheckBox)this.Page.FindControl(controlname);
                            if (asvis != null)
                                asvis.Checked = true;

                            controlname = String.Format("genassignedvischange{0}_{1}", paneltype, i);
                            CheckBox asvisch = (CheckBox)this.Page.FindControl(controlname);
                            if (asvisch != null)
                                asvisch.Checked = true;
                        }

                        if (movebutton.ID.Substring(0, 6) == "leftt2" && is_genrowvisible(1, paneltype, i, "left2"))
                        {
                            controlname = String.Format("genassignedvis{0}_{1}", paneltype, i);
                            CheckBox asvis = (CheckBox)this.Page.FindControl(controlname);
                            if (asvis != null)
                                asvis.Checked = false;

                            controlname = String.Format("genassignedvischange{0}_{1}", paneltype, i);
                            CheckBox asvisch = (CheckBox)this.Page.FindControl(controlname);
                            if (asvisch != null)
                                asvisch.Checked = true;
                        }
                    }
                    // cleanup_vars runs after every row has its flags, and show_genrows then
                    // rebuilds list 0 and list 1 from those flags. Drawing the lists earlier would
                    // show the old assignment.
                    cleanup_vars(paneltype, maxrow);
                    show_genrows(0, paneltype);
                    show_genrows(1, paneltype);
                    this.Hiddenblock.Text = "";
                    VGglobal.global_log_to_file("admin", "After button action: UpdatePanel1.Update()", 10006, 4);
                    // The explicit Update is what sends the redrawn lists back in the partial
                    // postback.
                    this.UpdatePanel1.Update();
                }
                else
                    VGglobal.global_log_to_file("admin", String.Format("Table with id {0} not found", controlname), 666, 0);
            }
            else
            {
                TextBox searchbox = (TextBox)sender;
                VGglobal.global_log_to_file("admin", String.Format("Textbox with {0}", searchbox.ID), 11003, 4);
            }
            VGglobal.global_log_to_file("admin", "ending nextwiz55", 555, 4);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", String.Format("Nextwiz 55 error {0}", ex.Message), 556, 0);
        }
    }

    /// <summary>
    /// Saves queue-user assignments for the panel given by the ID after its first four characters.
    /// For example, an ID of save2 saves panel 2. Any failure in parsing or saving is only logged.
    /// </summary>
    private void Butsave_Click(object sender, EventArgs e)
    {

        Button savebutton = (Button)sender;

        try
        {
            int paneltype = Convert.ToInt32(savebutton.ID.Substring(4));

            VGglobal.global_log_to_file("admin", String.Format("saving  for sender {0} and paneltype {1}", savebutton.ID, paneltype), 555, 4);
            savequeueuserwizard(paneltype);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", String.Format("Butsave click {0}", ex.Message), 556, 0);
        }

    }

    /// <summary>
    /// Builds one row per queue slot in curtab, up to maxqueue rows. Active queue names come first
    /// as disabled text boxes, and the remaining slots are empty editable boxes. Nextwizard relies
    /// on the Enabled flag to tell existing names from new input.
    /// </summary>
    private void fill_queuetext_already_existing(Table curtab, int maxqueue)
    {
        // queue_index numbers the slot for each database row read. qtel counts only the rows
        // actually added, because rows with a null id or name are skipped.
        int queue_index = 1;
        int qtel = 0;

        try
        {


            string connectionString_admin = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection conn = new SqlConnection(connectionString_admin))
            {
                conn.Open();

                // Ordering by queuenameid keeps existing queues in the same slots on every
                // request.
                string SQL = String.Format("select dbo.svg_ta_queuenames.queuenameid, dbo.svg_ta_queuenames.queuename from svg_ta_queuenames where svg_ta_queuenames.active = 1 order by dbo.svg_ta_queuenames.queuenameid");

                using (SqlCommand cmd = new SqlCommand(SQL, conn))
                {
                    cmd.CommandType = CommandType.Text;

                    SqlDataReader rdr = cmd.ExecuteReader();

                    if (rdr.Read())
                    {
                        // The do-while loop handles the first row already read by the if above.
                        // Its condition tests queue_index before calling Read, so reading stops
                        // after maxqueue rows. With maxqueue 5 and 8 active names, only the first
                        // 5 are shown.
                        do
                        {

                            if (!(rdr.IsDBNull(0)) && !(rdr.IsDBNull(1)))
                            {
                                qtel = qtel + 1;

                                TableRow row1 = new TableRow();
                                row1.EnableViewState = false;
                                TableCell cell1 = new TableCell();
                                cell1.Text = Convert.ToString(queue_index);
                                cell1.Width = 40;
                                cell1.EnableViewState = false;
                                row1.Cells.Add(cell1);

                                TableCell cell3 = new TableCell();
                                cell3.Width = 250;
                                cell3.EnableViewState = false;
                                TextBox QueuetextBox = new TextBox();
                                QueuetextBox.ID = String.Format("textqueue{0}", queue_index);
                                QueuetextBox.Width = 120;
                                QueuetextBox.Text = rdr.GetString(1);
                                // Disabled boxes mark names that already exist, so Nextwizard
                                // skips them instead of creating them again.
                                QueuetextBox.Enabled = false;
                                QueuetextBox.EnableViewState = false;
                                cell3.Controls.Add(QueuetextBox);
                                row1.Cells.Add(cell3);

                                curtab.Rows.Add(row1);

                            }
                            queue_index = queue_index + 1;
                        } while ((queue_index <= maxqueue) && (rdr.Read()));
                    }
                    rdr.Close();
                }

            }
            // This fills the unused slots with blank editable boxes numbered after the added rows.
            // For example, with maxqueue 5 and three names added, it adds textqueue4 and
            // textqueue5.
            if (qtel < maxqueue)
            {
                queue_index = qtel + 1;
                for (int i = queue_index; i <= maxqueue; i++)
                {
                    TableRow row1 = new TableRow();
                    row1.EnableViewState = false;
                    TableCell cell1 = new TableCell();
                    cell1.Text = Convert.ToString(i);
                    cell1.Width = 40;
                    cell1.EnableViewState = false;
                    row1.Cells.Add(cell1);

                    TableCell cell3 = new TableCell();
                    cell3.Width = 250;
                    cell3.EnableViewState = false;
                    TextBox QueuetextBox = new TextBox();
                    QueuetextBox.ID = String.Format("textqueue{0}", i);
                    QueuetextBox.Width = 120;
                    QueuetextBox.EnableViewState = false;
                    cell3.Controls.Add(QueuetextBox);
                    row1.Cells.Add(cell3);

                    curtab.Rows.Add(row1);
                }
            }
            
        }
        catch (Exception e)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error fill_queuetext_already_existin {0}", e.Message), 10411, 0);

        }
    }



    /// <summary>
    /// Performs the wizard's Next action for the step held in the button ID. Step 3 validates and
    /// creates each new queue name, step 4 saves the queue users of panel 1, step 5 saves report
    /// data and step 6 saves SMTP data. It then writes the step to show next into
    /// HiddenFieldfunction and starts Timer1.
    /// </summary>
    private void Nextwizard(object sender, EventArgs e)
    {


        // nnqueuewrites counts the queue rows inserted. createfailed becomes 1 when creating any queue
        // account fails. errorqueue holds the latest step result, and it starts at 0, so a step
        // that writes nothing still counts as success.
        int nnqueuewrites = 0;

        int createfailed = 0;
        int errorqueue = 0;
        string errormessage = String.Empty;
        try
        {
            Button NextButton = (Button)sender;
            // Only the single character at index 6 is used, so steps above 9 cannot be expressed.
            string wizardpart = NextButton.ID.Substring(6, 1);

            string connectionString_admin = VGglobal.get_registry_generalconnectionstring("admin");

            using (SqlConnection conn = new SqlConnection(connectionString_admin))
            {
                conn.Open();

                if (wizardpart == "3")
                {
                    Table curqueuetab = (Table)this.Page.FindControl("tablequeue");
                    if (curqueuetab != null)
                    {
                        // One LibManager is built for all new names in this click. It uses basic
                        // authentication with the session's username and password against the
                        // configured admin URL.
                        SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager();
                        libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.BasicAuthentication;
                        libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                        libManager.Username = Convert.ToString(Session["username"]);
                        libManager.Password = Convert.ToString(Session["password"]);
                        // Text boxes textqueue1 through textqueue{Count-1} are looked up. A
                        // missing box throws at the Enabled check, and the outer catch only logs
                        // it.
                        int maxqueuename = curqueuetab.Rows.Count - 1;
                        for (int i = 1; i <= maxqueuename; i++)
                        {
                            string checkqueuetext = String.Format("textqueue{0}", i);
                            TextBox checkqueueTextBox = (TextBox)this.Page.FindControl(checkqueuetext);
                            // Only enabled, non-blank boxes hold new names. Disabled ones were
                            // filled from existing queues by fill_queuetext_already_existing.
                            if (checkqueueTextBox.Enabled && checkqueueTextBox.Text.Trim().Length > 0)
                            {

                                // Each new name must be unused as an active queue name, as a
                                // stored phone-system user name and as a stored group name. The
                                // first match stops the whole click, so names before it in the
                                // table are already created and names after it are not tried.
                                int countex = 0;
                                string SQLexist1 = "SELECT count(*) from svg_ta_queuenames where queuename = @queuename and active = 1";
                                VGglobal.global_log_to_file("admin", SQLexist1, 8888, 4);
                                using (SqlCommand cmd = new SqlCommand(SQLexist1, conn))
                                {
                                    cmd.Parameters.AddWithValue("@queuename", checkqueueTextBox.Text);
                                    countex = Convert.ToInt32(cmd.ExecuteScalar());
                                }
                                if (countex > 0)
                                {
                                    create_wizarderrormessage(get_tekst(257).Replace("{0}", checkqueueTextBox.Text));
                                    Session["wizardqueueerror"] = get_tekst(257).Replace("{0}", checkqueueTextBox.Text);
                                    VGglobal.global_log_to_file("admin", "Queuename already existing: queuename + session", 955, 4);
                                    // Returning here skips the HiddenFieldfunction and timer
                                    // update at the end, so the wizard stays on this step with the
                                    // error text shown and kept in Session["wizardqueueerror"].
                                    return;
                                }

                                SQLexist1 = "SELECT count(*) from svg_ta_swyxusers where swyxusername = @queuename";
                                VGglobal.global_log_to_file("admin", SQLexist1, 8888, 4);
                                using (SqlCommand cmd = new SqlCommand(SQLexist1, conn))
                                {
                                    cmd.Parameters.AddWithValue("@queuename", checkqueueTextBox.Text);
                                    countex = Convert.ToInt32(cmd.ExecuteScalar());
                                }
                                if (countex > 0)
                                {
                                    create_wizarderrormessage(get_tekst(258).Replace("{0}", checkqueueTextBox.Text));
                                    Session["wizardqueueerror"] = get_tekst(258).Replace("{0}", checkqueueTextBox.Text);
                                    VGglobal.global_log_to_file("admin", "Queuename already existing: swyxuser + session", 955, 4);
                                    return;
                                }


                                
                                SQLexist1 = "SELECT count(*) from svg_ta_swyxgroups where swyxgroupname = @queuename";
                                VGglobal.global_log_to_file("admin", SQLexist1, 8888, 4);
                                using (SqlCommand cmd = new SqlCommand(SQLexist1, conn))
                                {
                                    cmd.Parameters.AddWithValue("@queuename", checkqueueTextBox.Text);
                                    countex = Convert.ToInt32(cmd.ExecuteScalar());
                                }
                                if (countex > 0)
                                {
                                    create_wizarderrormessage(get_tekst(258).Replace("{0}", checkqueueTextBox.Text));
                                    Session["wizardqueueerror"] = get_tekst(258).Replace("{0}", checkqueueTextBox.Text);
                                    VGglobal.global_log_to_file("admin", "Queuename already existing: swyxgroup + session", 956, 4);
                                    return;
                                }

                                int curswyxuserid = 0;
                                // An empty API user domain from the registry selects creation
                                // through the config-data library. Otherwise the account is
                                // created through the REST API call, using the session
                                // credentials. Both paths fill curswyxuserid and return 0 on
                                // success.
                                if (VGglobal.get_registry_swyxapiuserdomain("admin", true) == String.Empty)
                                    errorqueue = create_swyx_queueuser_static(libManager, checkqueueTextBox.Text.Trim(), ref errormessage, ref curswyxuserid);
                                else {
                                    string visualgroupsusername = String.Empty;
                                    string visualgroupspassword = String.Empty;
                                    visualgroupsusername = Convert.ToString(System.Web.HttpContext.Current.Session["username"]);
                                    visualgroupspassword = Convert.ToString(System.Web.HttpContext.Current.Session["password"]);
                                    errorqueue = create_swyx_queueuser_static(null, checkqueueTextBox.Text.Trim(), ref errormessage, ref curswyxuserid);
                                }

                                // The database row is written only after the phone-system account
                                // exists, so a failed creation leaves no queue row behind.
                                if (errorqueue == 0)
                                {
                                    //queuename nog niet bekend: in svg_ta_queuenames toevoegen
                                    SQLexist1 = String.Format("insert into svg_ta_queuenames (queuename, swyxuserid) values ('{0}', '{1}')", checkqueueTextBox.Text.Replace("'", "''"), curswyxuserid);

                                    using (SqlCommand cmd = new SqlCommand(SQLexist1, conn))
                                    {
                                        cmd.CommandType = CommandType.Text;
                                        nnqueuewrites = nnqueuewrites + 1;
                                        cmd.ExecuteNonQuery();
                                    }

                                    // queueId from this follow-up query is passed with the new
                                    // phone-system user id to write_queuevars_to_cds.
                                    SQLexist1 = String.Format("SELECT CAST(@@IDENTITY AS INT)");
                                    VGglobal.global_log_to_file("admin", SQLexist1, 8888, 4);
                                    int queueId;
                                    using (SqlCommand cmd = new SqlCommand(SQLexist1, conn))
                                    {
                                        queueId = Convert.ToInt32(cmd.ExecuteScalar());

                                    }

                                    write_queuevars_to_cds(curswyxuserid, queueId);

                                }
                                else
                                {
                                    // Only -4, an existing account, and -6, a failed creation,
                                    // produce a message. Any other failure code just sets createfailed,
                                    // and the loop goes on to the next name.
                                    if (errorqueue == -4)
                                    {
                                        create_wizarderrormessage(get_tekst(258).Replace("{0}", checkqueueTextBox.Text));
                                        Session["wizardqueueerror"] = get_tekst(258).Replace("{0}", checkqueueTextBox.Text);
                                    }
                                    if (errorqueue == -6)
                                    {
                                        create_wizarderrormessage(get_tekst(259));
                                        Session["wizardqueueerror"] = get_tekst(259);
                                    }
                                    createfailed = 1;

                                }
                            }
                        }
                    }
                }

                if (wizardpart == "4")
                {
                    savequeueuserwizard(1);
                    errorqueue = 0;
                }

                if (wizardpart == "6")
                    errorqueue = check_and_save_smtp_data(conn);

                if (wizardpart == "5")
                    errorqueue = check_and_save_report_data(conn);

            }
            // After a creation failure, the field gets the step before this one. For example, step
            // 3 writes "2+". Otherwise, on success or when any row was written, it gets the
            // current step, such as "3+". Timer1 then posts back after 200 ms. When neither case
            // holds, the page is left unchanged.
            if (createfailed == 1)
            {
                this.HiddenFieldfunction.Text = Convert.ToString(Convert.ToInt32(wizardpart) - 1) + "+";
                this.UpdatePanel1.Update();
                Timer1.Interval = 200;
                Timer1.Enabled = true;
            }
            else
                if (nnqueuewrites > 0 || errorqueue == 0)
                {
                    this.HiddenFieldfunction.Text = Convert.ToString(Convert.ToInt32(wizardpart)) + "+";
                    this.UpdatePanel1.Update();
                    Timer1.Interval = 200;
                    Timer1.Enabled = true;
                }

        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error Nextwizard {0}", ex.Message), 10412, 0);
        }

    }

    /// <summary>
    /// Creates a locked phone-system user named after the queue. It returns 0 with curuserid set,
    /// -1 if the feature-profile lookup fails, -2 if none of the three profiles exist, -4 if the
    /// update leaves UserID at -1, or -6 on an exception.
    /// </summary>
    private int create_swyx_queueuser(SWConfigDataClientLib.LibManager libManager, string queuename, ref string errormessage, ref int curuserid)
    {
        // errorpoint is advanced before each step, so the catch log shows how far creation got
        // before it threw.
        int errorpoint = 1000;
        int errorqueue = 0;
        // curuserid is reset first, so any failure returns 0 as the user id.
        curuserid = 0;

        try
        {
            errorpoint = 1001;
            // With no LibManager passed in, one is built from the registry URL and the session
            // credentials, the same way as in Nextwizard.
            if (libManager == null)
            {
                errorpoint = 1002;
                libManager = new SWConfigDataClientLib.LibManager();
                errorpoint = 1003;
                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.BasicAuthentication;
                errorpoint = 1004;
                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                errorpoint = 1005;
                libManager.Username = Convert.ToString(Session["username"]);
                errorpoint = 1006;
                libManager.Password = Convert.ToString(Session["password"]);
                errorpoint = 1007;
            }
            errorpoint = 1008;

            SWConfigDataClientLib.Proxies.GlobalConfig.GlobalConfigItems gci = libManager.GetGlobalConfigItems();

            errorpoint = 1009;

            UserEnum ue = libManager.GetUserEnum();

            errorpoint = 1010;
            UserEntry ue1 = new UserEntry();

            errorpoint = 1011;
            ue1.SetDefaultValues();

            errorpoint = 1012;
            ue1.Name = queuename;

            errorpoint = 1013;
            ue1.ShortName = @"visgroup";

            errorpoint = 1014;
            ue1.LocationID = gci.DefautLocationID;

            errorpoint = 1015;

            ue1.AdminProfileID = gci.DefaultAdminProfileID;

            errorpoint = 1016;
            // The access profile comes from the global config item Setup/AccessProfile/AllCallsId,
            // with -1 if it is absent.
            ue1.ProfileID = gci.ReadGlobalConfigIntItem("Setup", "AccessProfile", "AllCallsId", -1);

            errorpoint = 1017;
            int VgStandardProfileId = 0;

            errorpoint = 1018;
            int VgEnhancedProfileId = 0;

            errorpoint = 1019;
            int VgDeactivePredefinedId = 0;

            if (GetSmartGroupFeatureProfileIDs(libManager, ref VgStandardProfileId, ref VgEnhancedProfileId, ref VgDeactivePredefinedId, ref errormessage) < 0)
            {
                VGglobal.global_log_to_file("admin", String.Format("GetSmartGroupFeatureProfileIDs for queuename {0} returned {1}", queuename, errormessage), 72, 0);
                return -1;
            }

            errorpoint = 1020;

            // Profile preference is Enhanced, then Standard, then Deactivated. For example,
            // Enhanced 0, Standard 12 and Deactivated 7 gives 12. Only when all three are 0 does
            // creation stop with -2.
            if ((VgStandardProfileId == 0) && (VgEnhancedProfileId == 0) && (VgDeactivePredefinedId == 0))
            {
                errorpoint = 1080;
                errormessage = String.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\"");
                errorpoint = 1081;
                VGglobal.global_log_to_file("admin", String.Format("Featureprofiles not found (\"VisualGroups Standard\" or \"VisualGroups Enhanced\" or \"Deactivated\" for queuename {0}", queuename), 72, 0);
                errorpoint = 1082;
                return -2;
            }
            else
            {
                if (VgEnhancedProfileId != 0)
                {
                    errorpoint = 1083;
                    ue1.FeatureProfileID = VgEnhancedProfileId;
                    errorpoint = 1084;
                }
                else
                {
                    if (VgStandardProfileId != 0)
                    {

                        errorpoint = 1085;
                        ue1.FeatureProfileID = VgStandardProfileId;
                    }
                    else
                    {
                        errorpoint = 1085;
                        ue1.FeatureProfileID = VgDeactivePredefinedId;
                    }
                    errorpoint = 1086;
                }
            }
            errorpoint = 1021;


            // Every login type is turned off and the account is locked, so the user exists only to
            // carry the queue's scripts and settings.
            ue1.IpPbxLoginAllowed = false;
            errorpoint = 1022;

            ue1.AutoLogin = false;
            errorpoint = 1023;

            ue1.MobileExtensionEnabled = false;
            errorpoint = 1024;

            ue1.SIPLoginAllowed = false;
            errorpoint = 1025;

            ue1.WindowsLoginAllowed = false;
            errorpoint = 1026;

            ue1.H323LoginAllowed = false;
            errorpoint = 10260;
            ue1.Locked = true;
            errorpoint = 10261;
            ue1.CodecG729 = true;
            errorpoint = 1027;

            ue1.CodecT38 = false;
            errorpoint = 1028;
            ue1.CodecTransparent = true;
            errorpoint = 1029;

            ue1.Comment = "Automatically created VisualGroups account";


            // Adding the entry to the collection does not create it. ue.Update sends it to the
            // server and fills UserID.
            ue.PrimaryCollection.Add(ue1);

            errorpoint = 1030;
            ue.Update();

            errorpoint = 1031;
            if (ue1.UserID == -1)
            {
                errorpoint = 1032;
                VGglobal.global_log_to_file("admin", String.Format("Error creating user {0}, already existing, -1.", queuename), 81, 0);

                errorpoint = 1033;
                errorqueue = -4;
            }
            else
            {
                errorpoint = 1034;
                curuserid = ue1.UserID;

                errorpoint = 1035;
                VGglobal.global_log_to_file("admin", String.Format("User created {0}, new userid: {1}.", queuename, curuserid), 81, 4);

                errorpoint = 1036;

                // The results of both uploads are overwritten by the assignment to 0 below, so a
                // failed file upload still reports the account as created.
                errorqueue = uploadfiles(libManager, ue1.UserID, ref errormessage, false);


                errorpoint = 1037;
                errorqueue = uploadsoundfiles(libManager, curuserid);
                errorqueue = 0;
            }


        }
        catch (Exception e)
        {
            // An exception at any step gives -6, which Nextwizard shows as message 259.
            errormessage = String.Format("Error in create_swyx_queueuser {0}.", e.Message);
            VGglobal.global_log_to_file("admin", String.Format("{2} Error in create user {1}: {0}", e.Message, queuename,errorpoint), 82, 0);
            errorqueue = -6;
        }
         
         VGglobal.global_log_to_file("admin", String.Format("Returning from create_swyx_queueuser: {0}", errorqueue), 83, 4);
         return errorqueue;
    }
    
    /// <summary>
    /// Uploads files from the Ecr folder under the installation path as local scripting files
    /// attached to curuserid. When updatescriptversion is true, only ruleVisualgroups.rse and
    /// ruleVisualgroups.vbs are sent. It returns 0, or -3 with errormessage set if any step throws.
    /// </summary>
    private static int uploadfiles(SWConfigDataClientLib.LibManager libManager, int curuserid, ref string errormessage, bool updatescriptversion)
    {
        int errorqueue = 0;
        string installationmap = string.Empty;

        try
        {
            installationmap = get_registry_installationpath();

            VGglobal.global_log_to_file("admin", String.Format("Upload files from map: {0}", installationmap), 76, 4);

            // An empty installation path uploads nothing and still returns 0.
            if (installationmap.Length > 0)
            {
                // This appends Ecr with exactly one separator. For example, D:\App\ and D:\App
                // both become D:\App\Ecr.
                if (installationmap.EndsWith("\\"))
                    installationmap = installationmap + "Ecr";
                else
                    installationmap = installationmap + "\\Ecr";

                VGglobal.global_log_to_file("admin", String.Format("Upload files from installation map: {0}", installationmap), 77, 4);

                FilesFacade filesfacade = libManager.GetFilesFacade();

                // EnumerateFiles lists only the top level of the folder, so files in subfolders
                // are never uploaded.
                foreach (string filepath in Directory.EnumerateFiles(installationmap))
                {
                    VGglobal.global_log_to_file("admin", String.Format("Trying to upload file {0}", filepath), 78, 4);
                    // namestart is the index just after the last backslash, so Substring(namestart)
                    // is the bare file name. For example, D:\App\Ecr\a.vbs gives a.vbs.
                    int namestart = filepath.LastIndexOf(@"\") + 1;
                    // The file-name comparison ignores case, so RULEVISUALGROUPS.VBS also counts
                    // as a script file during a script-version update.
                    if (!updatescriptversion || String.Compare(filepath.Substring(namestart), "ruleVisualgroups.rse", true) == 0 || String.Compare(filepath.Substring(namestart), "ruleVisualgroups.vbs", true) == 0)
                    {
                        VGglobal.global_log_to_file("admin", String.Format("Actually trying to upload file {0}", filepath), 78, 4);
                        byte[] data = File.ReadAllBytes(filepath);
                        filesfacade.AddIpPbxFile(filepath.Substring(namestart), FileScope.LocalFile, PreDefinedFileCategory.Scripting, curuserid, false, false, @"scripting file", false, false, "", data, true);
                    }


                }


            }


        }
        catch (Exception e)
        {
            // The first file that fails ends the loop. Files uploaded before it stay on the
            // server, and later files are not tried.
            errormessage = String.Format("Error in uploadfiles: {0}.", e.Message);
            VGglobal.global_log_to_file("admin", errormessage, 79, 0);
            errorqueue = -3;
        }

        return errorqueue;
    }
}
