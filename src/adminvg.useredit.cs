/*
 * Admin page code that saves edits and builds the edit form for one user. Save_Edit reads the
 * record id from the hidden field, then runs the save helpers chosen by admintype. If no helper
 * signals failure, it clears the id and starts Timer1 to reload the page. create_edit_user reads
 * one user row and adds a heading, a skin dropdown and an after-call-time-mode dropdown to the
 * given panel, then appends the double panel for type 3. The skin controls are hidden when the
 * session value queuecreator is -1.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlTypes;
using System.Data.SqlClient;


public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// admintype picks the save path: 3 and 11 save the skin and double panel, 4 saves queue
    /// settings, and 6 saves report settings. A failed save returns early, so the reload is never
    /// armed and hiddenrecordid keeps its value.
    /// </summary>
    private void Save_Edit(object sender, EventArgs e, int admintype)
    {
        int recordid = 0;
        VGglobal.global_log_to_file("admin", String.Format("Save edit for admintype {0}", admintype), 96, 4);
        try
        {
            // An empty or non-numeric hidden field makes Convert throw, and the catch falls back
            // to 0.
            recordid = Convert.ToInt32(hiddenrecordid.Text);
        }
        catch (Exception)
        {
            //incase it isnt set last time, or isnt set at all we set to 0
            recordid = 0;
        }
        if (admintype == 3 || admintype == 11)
        {
            save_skin_for_user(recordid);
            save_doublepanel(admintype, recordid);
        }

        if (admintype == 4)
        {
            // The id returned here replaces the hidden one, so the double panel is saved against
            // it. A result below 1, for example 0, ends the method before the reload.
            recordid = save_queue_vars(admintype, recordid);
            if (recordid < 1)
                return;
            save_doublepanel(admintype, recordid);
            //get recordid, so we can be sure everything is done on the right ID, reg and edit
        }
        if (admintype == 6)
        {
            try
            {
                // A failure to remove the session entry is only logged and does not stop the
                // report save.
                Session.Remove("reporttypevar");
            }
            catch (Exception exc)
            {
                VGglobal.global_log_to_file("admin", String.Format("error removing session {0}", exc.Message), 123, 4);
            }
            // A negative result stops here, leaving the page as it is and skipping the reload.
            if (save_report_admin(recordid) < 0)
                return;
        }


        // This is reached only when no branch returned early, and 300 ms is the delay before the
        // timer reloads the page.
        hiddenrecordid.Text = "";
        Timer1.Interval = 300; //force a reload
        Timer1.Enabled = true;
    }

    private void create_edit_user(Panel panadmincontenttop, int recordid)
    {
        // pos marks progress (0, then 1034 once the command exists, then 2000 once the
        // reader is open), so the logged exception shows how far the method got.
        int pos = 0;
        // These defaults stay in place when the matching columns are NULL.
        int skinid = -1;
        int aftercalltimemode = 0;
        
        try
        {
            string strSQLConn = VGglobal.get_registry_generalconnectionstring("admin");
            using (SqlConnection SQLConn = new SqlConnection(strSQLConn))
            {
                SQLConn.Open();
                String strSQL = String.Format("select dbo.svg_ta_users.name, dbo.svg_ta_users.swyxuserid , dbo.svg_ta_users.aftercalltimemode from dbo.svg_ta_users where userid = {0}", recordid);
                VGglobal.global_log_to_file("admin", String.Format("Executing {0} in create_edit_user {1} ", strSQL, recordid), 8948, 4);
                using (SqlCommand SQLCmd = new SqlCommand(strSQL, SQLConn))
                {
                    pos = 1034;
                    SQLCmd.CommandType = CommandType.Text;
                    SqlDataReader SQLReader = SQLCmd.ExecuteReader();
                    pos = 2000;
                    // Only the first row is used. With no row, no form controls are added, but the
                    // breaks and the double panel below still are.
                    if (SQLReader.Read())
                    {
                        Label labtitle = new Label();
                        if (!SQLReader.IsDBNull(0))
                            labtitle.Text = String.Format("<h1>{0}</h1>", get_tekst(92).Replace("[Name]", HttpUtility.HtmlEncode(SQLReader.GetString(0))));
                        else
                            labtitle.Text = String.Format("<h1>Edit User '{0}'</h1>", "");
                        labtitle.ID = "edit31";
                        labtitle.EnableViewState = false;
                        panadmincontenttop.Controls.Add(labtitle);
                        add_breaks(panadmincontenttop, 2);

                        Label labintro = new Label();

                        labintro.Text = get_tekst(93);
                        labintro.ID = "edit32";

                        panadmincontenttop.Controls.Add(labintro);
                        add_breaks(panadmincontenttop, 2);

                        int queuecreator = 0;
                        try
                        {
                            // A missing session key converts to 0, and a non-numeric value is
                            // logged and also gives 0. Only -1 hides the skin controls.
                            queuecreator = Convert.ToInt32(Session["queuecreator"]);
                        } catch (Exception exc)
                        {
                            VGglobal.global_log_to_file("admin", String.Format("Error getting queuecreator {0}", exc.Message), 737);
                            queuecreator = 0;
                        }
                        

                        Label labskin = new Label();

                        labskin.Text = get_tekst(30);
                        labskin.ID = "edit33";
                        labskin.Width = 250;
                        labskin.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                        labskin.EnableViewState = false;
                        if (queuecreator == -1)
                            labskin.Style.Add("display", "none");
                        panadmincontenttop.Controls.Add(labskin);
                        if (!SQLReader.IsDBNull(1))
                            skinid = SQLReader.GetInt32(1);
                        if (!SQLReader.IsDBNull(2))
                            aftercalltimemode = SQLReader.GetInt32(2);
                        
                        DropDownList dropskin = new DropDownList();
                        // When hidden, the dropdown is left empty but still added, so a control
                        // with ID skinedit3 is always present.
                        if (queuecreator != -1)
                            fill_drop_with_skins(dropskin, skinid, 161);
                        dropskin.ID = "skinedit3";
                        dropskin.EnableViewState = false;

                        if (queuecreator == -1)
                            dropskin.Style.Add("display", "none");

                        panadmincontenttop.Controls.Add(dropskin);
                        add_breaks(panadmincontenttop, 2);
                        
                        //after call time mode
                        Label lbltm = new Label();

                        lbltm.Text = get_tekst(456);
                        lbltm.ID = "aflab33";
                        lbltm.Width = 250;
                        lbltm.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                        lbltm.EnableViewState = false;
                        panadmincontenttop.Controls.Add(lbltm);
                        DropDownList dropaftertimemode = new DropDownList();
                        dropaftertimemode.ID = "aftercalledit3";
                        // Item values 0 to 3 are the stored aftercalltimemode codes, and their
                        // texts come from entries 457, 458, 459 and 498.
                        ListItem aftit1 = new ListItem();
                        aftit1.Text = get_tekst(457);
                        aftit1.Value = "0";
                        dropaftertimemode.Items.Add(aftit1);
                        ListItem aftit2 = new ListItem();
                        aftit2.Text = get_tekst(458);
                        aftit2.Value = "1";
                        dropaftertimemode.Items.Add(aftit2);
                        ListItem aftit3 = new ListItem();
                        aftit3.Text = get_tekst(459);
                        aftit3.Value = "2";
                        dropaftertimemode.Items.Add(aftit3);
                        ListItem aftit4 = new ListItem();
                        aftit4.Text = get_tekst(498);
                        aftit4.Value = "3";
                        dropaftertimemode.Items.Add(aftit4);
                        // The stored mode is preselected only for a positive record id. A stored
                        // value outside 0 to 3 makes the setter throw, which the outer catch logs
                        // with progress 2000.
                        if (recordid > 0)
                            dropaftertimemode.SelectedValue = Convert.ToString(aftercalltimemode);

                        panadmincontenttop.Controls.Add(dropaftertimemode);

                        
                    }
                    // The reader is not in a using block, so it is closed here, before the
                    // connection is disposed.
                    SQLReader.Close();
                }
            }
            add_breaks(panadmincontenttop, 2);
            // Type 3 matches the admintype 3 branch of Save_Edit.
            create_doublepanel(panadmincontenttop, 3, recordid);

        }

        catch (Exception exc)
        {
            // The progress marker comes first in the message, before the exception text.
            VGglobal.global_log_to_file("admin", String.Format("{1} exception error in create_edit_user: {0}", exc.Message, pos), 55552);
        }
    }
}
