/*
 * Builds the admin page's paired list panels and keeps the add-on's copy of phone-system users,
 * groups and memberships current. create_doublepanel lays out labels, a group dropdown, two search
 * boxes, header and content panels and a column of move buttons, all suffixed with the admintype
 * number, and fills the dropdown through fill_drop_with_groups. fill_drop_with_groups reads
 * svg_ta_swyxgroups, which only get_users_and_groups_for_queue fills, so the group list shows only
 * what the last sync stored. fill_drop_with_queues lists active queues and picks the one named in
 * hiddenrecordsubid. Every database method gets its connection string from VGglobal and logs
 * errors instead of throwing.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.DirectoryServices;
using System.Data.SqlClient;
using System.Data;
using System.Net.Mail;
using Microsoft.Win32;
using System.Security.Cryptography;
public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Holds the queue id that fill_drop_with_queues should preselect; when empty, the first active
    /// queue row is chosen instead.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox hiddenrecordsubid;

    /// <summary>
    /// Appends controls to pan0 in HTML order, so the order of the Controls.Add calls is the page
    /// layout: header labels, left toolbar, right search box, two header panels, two scrolling
    /// content panels with the button column between them. Every ID ends in _admintype, which keeps
    /// IDs unique when several double panels share one page, and the same number is passed to the
    /// client script calls. curselitem is only handed on to both create_gentable calls.
    /// </summary>
    private void create_doublepanel(Panel pan0, int admintype, int curselitem)
    {
        // Only type 1 wraps the left label in its own searchleft1 div, which is closed again right
        // after the label is added.
        if (admintype == 1)
        {
            Literal literdiv = new Literal();
            literdiv.Text = "<div class=\"searchleft1\">";
            pan0.Controls.Add(literdiv);
        }
        Label lab = new Label();
        // Label texts come in three sets: 104 uses texts 487 and 488, types 3, 6 and 9 use 95 and
        // 96, and every other type uses 32 and 33.
        if (admintype == 104)
            lab.Text = get_tekst(487);
        else
        {
            if (admintype == 3 || admintype == 6 || admintype == 9)
                lab.Text = get_tekst(95);
            else
                lab.Text = get_tekst(32);
        }
        lab.ID = String.Format("lab42_{0}", admintype);
        lab.Style.Add(System.Web.UI.HtmlTextWriterStyle.FontWeight, "bold");
        // Types 1, 3 and 4 get a 34% left label, all others 54%, which moves where the right label
        // starts.
        if (admintype == 1 || admintype == 3 || admintype == 4)
        {
            lab.Style.Add(System.Web.UI.HtmlTextWriterStyle.Width, "34%");
        }
        else
        {
            lab.Style.Add(System.Web.UI.HtmlTextWriterStyle.Width, "54%");
        }
        lab.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
        lab.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
        lab.Style.Add(System.Web.UI.HtmlTextWriterStyle.Display, "inline-block");
        pan0.Controls.Add(lab);
        if (admintype == 1)
        {
            Literal literdivend = new Literal();
            literdivend.Text = "</div>";
            pan0.Controls.Add(literdivend);
        }
        Label lab1 = new Label();
        if (admintype == 104)
            lab1.Text = get_tekst(488);
        else
        {
            if (admintype == 3 || admintype == 6 || admintype == 9)
                lab1.Text = get_tekst(96);
            else
                lab1.Text = get_tekst(33);
        }
        lab1.ID = String.Format("lab43_{0}", admintype);
        lab1.Style.Add(System.Web.UI.HtmlTextWriterStyle.FontWeight, "bold");
        if (admintype == 1)
            lab1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "5%");
        else
            lab1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "0px");
        lab1.Style.Add(System.Web.UI.HtmlTextWriterStyle.PaddingLeft, "0px");
        lab1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
        lab1.Style.Add(System.Web.UI.HtmlTextWriterStyle.Display, "inline-block");
        pan0.Controls.Add(lab1);
        Literal line0 = new Literal();
        line0.Text = "<br />";
        pan0.Controls.Add(line0);
        Literal liter1 = new Literal();
        // Opens the toolbar wrapper whose class depends on the type; the matching closing div is
        // added after the left search box.
        if (admintype == 1)
            liter1.Text = "<div class=\"searchleft1\">";
        else if (admintype == 3 || admintype == 4)
            liter1.Text = "<div class=\"searchleft34\">";
        else
            liter1.Text = "<div class=\"searchleft\">";
        pan0.Controls.Add(liter1);
        DropDownList drop = new DropDownList();
        drop.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "0px");
        drop.ID = String.Format("genlgroup_{0}", admintype);
        drop.AutoPostBack = false;
        // With AutoPostBack off, a selection change only runs groupchange in the browser, and the
        // script's return value decides whether the default change handling goes on.
        drop.Attributes.Add("onchange", String.Format("return groupchange({0})", admintype));
        drop.Width = 100;
        // Types 3, 6, 9 and 104 still get the dropdown with its ID, but it is hidden and left
        // empty; every other type gets the group list.
        switch (admintype)
        {
            case 3:
            case 6:
            case 9:
            case 104:
                drop.Style.Add("display", "none");
                break;
            default:
                // fill_drop_with_groups also sets the width to 150, which replaces the 100
                // assigned above.
                fill_drop_with_groups(drop);
                break;
        }
        pan0.Controls.Add(drop);
        TextBox tb = new TextBox();
        tb.ID = String.Format("genlsearchbox_{0}", admintype);
        tb.Style.Add(System.Web.UI.HtmlTextWriterStyle.Width, "9vw");
        tb.Style.Add("float", "right");
        tb.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "1px");
        tb.Attributes["placeholder"] = get_tekst(0);
        // The first argument of genkeyup tells the sides apart: 0 for this left box, 1 for the
        // right box below.
        tb.Attributes.Add("onkeyup", String.Format("return genkeyup(0,{0});", admintype));
        pan0.Controls.Add(tb);
        Literal liter2 = new Literal();
        liter2.Text = "</div>";
        pan0.Controls.Add(liter2);
        TextBox tb1 = new TextBox();
        tb1.ID = String.Format("genrsearchbox_{0}", admintype);
        tb1.Style.Add(System.Web.UI.HtmlTextWriterStyle.Width, "9vw");
        tb1.Style.Add("float", "right");
        if (admintype == 1)
            tb1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginRight, "3%");
        else
            tb1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginRight, "1%");
        tb1.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginBottom, "1px");
        tb1.Attributes["placeholder"] = get_tekst(0);
        tb1.Attributes.Add("onkeyup", String.Format("return genkeyup(1,{0});", admintype));
        pan0.Controls.Add(tb1);
        Literal line2 = new Literal();
        line2.Text = "<br />";
        pan0.Controls.Add(line2);
        Literal liter3 = new Literal();
        liter3.Text = "<div>";
        pan0.Controls.Add(liter3);
        // The header panels are given Center and then Left alignment; the later Left assignment is
        // the one rendered.
        Panel pan11 = new Panel();
        pan11.HorizontalAlign = HorizontalAlign.Center;
        pan11.ID = String.Format("pan15_{0}", admintype);
        pan11.BorderWidth = 1;
        pan11.Style.Add("border-bottom-width", "0px");
        if (admintype == 1)
            pan11.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");
        pan11.HorizontalAlign = HorizontalAlign.Left;
        if (admintype == 3 || admintype == 4)
            pan11.CssClass = "leftdoublepanelheadersmall";
        else
            pan11.CssClass = "leftdoublepanelheader";
        pan0.Controls.Add(pan11);

        Panel pan12 = new Panel();
        pan12.HorizontalAlign = HorizontalAlign.Center;
        pan12.ID = String.Format("pan16_{0}", admintype);
        pan12.BorderWidth = 1;
        pan12.Style.Add("border-bottom-width", "0px");
        pan12.HorizontalAlign = HorizontalAlign.Left;
        if (admintype == 1)
            pan12.CssClass = "rightdoublepanelheader1";
        else
        {
            // Types 11, 6, 9, 104 and 109 share the rightdoublepanelheader11 class, type 1 has its
            // own, and the rest use the plain one.
            if (admintype == 11 || admintype == 6 || admintype == 9 || admintype == 104 || admintype == 109)
                pan12.CssClass = "rightdoublepanelheader11";
            else
                pan12.CssClass = "rightdoublepanelheader";
        }
        pan0.Controls.Add(pan12);
        // The header pair is passed with the flag true; the content pair further down goes through
        // the same method with false.
        create_gentable(pan11, pan12, true, admintype, curselitem);
        Literal line1 = new Literal();
        line1.Text = "<br />";
        pan0.Controls.Add(line1);
        Panel pan2 = new Panel();
        pan2.HorizontalAlign = HorizontalAlign.Center;
        pan2.ID = String.Format("pan4_{0}", admintype);
        pan2.BorderWidth = 1; ;
        if (admintype == 1)
            pan2.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginLeft, "32px");

        pan2.Style.Add(System.Web.UI.HtmlTextWriterStyle.OverflowY, "scroll");
        pan2.HorizontalAlign = HorizontalAlign.Left;
        // The else branches bind to the nearest if: type 4 gets the small queue class, type 1 the
        // queue class, type 3 the small class, and every other type the plain content class.
        if (admintype == 4 || admintype == 1)
            if (admintype == 4)
                pan2.CssClass = "leftdoublepanelcontentqueuesmall";
            else
                pan2.CssClass = "leftdoublepanelcontentqueue";
        else
        {
            if (admintype == 3)
                pan2.CssClass = "leftdoublepanelcontentsmall";
            else
                pan2.CssClass = "leftdoublepanelcontent";
        }
        pan0.Controls.Add(pan2);
        Panel pan3 = new Panel();
        pan3.HorizontalAlign = HorizontalAlign.Center;
        pan3.ID = String.Format("pan5_{0}", admintype);

        // Type 4 gets buttonpanelqueue, type 1 gets buttonpanel1, and all other types get
        // buttonpanel.
        if (admintype == 4)
            pan3.CssClass = "buttonpanelqueue";
        else
            if (admintype == 1)
                pan3.CssClass = "buttonpanel1";
            else
                pan3.CssClass = "buttonpanel";
        pan3.Style.Add(System.Web.UI.HtmlTextWriterStyle.BackgroundColor, "white");
        pan0.Controls.Add(pan3);
        // The four buttons differ only in the step passed to doublepanelmove: 2 for >>, 1 for >,
        // -1 for < and -2 for <<. Returning the script's result from onclick lets it cancel the
        // postback these Button controls would otherwise cause.
        Button but = new Button();
        but.Text = ">>";
        but.ID = String.Format("right2_{0}", admintype);
        but.Width = 30;
        but.Height = 30;
        but.Style.Add("padding-left", "0px");
        but.Style.Add("padding-right", "0px");
        but.CssClass = "buttonlook2";
        but.Attributes.Add("onclick", String.Format("return doublepanelmove(2,{0});", admintype));
        pan3.Controls.Add(but);
        Literal liter = new Literal();
        liter.Text = "<br />";
        // These line-break literals have no state to keep, so view state is turned off for them.
        liter.EnableViewState = false;
        pan3.Controls.Add(liter);
        but = new Button();
        but.Text = ">";
        but.ID = String.Format("right1_{0}", admintype);
        but.Width = 30;
        but.Height = 30;
        but.Style.Add("padding-left", "0px");
        but.Style.Add("padding-right", "0px");
        but.Attributes.Add("onclick", String.Format("return doublepanelmove(1,{0});", admintype));
        but.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "10px");
        but.CssClass = "buttonlook2";
        pan3.Controls.Add(but);
        liter = new Literal();
        liter.Text = "<br />";
        liter.EnableViewState = false;
        pan3.Controls.Add(liter);
        but = new Button();
        but.Text = "<";
        but.ID = String.Format("leftt1_{0}", admintype);
        but.Width = 30;
        but.Height = 30;
        but.Style.Add("padding-left", "0px");
        but.Style.Add("padding-right", "0px");
        but.CssClass = "buttonlook2";
        but.Attributes.Add("onclick", String.Format("return doublepanelmove(-1,{0});", admintype));
        but.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "10px");
        pan3.Controls.Add(but);
        liter = new Literal();
        liter.Text = "<br />";
        liter.EnableViewState = false;
        pan3.Controls.Add(liter);
        but = new Button();
        but.Text = "<<";
        but.ID = String.Format("leftt2_{0}", admintype);
        but.Width = 30;
        but.Height = 30;
        but.Style.Add("padding-left", "0px");
        but.Style.Add("padding-right", "0px");
        but.CssClass = "buttonlook2";
        but.Attributes.Add("onclick", String.Format("return doublepanelmove(-2,{0});", admintype));
        but.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "10px");
        pan3.Controls.Add(but);
        Panel pan4 = new Panel();
        pan4.HorizontalAlign = HorizontalAlign.Left;
        pan4.ID = String.Format("pan6_{0}", admintype);
        pan4.BorderWidth = 1; ;
        // Same nesting as the left panel: 4 gets the big queue class, 1 the queue class, 3 the big
        // class, and the rest the plain content class.
        if (admintype == 4 || admintype == 1)
            if (admintype == 4)
                pan4.CssClass = "rightdoublepanelcontentqueuebig";
            else
                pan4.CssClass = "rightdoublepanelcontentqueue";
        else
        {
            if (admintype == 3)
                pan4.CssClass = "rightdoublepanelcontentbig";
            else
                pan4.CssClass = "rightdoublepanelcontent";
        }
        pan4.Style.Add(System.Web.UI.HtmlTextWriterStyle.OverflowY, "scroll");

        pan0.Controls.Add(pan4);
        // Content rows go into the scrolling panels pan2 and pan4, which sit on either side of the
        // button column.
        create_gentable(pan2, pan4, false, admintype, curselitem);
        Literal litend = new Literal();
        litend.Text = "</div>";
        pan0.Controls.Add(litend);
        Literal linebr1 = new Literal();
        // clear both ends the float-right layout of the search boxes so that later content starts
        // below the panels.
        linebr1.Text = "<br clear=\"both\" />";
        pan0.Controls.Add(linebr1);

    }
    /// <summary>
    /// Rebuilds the three mirror tables from the phone system and then pushes the active queue
    /// names back. Statements run one at a time on one connection with no transaction, so an
    /// exception at any step ends the whole run in the outer catch and leaves the tables filled up
    /// to that point. licenseuserid selects the user whose name is written into the swyxusername
    /// global setting.
    /// </summary>
    private void get_users_and_groups_for_queue(int licenseuserid)
    {
        SqlConnection gendataconn;
        SWConfigDataClientLib.LibManager SwyxService;
        SWConfigDataClientLib.Proxies.Admin.UserDeviceSmallMap userDeviceMap;
        SWConfigDataClientLib.Proxies.Admin.UserAdminView1PrimaryCollection userCollection;
       
        try
        {
            //Create connection to General
            string s = VGglobal.get_registry_generalconnectionstring("admin");
            // The using block disposes the connection whenever the method leaves it, including on
            // exceptions.
            using (gendataconn = new SqlConnection(s))
            {
                gendataconn.Open();
                SwyxService = new SWConfigDataClientLib.LibManager();
                SwyxService.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.WindowsIntegrated;
                SwyxService.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                // Credentials come from the session; a missing entry becomes an empty string
                // through Convert.ToString.
                SwyxService.Username = Convert.ToString(Session["username"]);
                SwyxService.Password = Convert.ToString(Session["password"]);


                var admincollections = SwyxService.GetAdminFacade();

                userCollection = admincollections.GetUserAdminView1(false, out userDeviceMap);

                // All three tables are emptied before the inserts below, which add rows without
                // checking for existing ones; members go first, then groups, then users.
                using (SqlCommand sqlcommand = new SqlCommand("delete from svg_ta_swyxgroupmembers", gendataconn))
                {
                    sqlcommand.CommandType = CommandType.Text;
                    sqlcommand.ExecuteNonQuery();
                }
                using (SqlCommand sqlcommand = new SqlCommand("delete from svg_ta_swyxgroups", gendataconn))
                {
                    sqlcommand.CommandType = CommandType.Text;
                    sqlcommand.ExecuteNonQuery();
                }
                using (SqlCommand sqlcommand = new SqlCommand("delete from svg_ta_swyxusers", gendataconn))
                {
                    sqlcommand.CommandType = CommandType.Text;
                    sqlcommand.ExecuteNonQuery();
                }
                foreach (SWConfigDataClientLib.Proxies.Admin.UserAdminView1Entry entry in userCollection)
                {
                    // Logs every user the service returns, locked ones included, before any
                    // filtering.
                    VGglobal.global_log_to_file("admin", String.Format("User {0}, userid = {1} locked = {2}", entry.Name, entry.UserID, entry.Locked), 2233, 4);
                    // A user whose lock flag is null counts as unlocked and is kept.
                    if (entry.IsLockedNull || (!entry.Locked))
                    {
                        // String.Compare with ignoreCase true drops these fixed account names in
                        // any letter case, so "fax" is skipped just like "Fax".
                        if (String.Compare(entry.Name, "MobileExtensionManager", true) != 0 &&
                        String.Compare(entry.Name, "CTI+", true) != 0 &&
                        String.Compare(entry.Name, "Conference", true) != 0 &&
                        String.Compare(entry.Name, "Fax", true) != 0 &&
                        String.Compare(entry.Name, "Operator", true) != 0 &&
                        String.Compare(entry.Name, "VisualGroups Service", true) != 0 &&
                        String.Compare(entry.Name, "VG_License_user", true) != 0)
                         {
                            String one = "insert into svg_ta_swyxusers (swyxuserid, swyxusername) values (@swyxuserid, @swyxusername)";
                            using (SqlCommand sqlcommand = new SqlCommand(one, gendataconn))
                            {
                                sqlcommand.CommandType = CommandType.Text;
                                sqlcommand.Parameters.AddWithValue("@swyxuserid", entry.UserID);
                                sqlcommand.Parameters.AddWithValue("@swyxusername", entry.Name);
                                sqlcommand.ExecuteNonQuery();
                            }
                            VGglobal.global_log_to_file("admin", String.Format("This user {0} {1} in list",entry.Name,entry.UserID),77,4);
                            // Only the user whose id equals licenseuserid has its name copied into
                            // svg_ta_globalsettings. The inner try means a failed update is logged
                            // and the loop goes on with the next user.
                            if (entry.UserID == licenseuserid)
                            {
                                {
                                    try
                                    {
                                        one = "update svg_ta_globalsettings set settingvalue = @settingvalue where settingname = 'swyxusername'";
                                        using (SqlCommand mylogicnew = new SqlCommand(one, gendataconn))
                                        {
                                            mylogicnew.CommandType = CommandType.Text;
                                            mylogicnew.Parameters.AddWithValue("@settingvalue", entry.Name);
                                            mylogicnew.ExecuteNonQuery();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        VGglobal.global_log_to_file("admin", String.Format("Error updating VG_licenseusername {0}", ex.Message), 239, 0);
                                    }
                                }

                            }



                        }
                    }

                }
                // Any user id that appears in svg_ta_queuenames, active or not, is removed again,
                // so queue accounts never remain in the user list.
                using (SqlCommand sqlcommand = new SqlCommand("delete from svg_ta_swyxusers where swyxuserid in (select swyxuserid from svg_ta_queuenames)", gendataconn))
                {
                    sqlcommand.CommandType = CommandType.Text;
                    sqlcommand.ExecuteNonQuery();
                }

                // Groups are all inserted without filtering, and their members are inserted even
                // when the member was skipped as locked or excluded above, so
                // svg_ta_swyxgroupmembers can hold user ids missing from svg_ta_swyxusers.
                SWConfigDataClientLib.Proxies.Admin.GroupAdminView1PrimaryCollection groupCollection = admincollections.GetGroupAdminView1();
                foreach (SWConfigDataClientLib.Proxies.Admin.GroupAdminView1Entry groupentry in groupCollection)
                {
                    {
                        String one = "insert into svg_ta_swyxgroups (swyxgroupid, swyxgroupname) values (@swyxgroupid, @swyxgroupname)";
                        using (SqlCommand sqlcommand = new SqlCommand(one, gendataconn))
                        {
                            sqlcommand.CommandType = CommandType.Text;
                            sqlcommand.Parameters.AddWithValue("@swyxgroupid", groupentry.GroupID);
                            sqlcommand.Parameters.AddWithValue("@swyxgroupname", groupentry.Name);
                            sqlcommand.ExecuteNonQuery();
                        }
                        VGglobal.global_log_to_file("admin", String.Format("swyxgroup {0}, swyxgroupdid = {1} internalname = {2}",
                        groupentry.Name, groupentry.GroupID, groupentry.InternalName), 2233, 4);
                    
                        // Runs one service query per group filtered by its id and reads the first
                        // result; if a query returns no entry, the [0] index throws and the outer
                        // catch ends the sync.
                        SWConfigDataClientLib.Proxies.Groups.GroupEnum query = SwyxService.GetGroupEnum();
                        query.ExecuteIDFilter(groupentry.GroupID);
                        foreach (SWConfigDataClientLib.Proxies.Groups.MembershipEntry memberentry in query.PrimaryCollection[0].MembershipEntryCollection)
                        {
                            VGglobal.global_log_to_file("admin", String.Format("group {0}, user = {1} ",
                             groupentry.Name, memberentry.UserID), 2233, 4);

                            one = "insert into svg_ta_swyxgroupmembers (swyxgroupid, swyxuserid) values (@swyxgroupid, @swyxuserid)";
                            using (SqlCommand sqlcommand = new SqlCommand(one, gendataconn))
                            {
                                sqlcommand.CommandType = CommandType.Text;
                                sqlcommand.Parameters.AddWithValue("@swyxgroupid", groupentry.GroupID);
                                sqlcommand.Parameters.AddWithValue("@swyxuserid", memberentry.UserID);
                                sqlcommand.ExecuteNonQuery();
                            }

                        }

                    }
                }

                VGglobal.global_log_to_file("admin", "going to sync swyxusernames",7776,4);
                // Copies the current name onto every svg_ta_users row whose swyxuserid matches a
                // mirrored user; rows with no match keep their old name.
                using (SqlCommand sqlcommand = new SqlCommand(@"update ag set ag.name = sw.swyxusername from dbo.svg_ta_users ag inner join dbo.svg_ta_swyxusers sw on ag.swyxuserid = sw.swyxuserid  ", gendataconn))
                {
                    sqlcommand.CommandType = CommandType.Text;
                    sqlcommand.ExecuteNonQuery();
                }
                VGglobal.global_log_to_file("admin", "Going to sync queuenames from VG to CDS", 7777, 4);
                // Only active queues are sent back; a row with a null name or null user id is
                // logged and skipped instead of ending the loop.
                using (SqlCommand sqlcommand = new SqlCommand(@"select queuename , swyxuserid from svg_ta_queuenames where active = 1", gendataconn))
                {
                    sqlcommand.CommandType = CommandType.Text;
                    SqlDataReader datareader0 = sqlcommand.ExecuteReader();
                    // Read followed by do/while visits every row once, and an empty result runs
                    // nothing.
                    if (datareader0.Read())
                    {
                        do
                        {
                            Boolean skip = false;
                            String queuename = string.Empty;
                            if (!datareader0.IsDBNull(0))
                                queuename = datareader0.GetString(0);
                            else
                            {
                                skip = true;
                                queuename = string.Empty;
                            }
                            int actualswyxuserid;
                            if (!datareader0.IsDBNull(1))
                                actualswyxuserid = datareader0.GetInt32(1);
                            else
                            {
                                skip = true;
                                actualswyxuserid = -1;
                            }
                            if (!skip)
                            {
                                String actualpassword = "";
                                // Each queue's stored name is handed to
                                // swyx_currentqueueuser_newname with its user id, a null first
                                // argument and an empty password passed by ref, one call per row
                                // while the reader stays open.
                                swyx_currentqueueuser_newname(null, queuename, ref actualpassword, actualswyxuserid);
                            }
                            else
                            {
                                VGglobal.global_log_to_file("admin", "Incorrect record in queuenames",556,0);
                            }
                        } while (datareader0.Read());
                    }
                    datareader0.Close();
                }

                VGglobal.global_log_to_file("admin", "Going to sync queuenames from VG to CDS, done", 7777, 4);


            }
        }
        catch (Exception e)
        {
            // The exception is only logged; the caller gets no signal, and the page continues with
            // whatever the tables hold.
            VGglobal.global_log_to_file("admin", String.Format("Error in loading users and groups from Swyx master {0}", e.Message), 118, 0);

        }
       
        
    }
    /// <summary>
    /// Reads installationpath from the HKLM key. A missing value yields the empty default, and a
    /// missing key makes OpenSubKey return null, so GetValue throws, the catch logs it and the
    /// method returns an empty string.
    /// </summary>
    private static string get_registry_installationpath()
    {
        string regpath = string.Empty;
        try
        {
            //Get registered installationpath
            RegistryKey rk = Registry.LocalMachine;
            RegistryKey subKey = rk.OpenSubKey("SOFTWARE\\Swyx\\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
            regpath = subKey.GetValue("installationpath", String.Empty).ToString();
            subKey.Close();
            rk.Close();
        }
        catch (Exception e)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error in getting registryvalue installationpath error {0}", e.Message),1039,0);
        }
        return (regpath);
    }
    /// <summary>
    /// Adds a placeholder item with value -1 first and then one item per stored group, ordered by
    /// group id. Rows with a null id or name are skipped. On a database error the items added so
    /// far stay and the error is only logged. Items are appended, so calling this twice on one
    /// dropdown lists every group twice.
    /// </summary>
    private void fill_drop_with_groups(DropDownList dropgroup)
    {
        VGglobal.global_log_to_file("admin", "fill_drop_with_groups", 587, 4);
        try
        {
            ListItem item = new ListItem();
            item.Value = "-1";
            dropgroup.Width = 150;
            item.Text = get_tekst(34);
            dropgroup.Items.Add(item);
            //Create connection to General
            string s = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection gendataconn = new SqlConnection(s))
            {
                gendataconn.Open();

                // The format string has no placeholders, so String.Format returns the query
                // unchanged.
                string sqlstring = String.Format("select dbo.svg_ta_swyxgroups.swyxgroupid, dbo.svg_ta_swyxgroups.swyxgroupname from svg_ta_swyxgroups order by swyxgroupid", 0);
                using (SqlCommand sqlcommand = new SqlCommand(sqlstring, gendataconn))
                {
                    sqlcommand.CommandType = CommandType.Text;
                    SqlDataReader datareader0 = sqlcommand.ExecuteReader();
                    if (datareader0.Read())
                    {
                        do
                        {
                            if (!datareader0.IsDBNull(0) && !datareader0.IsDBNull(1))
                            {
                                ListItem item1 = new ListItem();
                                item1.Value = Convert.ToString(datareader0.GetInt32(0));
                                item1.Text = datareader0.GetString(1);
                                dropgroup.Items.Add(item1);
                            }
                        } while (datareader0.Read());
                    }
                    datareader0.Close();
                }
            }
        }
        catch (Exception e)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error in fill_drop_with_groups  error {0}", e.Message),1041,0);
        }
    }
    /// <summary>
    /// Appends the active queues as "Queue id - name" items and returns the id to select. With
    /// hiddenrecordsubid "7" and rows 3, 7 and 9 it returns 7. With an empty field the first row
    /// wins and 3 is returned. An id with no matching row returns 0.
    /// </summary>
    private int fill_drop_with_queues(DropDownList curdrop)
    {
        int lookedforid = -1;
        int counter = 1;
        int foundid = 0;
        VGglobal.global_log_to_file("admin", "fill_drop_with_queues", 587, 4);
        try
        {
            
            // Text that is not a number makes Convert.ToInt32 throw before any query runs, so the
            // catch logs it, nothing is added and 0 is returned.
            if (hiddenrecordsubid.Text.Length > 0)
                lookedforid = Convert.ToInt32(hiddenrecordsubid.Text);



            //Create connection to General
            string s = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection gendataconn = new SqlConnection(s))
            {
                gendataconn.Open();

                string sqlstring = String.Format("select dbo.svg_ta_queuenames.queuenameid, dbo.svg_ta_queuenames.queuename from svg_ta_queuenames where svg_ta_queuenames.active = 1 order by queuenameid", 0);
                using (SqlCommand sqlcommand = new SqlCommand(sqlstring, gendataconn))
                {
                    sqlcommand.CommandType = CommandType.Text;
                    SqlDataReader datareader0 = sqlcommand.ExecuteReader();
                    if (datareader0.Read())
                    {
                        do
                        {
                            if (!datareader0.IsDBNull(0) && !datareader0.IsDBNull(1))
                            {
                                int queueid = datareader0.GetInt32(0);
                                // The first-row default only applies while counter is 1; if that
                                // first row has a null column, no default is taken and 0 stays
                                // unless an explicit id matches.
                                if ((counter == 1 && lookedforid == -1) || (queueid == lookedforid))
                                    foundid = queueid;
                                ListItem item1 = new ListItem();
                                item1.Value = Convert.ToString(datareader0.GetInt32(0));
                                item1.Text = String.Format("Queue {0} - {1}", datareader0.GetInt32(0), datareader0.GetString(1));
                                curdrop.Items.Add(item1);

                            }
                            // counter rises for every row read, skipped ones included, so it
                            // counts rows rather than items added.
                            counter++;
                        } while (datareader0.Read());
                    }
                }
            }



        }
        catch (Exception e)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error in fill_drop_with_queues  error {0}", e.Message),1041,0);
        }
        // 0 means no row matched or the method failed, which callers have to treat as no
        // selection.
        return foundid;
    }
}
