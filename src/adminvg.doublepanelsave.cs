/*
 * Saves the membership changes made in one admin panel of the page. It walks the rows of a
 * generated table, compares each row's stored and visible check boxes, and deletes or inserts
 * queue membership rows over one SQL connection. Before adding a user it can create or reactivate
 * that user and apply the chosen skin through the configuration data client library. For two panel
 * types it then writes each member's priority and mode. Errors are logged rather than rethrown,
 * and the panel is redrawn only when every row was processed.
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
using System.Data.SqlClient;
using IpPbxBLOB;
using System.DirectoryServices;


public partial class adminvg : System.Web.UI.Page
{
    private void save_doublepanel(int admintype, int recordid)
    {
        // Progress marker that is written into error messages. It stays 1000 unless the
        // configuration manager setup ran, where it becomes 2 and then 3, so a logged error shows
        // how far that setup got.
        int part = 1000;
        try
        {
            VGglobal.global_log_to_file("admin", String.Format("save_doublepanel for admintype = {0} and recordid = {1} ", admintype, recordid), 55, 4);

            // Created lazily at most once per call and reused for every later row that needs a
            // skin change, together with userEnum.
            SWConfigDataClientLib.LibManager m_swMgr = null;

            SWConfigDataClientLib.Proxies.Users.UserEnum userEnum = null;

            // The panel's table id is built from admintype, so admintype 4 looks for gentab0_4;
            // every later control id uses the same admintype prefix.
            string wizid = String.Format("gentab0_{0}", admintype);
            // If a control with this id exists but is not a Table, the cast throws and the outer
            // catch logs it.
            Table div_gen = (Table)Page.FindControl(wizid);

            if (div_gen != null)
            {
                try
                {

                    string connectionString;
                    int gen_rowcount;
                    connectionString = VGglobal.get_registry_generalconnectionstring("admin");
                    // One connection serves every delete, insert and update for all rows and is
                    // closed when this block ends, before the panel is redrawn.
                    using (SqlConnection gen_sqlconnection = new SqlConnection(connectionString))
                    {
                        gen_sqlconnection.Open();



                        // Rows are addressed from 1 up to and including Rows.Count, matching the
                        // index embedded in each row's control ids.
                        int i;
                        gen_rowcount = div_gen.Rows.Count;
                        for (i = 1; i <= gen_rowcount; i++)
                        {
                            // Per row: genassigned holds the stored membership state,
                            // genassignedvis is the box the user sees, and genassignedvischange
                            // marks that the row was touched.
                            wizid = String.Format("genassigned{0}_{1}", admintype, i);
                            string wizid2 = String.Format("genassignedvis{0}_{1}", admintype, i);
                            string wizid3 = String.Format("genassignedvischange{0}_{1}", admintype, i);
                            CheckBox div_assigned = (CheckBox)Page.FindControl(wizid);
                            CheckBox div_assignedvis = (CheckBox)Page.FindControl(wizid2);
                            CheckBox div_assignedvischange = (CheckBox)Page.FindControl(wizid3);
                            // A row missing any of its three boxes is skipped and only logged
                            // below.
                            if (div_assigned != null && div_assignedvis != null && div_assignedvischange != null)
                            {
                                VGglobal.global_log_to_file("admin", String.Format("Checking row {0} assigned = {1} genassigned = {2}", i, div_assigned.Checked, div_assignedvis.Checked), 5290, 4);

                                // Acts only when the visible box differs from the stored state and
                                // the row is flagged as changed. For example, stored true, visible
                                // false and changed true leads to a removal; visible true leads to
                                // an add.
                                if ((div_assigned.Checked != div_assignedvis.Checked) && div_assignedvischange.Checked)
                                {
                                    // An unchecked visible box means removal. is_genrowvisible
                                    // with 0 decides whether it goes ahead; when it returns false
                                    // the visible box is set back to checked.
                                    if (!div_assignedvis.Checked) // remove from queue
                                        if (is_genrowvisible(0, admintype, i, "remove from queue?"))
                                        {
                                            string sql;
                                            Int32 currecordid = -1;
                                            // genrecid2 holds the id of the other side of the
                                            // membership for this row. Non-numeric text makes
                                            // Convert.ToInt32 throw, which stops the whole loop
                                            // via the inner catch.
                                            wizid = String.Format("genrecid2_{0}_{1}", admintype, i);
                                            TextBox curdiv = (TextBox)Page.FindControl(wizid);
                                            if (curdiv != null && curdiv.Text.Length > 0)
                                                currecordid = System.Convert.ToInt32(curdiv.Text);
                                            // Nothing is deleted unless both ids are positive, but
                                            // the stored box is still cleared below.
                                            if (recordid > 0 && currecordid > 0)
                                            {
                                                // For admintype 1, 4 and 11 the page's recordid is
                                                // the queue name id and the row's id is the user.
                                                // For all other types the roles swap, so the same
                                                // table columns are filled the other way round.
                                                switch (admintype)
                                                {
                                                    case 1:
                                                    case 4:
                                                    case 11:

                                                        sql = String.Format("delete from svg_ta_queuemembers where userid = {0} and queuenameid = {1}", currecordid, recordid);
                                                        break;
                                                    default:
                                                        sql = String.Format("delete from svg_ta_queuemembers where userid = {1} and queuenameid = {0}", currecordid, recordid);
                                                        break;
                                                }

                                                VGglobal.global_log_to_file("admin", sql, 881, 4);
                                                using (SqlCommand sqlcommand = new SqlCommand(sql, gen_sqlconnection))
                                                {
                                                    sqlcommand.CommandType = CommandType.Text;
                                                    sqlcommand.ExecuteNonQuery();
                                                }
                                            }
                                            // Clearing the stored state lets the priority step
                                            // below see this row as no longer assigned.
                                            div_assigned.Checked = false;
                                        }
                                        else
                                        {
                                            // Declined removal: the visible box is restored so it
                                            // matches the stored state again.
                                            div_assignedvis.Checked = true;
                                            VGglobal.global_log_to_file("admin", String.Format("Not deleted from queue, visible back to assigned"), 88, 4);
                                        }
                                    else
                                        if (is_genrowvisible(1, admintype, i, "add to queue?"))
                                        {

                                            // The add path. When genrecid2 is empty or not
                                            // positive, the row has no user record yet, so one is
                                            // created or reactivated first.
                                            Int64 curotherrecordid = -1;

                                            wizid = String.Format("genrecid2_{0}_{1}", admintype, i);

                                            TextBox curdiv = (TextBox)Page.FindControl(wizid);
                                            if (curdiv != null && curdiv.Text.Length > 0)
                                                curotherrecordid = System.Convert.ToInt32(curdiv.Text);

                                            if (curotherrecordid <= 0)
                                            {

                                                // genrecid1 holds the user number used both in the
                                                // user table and as the configuration service user
                                                // id.
                                                Int32 curusernumber = -1;
                                                wizid = String.Format("genrecid1_{0}_{1}", admintype, i);
                                                curdiv = (TextBox)Page.FindControl(wizid);
                                                if (curdiv != null && curdiv.Text.Length > 0)
                                                    curusernumber = System.Convert.ToInt32(curdiv.Text);

                                                string username = string.Empty;
                                                if (curusernumber >= 1)
                                                {

                                                    // The user name is read from the third cell, index
                                                    // 2, of the row's generated cells. A missing cell is
                                                    // logged and leaves the name empty, which stops user
                                                    // creation below.
                                                    wizid = String.Format("gencell0_{0}_{1}_{2}", admintype, i, 2); // hacking alert. We know that this cell is now username
                                                    TableCell curcell = (TableCell)Page.FindControl(wizid);
                                                    if (curcell != null)
                                                        username = curcell.Text;
                                                    else
                                                        VGglobal.global_log_to_file("admin", String.Format("could not find cell {1} for user  {0}", curusernumber, wizid), 555, 0);
                                                }

                                                VGglobal.global_log_to_file("admin", String.Format("trying to create user {0} with name {1}", curusernumber, username), 554, 4);


                                                // Both a positive user number and a non-empty name
                                                // are needed. Otherwise curotherrecordid stays -1
                                                // and no membership is inserted.
                                                if (curusernumber > 0 && username.Length > 0)
                                                {

                                                    string sql;
                                                    // A non-zero result is taken as the existing user
                                                    // table id. Zero leads to an insert in which
                                                    // apostrophes in the name are doubled for the SQL
                                                    // literal.
                                                    Int64 curuserid = check_user_already_in_usertabel(gen_sqlconnection, curusernumber);
                                                    if (curuserid == 0) //wasn't there
                                                        sql = String.Format("insert into svg_ta_users ([swyxuserid], [name]) values  ( '{0}' , '{1}')", curusernumber, username.Replace("'", "''"));
                                                    else // just make active
                                                        sql = String.Format("update svg_ta_users set [active] = 1 where [userid] = '{0}'", curuserid);
                                                    VGglobal.global_log_to_file("admin", sql, 3456, 4);
                                                    using (SqlCommand sqlcommand = new SqlCommand(sql, gen_sqlconnection))
                                                    {
                                                        sqlcommand.ExecuteNonQuery();
                                                    }


                                                    if (curuserid == 0) //wasn't there
                                                    {
                                                        // After an insert, the new row's identity is read on
                                                        // the same connection and becomes the id used for
                                                        // the membership.
                                                        sql = String.Format("SELECT CAST(@@IDENTITY AS INT)");
                                                        VGglobal.global_log_to_file("admin", sql, 8888, 4);
                                                        using (SqlCommand sqlcommand = new SqlCommand(sql, gen_sqlconnection))
                                                        {
                                                            curotherrecordid = System.Convert.ToInt32(sqlcommand.ExecuteScalar());

                                                        }
                                                    }
                                                    else
                                                        curotherrecordid = curuserid;

                                                    // Writing the id back into genrecid2 keeps the row's
                                                    // id in line with the database for the rest of this
                                                    // loop iteration, including the priority update.
                                                    wizid = String.Format("genrecid2_{0}_{1}", admintype, i);
                                                    TextBox curdiv3 = (TextBox)Page.FindControl(wizid);
                                                    if (curdiv3 != null)
                                                        curdiv3.Text = System.Convert.ToString(curotherrecordid);

                                                    // The skin is only set for admintype 1 and 11, and
                                                    // only for users created or reactivated in this
                                                    // save, not for users who already had an id.
                                                    if (admintype == 1 || admintype == 11)
                                                    {
                                                        DropDownList dropskinArea = (DropDownList)Page.FindControl(String.Format("skin{0}", admintype));
                                                        if (dropskinArea != null && dropskinArea.SelectedValue != "")
                                                        {

                                                            // Setup uses the login name and password held in the
                                                            // session. If it fails, the error is logged, m_swMgr
                                                            // stays non-null and userEnum stays null. Skin
                                                            // setting is then skipped for this row and, with no
                                                            // retry, for later rows too.
                                                            if (m_swMgr == null)
                                                            {
                                                                try
                                                                {
                                                                    m_swMgr = new SWConfigDataClientLib.LibManager();
                                                                    part = 2;
                                                                    m_swMgr.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.SWYX_INTERNAL;

                                                                    // The service base address is read by VGglobal from
                                                                    // the registry under the admin section.
                                                                    m_swMgr.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                                                                    m_swMgr.Username = Convert.ToString(Session["Username"]);
                                                                    m_swMgr.Password = Convert.ToString(Session["Password"]);

                                                                    part = 3;
                                                                    userEnum = m_swMgr.GetUserEnum();

                                                                }
                                                                catch (Exception e2)
                                                                {
                                                                    VGglobal.global_log_to_file("admin", String.Format("{1} Error in GetUserEnum on CDS  error {0}", e2.Message, part), 1041, 0);


                                                                }



                                                            }

                                                            // Both objects must exist. A failure inside this
                                                            // block is logged and does not stop the membership
                                                            // insert that follows.
                                                            if (m_swMgr != null && userEnum != null)
                                                            {
                                                                try
                                                                {

                                                                    // Narrows the enumeration to the one user number, so
                                                                    // the loop normally visits only that user's entry.
                                                                    userEnum.ExecuteIDFilter(curusernumber);

                                                                    foreach (SWConfigDataClientLib.Proxies.Users.UserEntry userEntry in userEnum.PrimaryCollection)
                                                                    {

                                                                        // The user's configuration is read as a blob, parsed
                                                                        // by UserSettings, given the selected skin name and
                                                                        // written back whole. Other settings in the blob
                                                                        // pass through unchanged.
                                                                        byte[] configdata = userEntry.GetUserConfigData();
                                                                        UserSettings usett = new UserSettings();
                                                                        usett.SetBLOB(configdata);
                                                                        VGglobal.global_log_to_file("admin", string.Format("userid {0} name {1} skin {2}", userEntry.UserID, userEntry.Name, usett.m_szSkinName), 2033, 4);

                                                                        usett.m_szSkinName = dropskinArea.SelectedValue;

                                                                        userEntry.SetUserConfigData(usett.GetBLOB());

                                                                    }

                                                                }
                                                                catch (Exception e2)
                                                                {
                                                                    VGglobal.global_log_to_file("admin", String.Format("{1} Error in setting skin ({2}) on  CDS  error {0}", e2.Message, part, curusernumber), 1041, 0);


                                                                }



                                                            }


                                                        }
                                                    }
                                                }



                                            }
                                            // For admintype 1 the target queue comes from the page
                                            // instead of the parameter: hiddenrecordsubid if set,
                                            // otherwise the first item of queue1. This overwrites
                                            // recordid for every later row in the loop. A
                                            // conversion error sets it to -1, which blocks the
                                            // insert.
                                            if (admintype == 1)
                                            {
                                                DropDownList dropqueuenumbers = (DropDownList)Page.FindControl("queue1");
                                                if (dropqueuenumbers != null)
                                                {
                                                    try
                                                    {
                                                        if (hiddenrecordsubid.Text.Length == 0)
                                                            recordid = System.Convert.ToInt32(dropqueuenumbers.Items[0].Value);
                                                        else
                                                            recordid = System.Convert.ToInt32(hiddenrecordsubid.Text);
                                                    }
                                                    catch (Exception e4)
                                                    {
                                                        VGglobal.global_log_to_file("admin", String.Format("Error converting queuenumber: {0}", e4.Message), 21, 0);
                                                        recordid = -1;
                                                    }
                                                }
                                                else
                                                    VGglobal.global_log_to_file("admin", String.Format("Could not find decision dropdownbox queue1"), 34778, 0);

                                            }
                                            VGglobal.global_log_to_file("admin", String.Format("decision to add user to group curotherrecordid = {0}, recordid = {1}", curotherrecordid, recordid), 34777, 4);
                                            // The insert runs only with two positive ids. For
                                            // example, a new user with id 42 and queue 7 under
                                            // admintype 1 inserts userid 42 and queuenameid 7.
                                            if (curotherrecordid > 0 && recordid > 0)
                                            {
                                                string sql;
                                                // Same role swap as for the delete: admintype 1, 4
                                                // and 11 use recordid as the queue name id.
                                                switch (admintype)
                                                {
                                                    case 1:
                                                    case 4:
                                                    case 11:
                                                        sql = String.Format("insert into svg_ta_queuemembers  (userid , queuenameid) values  ('{0}' , '{1}')", curotherrecordid, recordid);
                                                        break;
                                                    default:
                                                        sql = String.Format("insert into svg_ta_queuemembers  (userid , queuenameid) values  ('{1}' , '{0}')", curotherrecordid, recordid);
                                                        break;
                                                }
                                                VGglobal.global_log_to_file("admin", sql, 883, 4);
                                                using (SqlCommand sqlcommand = new SqlCommand(sql, gen_sqlconnection))
                                                {
                                                    sqlcommand.CommandType = CommandType.Text;
                                                    sqlcommand.ExecuteNonQuery();
                                                }
                                            }
                                            // The stored box is marked assigned even when no
                                            // insert happened because an id was missing.
                                            div_assigned.Checked = true;
                                        }
                                        else
                                        {
                                            // Declined add: the visible box goes back to unchecked
                                            // to match the stored state.
                                            div_assignedvis.Checked = false;
                                            VGglobal.global_log_to_file("admin", String.Format("Not added to queue, visible back to non assigned"), 88, 4);
                                        }
                                }

                                // Only panels 3 and 4 carry priority and mode. The update covers
                                // rows that were just checked and flagged as changed, and rows
                                // already assigned and left untouched. A row unchecked and changed
                                // in this save matches neither case.
                                if ((admintype == 3) || (admintype == 4))
                                    if ((div_assignedvis.Checked && div_assignedvischange.Checked) || (div_assigned.Checked && !div_assignedvischange.Checked))
                                    {
                                        // Defaults apply when a drop-down's selected index is
                                        // outside the mapped cases.
                                        int prior = 5;
                                        int mode = 100;

                                        // The drop-downs sit in columns 3, 4 and 5 of the row, and
                                        // those column numbers are part of their ids.
                                        DropDownList dropwait = (DropDownList)Page.FindControl(String.Format("dropwait_{0}_{1}_{2}", admintype, i, 3));
                                        DropDownList droptime = (DropDownList)Page.FindControl(String.Format("droptime_{0}_{1}_{2}", admintype, i, 4));
                                        DropDownList dropprior = (DropDownList)Page.FindControl(String.Format("dropprior_{0}_{1}_{2}", admintype, i, 5));


                                        if (dropwait != null && droptime != null && dropprior != null)
                                        {

                                            // The id is read again from genrecid2, which may have
                                            // been set earlier in this iteration by the add path.
                                            // It stays -1 when the box is empty.
                                            Int32 curotherrecordid = -1;

                                            wizid = String.Format("genrecid2_{0}_{1}", admintype, i);

                                            TextBox curdiv = (TextBox)Page.FindControl(wizid);
                                            if (curdiv != null && curdiv.Text.Length > 0)
                                                curotherrecordid = System.Convert.ToInt32(curdiv.Text);

                                            // Maps the priority list position to the stored value:
                                            // 0 gives 5, 1 gives 3, 2 gives 7 and 3 gives 0. Other
                                            // indexes keep the default 5.
                                            switch (dropprior.SelectedIndex)
                                            {
                                                case 0: // normal
                                                    prior = 5;
                                                    break;
                                                case 1: // high
                                                    prior = 3;
                                                    break;
                                                case 2: //below normal
                                                    prior = 7;
                                                    break;
                                                case 3: // low
                                                    prior = 0;
                                                    break;
                                            }

                                            // Packs both lists into one number: the time index
                                            // times 100 plus the wait index times 2. For example,
                                            // time index 2 and wait index 3 give 206. The wait
                                            // part stays below 100 only while the wait index is
                                            // under 50.
                                            mode = droptime.SelectedIndex * 100 + dropwait.SelectedIndex * 2;
                                            string sql;
                                            // Panel 4 treats recordid as the queue name id and the
                                            // row id as the user. Panel 3 uses the reverse,
                                            // matching the role swap used for add and remove.
                                            if (admintype == 4)
                                                sql = String.Format("update svg_ta_queuemembers  set mode = {2} , priority = {3} where userid = {0} and  queuenameid= {1}", curotherrecordid, recordid, mode, prior);
                                            else
                                                sql = String.Format("update svg_ta_queuemembers  set mode = {2} , priority = {3} where userid = {1} and  queuenameid= {0}", curotherrecordid, recordid, mode, prior);
                                            VGglobal.global_log_to_file("admin", sql, 883, 4);
                                            using (SqlCommand sqlcommand = new SqlCommand(sql, gen_sqlconnection))
                                            {
                                                sqlcommand.CommandType = CommandType.Text;
                                                sqlcommand.ExecuteNonQuery();
                                            }


                                        }
                                        else
                                        {
                                            // A combined message is logged first, then one line
                                            // for each drop-down that was not found. In that case
                                            // the row's update is skipped.
                                            VGglobal.global_log_to_file("admin", String.Format("Item dropwait_{0}_{1}_3 or item droptime_{0}_{1}_3 or item dropprior_{0}_{1}_5 not found", admintype, i), 883, 0);
                                            if (dropwait == null)
                                                VGglobal.global_log_to_file("admin", String.Format("Item dropwait_{0}_{1}_3 not found", admintype, i), 883, 0);
                                            if (droptime == null)
                                                VGglobal.global_log_to_file("admin", String.Format("Item droptime_{0}_{1}_4 not found", admintype, i), 883, 0);
                                            if (dropprior == null)
                                                VGglobal.global_log_to_file("admin", String.Format("Item dropprior_{0}_{1}_5 not found", admintype, i), 883, 0);

                                        }
                                    }

                            }
                            else
                            {
                                // Only the first two boxes are reported here. A row missing only
                                // the changed flag is skipped without a specific message.
                                if (div_assigned == null)
                                    VGglobal.global_log_to_file("admin", String.Format("id {0} not found", wizid), 99, 0);
                                if (div_assignedvis == null)
                                    VGglobal.global_log_to_file("admin", String.Format("id {0} not found", wizid2), 99, 0);

                            }

                        }
                    } // end sql connection
                    // These calls run after the connection is closed, and only when every row
                    // finished without an exception. Otherwise the inner catch skips them.
                    cleanup_vars(admintype, gen_rowcount);
                    show_genrows(0, admintype);
                    show_genrows(1, admintype);
                }
                catch (Exception e)
                {
                    // Catches failures from opening the connection, parsing ids and running SQL.
                    // The error is logged with the progress marker, and rows already written to
                    // the database stay written.
                    VGglobal.global_log_to_file("admin", String.Format("{1} Error in Butsaveclick   error {0}", e.Message, part), 1041, 0);
                }
            }
            else
                VGglobal.global_log_to_file("admin", String.Format("Table with id {0} not found", wizid), 688, 0);

        }
        catch (Exception e)
        {
            // Last-resort handler for failures outside the connection block, such as the table
            // cast. It logs the error and returns normally.
            VGglobal.global_log_to_file("admin", String.Format("Error in save_doublepanel   error {0}", e.Message), 1041, 0);
        }

    }



}
