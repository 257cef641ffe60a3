/*
 * Builds the admin page's default-language form and handles its Save button, and provides static
 * page methods that remove or deactivate admin records, store a user's aftercall mode or skin, and
 * update wallboard queue thresholds. It also has a session-cached license lookup, a helper that
 * deletes a configuration-server user by name, and the constructor that fills the menu table.
 * create_admin_language renders a radio list with ID "deflan" and a Save button wired to
 * Language_Save, which finds that list again on the postback and writes the chosen value to the
 * default_vg_language row in svg_ta_globalsettings. Each database method opens its own connection
 * from the "admin" connection string. Calls to the configuration server go through an
 * SWConfigDataClientLib.LibManager, which remove_in_singlepanel and delete_user_from_swyx pass by
 * ref so one instance can be reused. Most methods catch their exceptions and log them instead of
 * rethrowing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.DirectoryServices;
using System.Web.SessionState;
using System.Web.Services;
public partial class adminvg : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Appends the language heading, an explanatory label, the radio list and a Save button to the
    /// given panel. pos marks progress (100 before the query, 200 while the labels are built, 300
    /// from the radio list on) so that the catch log shows how far the method got before it failed.
    /// </summary>
    private void create_admin_language(Panel panadmincontenttop)
    {
        string strsql = string.Empty;
        int deflan = 0;
        int pos = 100;
        try
        {
            string constring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection sqlconn = new SqlConnection(constring))
            {
                sqlconn.Open();
                // The CASE turns a NULL settingvalue into '0'. If no row exists at all,
                // ExecuteScalar returns null and Convert.ToInt32(null) gives 0, so deflan is 0 in
                // both cases and the first option is selected. A non-numeric stored value makes
                // Convert throw, and the catch block runs with pos still at 100.
                strsql = string.Format("select case when [settingvalue] is null then '0' else [settingvalue] end from " +
                                                        "svg_ta_globalsettings where settingname = 'default_vg_language'");
                using (SqlCommand cmd = new SqlCommand(strsql, sqlconn))
                {
                    cmd.CommandType = CommandType.Text;
                    deflan = Convert.ToInt32(cmd.ExecuteScalar());
                }
                pos = 200;
                Label lab = new Label();
                lab.Text = "<h1>" + get_tekst(462) + "</h1>";  //Language"
                lab.ID = "701";
                panadmincontenttop.Controls.Add(lab);

                Literal lit = new Literal();
                lit.Text = "<br /><br />";
                panadmincontenttop.Controls.Add(lit);
                Label lab1 = new Label();
                lab1.Text = get_tekst(464);
                lab1.ID = "lab702";
                panadmincontenttop.Controls.Add(lab1);
                // add_breaks is called with a count; here it adds two breaks between the label and
                // the next control.
                add_breaks(panadmincontenttop, 2);

                Label lab2 = new Label();
                lab2.Text = get_tekst(462) + ":";
                lab2.Width = 150;
                lab2.ID = "lab63r";
                lab2.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                panadmincontenttop.Controls.Add(lab2);
                add_breaks(panadmincontenttop, 2);

                pos = 300;

                // The ID "deflan" is the key Language_Save passes to FindControl, so renaming it
                // breaks saving. The list is created in code with view state off, so Language_Save
                // can only find it and read the posted selection if this method has added it again
                // on that postback.
                RadioButtonList deflrb = new RadioButtonList();
                deflrb.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                deflrb.ID = "deflan";
                deflrb.EnableViewState = false;

                // The Value strings "0" to "4" are what Language_Save stores as
                // default_vg_language and what the query above reads back into deflan. Changing an
                // item's value or position changes which stored number maps to which entry.
                ListItem li = new ListItem();
                li.Text = get_tekst(49);  // English
                li.Value = "0";
                // This is only the initial default. The SelectedValue assignment after the last
                // item replaces it with the stored setting.
                li.Selected = true;
                deflrb.Items.Add(li);

                ListItem li2 = new ListItem();
                li2.Text = get_tekst(50);  //  German
                li2.Value = "1";
                deflrb.Items.Add(li2);

                ListItem li3 = new ListItem();
                li3.Text = get_tekst(51);  //  Danish
                li3.Value = "2";
                deflrb.Items.Add(li3);

                ListItem li4 = new ListItem();
                li4.Text = get_tekst(52);  //  Norsk
                li4.Value = "3";
                deflrb.Items.Add(li4);

                ListItem li5 = new ListItem();
                li5.Text = get_tekst(53);  //  Italian
                li5.Value = "4";
                deflrb.Items.Add(li5);
                // ListControl throws ArgumentOutOfRangeException when SelectedValue matches no
                // item. A stored value of 7, for example, lands in the catch block, and the panel
                // then holds only the controls added before this point.
                deflrb.SelectedValue = Convert.ToString(deflan);

                panadmincontenttop.Controls.Add(deflrb);

                add_breaks(panadmincontenttop, 3);


                Button btnnew = new Button();
                btnnew.Text = get_tekst(256); // Save
                btnnew.ID = "savelanguage";
                btnnew.Style.Add("float", "right");
                // The handler is attached to a button created in code. The click only reaches
                // Language_Save if a button with the ID "savelanguage" is created again, with the
                // same handler, on the postback.
                btnnew.Click += new EventHandler(this.Language_Save);
                btnnew.CssClass = "navbuttons";
                panadmincontenttop.Controls.Add(btnnew);

            }
        }
        catch (Exception e)
        {
            // Two log entries are written: the SQL text of the last statement tried, then the pos
            // value with the exception message.
            create_adminerrormessage(e.Message);
            VGglobal.global_log_to_file("admin", strsql, 45);
            VGglobal.global_log_to_file("admin", string.Format("On pos {0} message {1} ", pos, e.Message), 44);
        }
    }
    // Language Save
    void Language_Save(object sender, System.EventArgs e)
    {
        // Handles the Save click by upserting default_vg_language with the selected radio value. A
        // success or error message is shown through create_adminsavemessage or
        // create_adminerrormessage.
        VGglobal.global_log_to_file("admin", "Adminretentionsave_Click1", 556, VGglobal.APPLICATION_LOGLEVEL_ID);
        string strsql = string.Empty;
        try
        {
            // A null result means the radio list was not built on this request. The else branch
            // then logs the problem and shows error text 265, and nothing is written.
            RadioButtonList deflrb = (System.Web.UI.WebControls.RadioButtonList)this.Page.FindControl("deflan");
            if (deflrb != null)
            {
                VGglobal.global_log_to_file("admin", "Def language element found", 556, VGglobal.APPLICATION_LOGLEVEL_ID);
                string constring = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection sqlconn = new SqlConnection(constring))
                {
                    sqlconn.Open();
                    // The upsert works as count-then-write on one connection without a
                    // transaction. A count of 0 inserts a new row; any other count updates every
                    // row with that name.
                    strsql = "select count(*) from svg_ta_globalsettings where settingname = 'default_vg_language'";
                    int count = 0;
                    using (SqlCommand cmd = new SqlCommand(strsql, sqlconn))
                    {
                        VGglobal.global_log_to_file("admin", strsql, 344, VGglobal.APPLICATION_LOGLEVEL_ID);
                        // count(*) returns a SQL int, so the boxed result can be cast directly to
                        // int.
                        count = (int)cmd.ExecuteScalar();
                    }
                    if (count == 0)
                    {
                        strsql = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('default_vg_language', @settingvalue)";
                    }
                    else
                    {
                        strsql = "update svg_ta_globalsettings set [settingvalue] = @settingvalue where  [settingname] = 'default_vg_language'";
                    }
                    using (SqlCommand cmd = new SqlCommand(strsql, sqlconn))
                    {
                        // The value is sent as a parameter. It is one of the item values "0" to
                        // "4", or an empty string when no item is selected.
                        cmd.Parameters.AddWithValue("@settingvalue", deflrb.SelectedValue);
                        cmd.ExecuteNonQuery();
                    }


                }

                // This is reached only after both commands have completed. Any exception skips it
                // and falls through to the catch block.
                create_adminsavemessage(get_tekst(465));  // Language saved
            }
            else
            {
                VGglobal.global_log_to_file("admin", "Internal error ID not found", 33, 0);
                create_adminerrormessage(get_tekst(265));
            }
        }
        catch (Exception ex)
        {
            // The catch logs the last SQL text and the exception, then shows the same generic
            // error text the null-list branch uses.
            VGglobal.global_log_to_file("admin", strsql, 77);
            VGglobal.global_log_to_file("admin", string.Format("Error in updating retention settings: {0} ", ex.Message), 1039);
            create_adminerrormessage(get_tekst(265));
        }
    }

    /// <summary>
    /// A static page method that client script calls with a panel type and a record id. Type 6
    /// removes a report, 9 a wallboard, 3 a user, 4 a queue and 14 a call category. Any other type
    /// opens a connection and does nothing. The connection is opened outside every try, so a
    /// connection failure propagates to the caller, while failures inside a branch are only logged.
    /// </summary>
    [WebMethod]
    public static void remove_in_singlepanel(int paneltype, int id1)
    {
        VGglobal.global_log_to_file("admin", string.Format("Starting remove_in_singlepanel  for admintype {0} and recordid {1}", paneltype, id1), 7325, VGglobal.APPLICATION_LOGLEVEL_ID);
        // swyxuserid is filled by the lookups in branches 3 and 4. libManager starts as null and
        // is passed by ref to the helpers, so a helper that creates an instance hands it back
        // through this variable.
        int swyxuserid = 0;
        string strSQl = string.Empty;
        SWConfigDataClientLib.LibManager libManager = null;
        string constring = VGglobal.get_registry_generalconnectionstring("admin");
        using (SqlConnection sqlconn = new SqlConnection(constring))
        {
            sqlconn.Open();

            if (paneltype == 6)
            {
                // Delete des. Report
                try
                {
                    // id1 is an int, so it is formatted into the SQL as a plain number. In
                    // branches 6, 9 and 14, and in the first block of branch 4, a single try
                    // covers several statements: a failure skips the rest of that block, and
                    // earlier deletes are not rolled back.
                    strSQl = string.Format("delete from svg_ta_reportdefinitions where reportid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    strSQl = string.Format("delete from svg_ta_reportqueues where reportid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e2)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", strSQl, e2.Message), 7324);
                }
            }

            if (paneltype == 9)
            {
                // Delete wallboard
                try
                {
                    strSQl = string.Format("delete from svg_ta_wallboardconfigurations where wallboardid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    strSQl = string.Format("delete from svg_ta_wallboardqueues where wallboardid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    strSQl = string.Format("delete from svg_ta_wallboardusers where wallboardid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e2)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", strSQl, e2.Message), 7324);
                }
            }

            if (paneltype == 3)
            {
                // Delete user/agent         
                try
                {
                    // Unlike the other branches, the user branch gives each step its own try. A
                    // failed delete therefore does not stop the later steps from running.
                    strSQl = string.Format("delete from svg_ta_queuemembers where userid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e2)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", strSQl, e2.Message), 7324);
                }
                try
                {
                    strSQl = string.Format("delete from svg_ta_wallboardusers where userid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e2)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", strSQl, e2.Message), 17324);
                }
                try
                {
                    // The user row is kept and only marked inactive, while its queue and wallboard
                    // memberships are deleted. This is why the swyxuserid lookup below still finds
                    // the row.
                    strSQl = string.Format("update  svg_ta_users set active = '0' where userid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e2)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", strSQl, e2.Message), 7324);
                }
                try
                {
                    strSQl = string.Format("select swyxuserid from svg_ta_users where userid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        // If the row is missing, ExecuteScalar returns null, and if swyxuserid is
                        // NULL it returns DBNull. In both cases the cast throws, the catch logs it
                        // and the skin reset is skipped. Only ids greater than 0 are passed on.
                        swyxuserid = (int)cmd.ExecuteScalar();
                        if (swyxuserid > 0)
                            adminvg.set_swyx_skin_to_systemdefault(ref libManager, swyxuserid);
                    }
                }
                catch (Exception e2)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", strSQl, e2.Message), 7324);
                }
            } // if paneltype 3

            if (paneltype == 4)
            {
                // Delete queue
                VGglobal.global_log_to_file("admin", string.Format("Deactivate  queuenameid {0} ", id1), 7316, VGglobal.APPLICATION_LOGLEVEL_ID);
                try
                {
                    // The queue is deactivated first, then its members, wallboard links and
                    // call-category links are removed. Because the queue row is updated rather
                    // than deleted, the swyxuserid lookup in the next try still finds it.
                    strSQl = string.Format("update  svg_ta_queuenames set active = '0' where queuenameid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    strSQl = string.Format("delete from  svg_ta_queuemembers where queuenameid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 225, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    strSQl = string.Format("delete from  svg_ta_wallboardqueues where queuenameid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 225, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }

                    strSQl = string.Format("delete from  svg_ta_queuecallcategories where queuenameid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 225, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e2)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", strSQl, e2.Message), 7324);
                }


                try
                {
                    VGglobal.global_log_to_file("admin", string.Format("Preparations to remove Swyx user for queuenameid {0} ", id1), 7328, VGglobal.APPLICATION_LOGLEVEL_ID);
                    strSQl = string.Format("select swyxuserid from svg_ta_queuenames where queuenameid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        // As in the user branch, a missing or NULL swyxuserid makes the cast
                        // throw, and the catch logs it. A value of 0 or below skips
                        // remove_script_user_from_swyx without any error.
                        swyxuserid = (int)cmd.ExecuteScalar();
                        VGglobal.global_log_to_file("admin", string.Format("Nearly remove Swyx user for swyxuserid {0} ", swyxuserid), 7329, VGglobal.APPLICATION_LOGLEVEL_ID);
                        if (swyxuserid > 0)
                            remove_script_user_from_swyx(ref libManager, swyxuserid);
                    }
                }
                catch (Exception e2)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", strSQl, e2.Message), 7324);
                }
            }

            if (paneltype == 14)
            {
                // Delete callcategories
                VGglobal.global_log_to_file("admin", string.Format("Deactivate  queuenameid {0} ", id1), 7316, VGglobal.APPLICATION_LOGLEVEL_ID);
                try
                {
                    // The call category itself is only marked inactive. Only its links in
                    // svg_ta_queuecallcategories are deleted.
                    strSQl = string.Format("update  svg_ta_callcategories set active = '0' where callcategoryid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 224, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                    strSQl = string.Format("delete from  svg_ta_queuecallcategories where callcategoryid = {0}", id1);
                    VGglobal.global_log_to_file("admin", strSQl, 225, VGglobal.APPLICATION_LOGLEVEL_ID);
                    using (SqlCommand cmd = new SqlCommand(strSQl, sqlconn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e2)
                {
                    VGglobal.global_log_to_file("admin", string.Format("SQL: {0} error: {1}", strSQl, e2.Message), 7324);
                }
            }   // if paneltype 14
        } // Connection
    } // remove in singel panel

    /// <summary>
    /// Sets aftercalltimemode on one user row. swyxid chooses the match column: false matches
    /// userid, true matches swyxuserid. For example, saveuserinfo(12, 2, true) runs "update ... set
    /// aftercalltimemode = 2 where swyxuserid = 12". Nothing is returned, and a failure is only
    /// logged, so the caller cannot tell whether any row changed.
    /// </summary>
    [WebMethod]
    // Save aftercall for agent
    public static void saveuserinfo(int curuserid, int aftercallmode, bool swyxid)
    {

        string strsql = string.Empty;
        VGglobal.global_log_to_file("admin", string.Format("Saving aftercallmode {1} for {0}", curuserid, aftercallmode),
                                            888, VGglobal.APPLICATION_LOGLEVEL_ID);
        try
        {
            string constring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection sqlconn = new SqlConnection(constring))
            {
                sqlconn.Open();


                if (swyxid == false)
                    strsql = string.Format("update dbo.svg_ta_users set aftercalltimemode = {1} where userid = {0}", curuserid, aftercallmode);
                else
                    strsql = string.Format("update dbo.svg_ta_users set aftercalltimemode = {1} where swyxuserid = {0}", curuserid, aftercallmode);

                using (SqlCommand cmd = new SqlCommand(strsql, sqlconn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            string errmess = string.Format("Error in setting  aftercallmode to {2} (user nr {1}) on  CDS  error {0}", ex.Message, curuserid, aftercallmode);
            VGglobal.global_log_to_file("admin", errmess, 11041);
        }
    }



    /// <summary>
    /// Save the style for the agent selected.
    /// </summary>
    /// <param name="curuserid">Userid of the agent</param>
    /// <param name="skinname">Name of the skin to set</param>
    [WebMethod]
    // Save skin for agent
    public static void saveskinforuser(int curuserid, string skinname)
    {
        // The value stays -1 when the user row is missing or its swyxuserid is NULL. The write to
        // the configuration server then never happens, and no error is logged.
        int curswyxuserid = -1;
        string strsql = string.Empty;
        VGglobal.global_log_to_file("admin", string.Format("Saving skin {1} for {0}", curuserid, skinname),
                                            888, VGglobal.APPLICATION_LOGLEVEL_ID);
        try
        {
            string constring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection sqlconn = new SqlConnection(constring))
            {
                sqlconn.Open();
                strsql = string.Format("select swyxuserid from  dbo.svg_ta_users where userid = {0}", curuserid);
                using (SqlCommand cmd = new SqlCommand(strsql, sqlconn))
                {
                    cmd.CommandType = CommandType.Text;
                    // Only the first row is read. The IsDBNull check keeps GetInt32 from throwing
                    // on a NULL column.
                    SqlDataReader sdr = cmd.ExecuteReader();
                    if (sdr.Read() && !sdr.IsDBNull(0))
                        curswyxuserid = sdr.GetInt32(0);
                    sdr.Close();
                }
            }
            if (curswyxuserid > 0)
            {

                // A new LibManager is created on each call, using AdminUI authentication and the
                // credentials stored in session under "Username" and "Password".
                SWConfigDataClientLib.LibManager libManager = new SWConfigDataClientLib.LibManager();
                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.AdminUI;
                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                libManager.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
                libManager.Password = Convert.ToString(HttpContext.Current.Session["Password"]);
                SWConfigDataClientLib.Proxies.Users.UserEnum userenum = libManager.GetUserEnum();
                // The ID filter limits the enumeration to the one configuration-server user with
                // that id, so the loop normally runs at most once.
                userenum.ExecuteIDFilter(curswyxuserid);
                foreach (SWConfigDataClientLib.Proxies.Users.UserEntry userentry in userenum.PrimaryCollection)
                {
                    // The user's whole config blob is loaded into UserSettings, only the skin name
                    // is changed, and the full blob is written back, so every other setting keeps
                    // its value.
                    byte[] userconfigdata = userentry.GetUserConfigData();
                    var usersettings = new IpPbxBLOB.UserSettings();
                    usersettings.SetBLOB(userconfigdata);
                    usersettings.m_szSkinName = skinname;
                    userentry.SetUserConfigData(usersettings.GetBLOB());
                }
            }
        }
        catch (Exception ex)
        {
            string errmess = string.Format("Error in setting  skin (swyxuser nr {1}) on  CDS  error {0}", ex.Message, curswyxuserid);
            VGglobal.global_log_to_file("admin", errmess, 11041);
        }
    }

    [WebMethod]
    public static string update_wallboard_subsettings(int wallboardid, int queuenameid, int waiting, int agentsbusy, int agav,
                    int avwa, int sele, int missed, int changeall)
    {
        string returnstring = string.Empty;
        string strsql = string.Empty;

        // divid is just wallboardid. It is echoed back in both the success reply and the error
        // log.
        int divid = wallboardid;
        try
        {
            VGglobal.global_log_to_file("admin", string.Format("12 update_wallboard_subsettings {0} {1} {2} {3} {4} {5} {6} {7} {8}",
                                        wallboardid, queuenameid, waiting, agentsbusy, agav, avwa, sele, missed, changeall),
                                        19123, VGglobal.APPLICATION_LOGLEVEL_ID);
            string constring = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection sqlconn = new SqlConnection(constring))
            {
                sqlconn.Open();

                // Each threshold is written with quotes unless it equals -9999. For example,
                // waiting = 30 gives [waiting_parameter]= '30', while waiting = -9999 gives
                // [waiting_parameter]=  -9999  as an unquoted number. When changeall is 1, the
                // statement updates that queue on every wallboard. Any other value updates only
                // the single wallboard and queue pair.
                if (changeall == 1)
                   strsql = string.Format("Update [dbo].[svg_ta_wallboardqueues] set [waiting_parameter]= {1}{0}{1} ,[agentsbusy_parameter]= {3}{2}{3} , [agentsavailable_parameter]= {5}{4}{5} , [avgwaitingtime_parameter] = {7}{6}{7} ,[servicelevel_parameter] = {9}{8}{9} ,[missed_parameter]= {11}{10}{11} where  queuenameid = {12}",
                    waiting, waiting == -9999 ? " " : "'", agentsbusy, agentsbusy == -9999 ? " " : "'", agav, agav == -9999 ? " " : "'",
                    avwa, avwa == -9999 ? " " : "'", sele, sele == -9999 ? " " : "'", missed, missed == -9999 ? " " : "'", queuenameid);
                else
                    strsql = string.Format("Update [dbo].[svg_ta_wallboardqueues] set [waiting_parameter]= {1}{0}{1} ,[agentsbusy_parameter]= {3}{2}{3} , [agentsavailable_parameter]= {5}{4}{5} , [avgwaitingtime_parameter] = {7}{6}{7} ,[servicelevel_parameter] = {9}{8}{9} ,[missed_parameter]= {11}{10}{11} where wallboardid = {12} and queuenameid = {13}",
                  waiting, waiting == -9999 ? " " : "'", agentsbusy, agentsbusy == -9999 ? " " : "'", agav, agav == -9999 ? " " : "'",
                  avwa, avwa == -9999 ? " " : "'", sele, sele == -9999 ? " " : "'", missed, missed == -9999 ? " " : "'", wallboardid, queuenameid);
                VGglobal.global_log_to_file("admin", strsql, 953, VGglobal.APPLICATION_LOGLEVEL_ID);
                using (SqlCommand cmd = new SqlCommand(strsql, sqlconn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
            }
            // The success reply has the form "0:<wallboardid>:<text 100>". The error path returns
            // a reply that starts with "-1:", so callers can tell the two apart by the part before
            // the first colon.
            return string.Format("0:{0}:{1}", divid, get_tekst_static(100));
        }
        catch (Exception ex)
        {
            string errmess = string.Format("Error in  update_wallboard_subsettings for wallboardid {0} and queuenameid {2} error: {1}", divid, ex.Message, queuenameid);
            VGglobal.global_log_to_file("admin", errmess, 11041);
            return string.Format("-1:{0}", returnstring);
        }
    }

    /// <summary>
    /// Fills the four ref outputs from values cached in session. If a key is missing, ToString on
    /// the null entry throws, and a non-numeric value makes Convert throw. Either way the values
    /// are fetched again. question and userid are used only on that fetch path.
    /// </summary>
    protected void get_licenses_loc(int question, int userid, ref bool enhanced, ref int licensenumberenhanced, ref int licensenumberstandard, ref int licensesystem)
    {
        bool fetch_from_swyx = false;
        try
        {
            if (Session["licenseenhanced"].ToString() == "1")
                enhanced = true;
            else
                enhanced = false;
            licensenumberenhanced = Convert.ToInt32(Session["licensenumberenhanced"].ToString());
            licensenumberstandard = Convert.ToInt32(Session["licensenumberstandard"].ToString());
            licensesystem = Convert.ToInt32(Session["licensesystem"].ToString());

        }
        catch (Exception)
        {
            fetch_from_swyx = true;
        }
        // Values assigned before the exception are overwritten here. get_licenses_glob runs
        // outside the try, so its own exceptions reach the caller. The results are cached back as
        // strings, with enhanced stored as "1" or "0", so later calls skip the fetch.
        if (fetch_from_swyx)
        {
            VGglobal.get_licenses_glob("admin", question, userid, ref enhanced, ref licensenumberenhanced, ref licensenumberstandard, ref licensesystem);
            Session["licenseenhanced"] = enhanced ? "1" : "0";
            Session["licensenumberenhanced"] = Convert.ToString(licensenumberenhanced);
            Session["licensenumberstandard"] = Convert.ToString(licensenumberstandard);
            Session["licensesystem"] = Convert.ToString(licensesystem);
        }
    }


    /// <summary>
    /// Loop through users and delete the one with right name
    /// </summary>
    /// <param name="libManager">The swyx lib manager passed around so we only create one session</param>
    /// <param name="curswyxusername">Name of user to delete</param>
    private static bool delete_user_from_swyx(ref SWConfigDataClientLib.LibManager libManager, string curswyxusername)
    {
        // pos is 5 until a new LibManager is created and 2 after that, which tells the catch log
        // whether the failure came before or after creation. A LibManager is created only when the
        // caller passes null, and the ref parameter hands it back for reuse.
        int pos = 5;
        int curuserid = -1;
        string errmess = string.Format(" delete_defaultlicense_user_from_swyx for user {0}", curswyxusername);
        VGglobal.global_log_to_file("admin", errmess, 1042, VGglobal.APPLICATION_LOGLEVEL_ID);
        try
        {
            if (libManager == null)
            {
                libManager = new SWConfigDataClientLib.LibManager();
                pos = 2;
                libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.AdminUI;
                libManager.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                libManager.Username = Convert.ToString(HttpContext.Current.Session["Username"]);
                libManager.Password = Convert.ToString(HttpContext.Current.Session["Password"]);

            }
            SWConfigDataClientLib.Proxies.Admin.AdminFacade myAdminFacade = libManager.GetAdminFacade();
            SWConfigDataClientLib.Proxies.Admin.UserDeviceSmallMap map;
            // The admin view lists all users. The map output is required by the call but not used
            // here.
            SWConfigDataClientLib.Proxies.Admin.UserAdminView1PrimaryCollection userAdminViews = myAdminFacade.GetUserAdminView1(false, out map);
            foreach (SWConfigDataClientLib.Proxies.Admin.UserAdminView1Entry userEntry in userAdminViews)
            {
                VGglobal.global_log_to_file("admin", string.Format("User {0}, userid = {1} locked = {2}",
                                userEntry.Name, userEntry.UserID, userEntry.Locked), 2233, VGglobal.APPLICATION_LOGLEVEL_ID);
                // Names are compared case-insensitively, and the first match wins.
                if (string.Compare(userEntry.Name, curswyxusername, true) == 0)
                {
                    curuserid = userEntry.UserID;
                    break;
                }
            }
            // Deletion happens only for a positive matched id. When no user matches, nothing is
            // deleted and the method still returns true. It returns false only when an exception
            // was caught.
            if (curuserid > 0)
            {
                SWConfigDataClientLib.Proxies.Users.UserEnum userenum = libManager.GetUserEnum();
                userenum.DeleteUserEntry(curuserid);
            }

        }
        catch (Exception ex)
        {
            errmess = string.Format("{1} Error in delete_defaultlicense_user_from_swyx on CDS  error {0}", ex.Message, pos);
            VGglobal.global_log_to_file("admin", errmess, 1041);
            return false;

        }
        return true;
    }

    /// <summary>
    /// Fills ArrayOfObjects with 10 rows of 5 columns, laid out as the column comment describes.
    /// Parent rows come before their children; for example, group 3 with subgroup 0 comes before
    /// subgroups 1 and 2.
    /// </summary>
    public adminvg()
    {
        // Columns: level, group, subgroup, description, text id
        ArrayOfObjects = new object[,]
        {
            { 1, 0, 0, "Home, create_admin_home", 69 },
            { 2, 0, 0, "Administration", 287 },
            { 2, 1, 0, "Users create_admin_generic(3)", 71 },
            { 2, 2, 0, "Queues create_admin_generic(4)", 100 },
            { 2, 3, 0, "Reports", 288 },
            { 2, 3, 1, "Reporting create_admin_generic(6)", 159 },
            { 2, 3, 2, "SMTP create_admin_smtp", 247 },
            { 2, 4, 0, "Settings", 325 },
            { 2, 4, 1, "Retention create_admin_retention", 326 },
            { 2, 4, 2, "LDAP create_admin_viscon", 327 }
        };
    }

}   // public partial class adminvg : System.Web.UI.Page 
