/*
 * Builds the server-side admin form for creating or editing one call queue. It adds labels, text
 * boxes, drop-down lists, a checkbox and raw HTML literals to a panel in a fixed order. All
 * database reads happen first, over one connection, into local variables. The connection is closed
 * before any control is built, and each control then takes the stored value when recordid is
 * positive, or a hard-coded or global default otherwise. Several groups of controls sit inside
 * literal div tags whose class or style sets their first visibility, and onchange attributes hook
 * the client scripts chg_wrap, chg_strat, chg_lur and chg_cat to the matching lists. Any exception
 * is logged and stops the build, leaving the controls already added in the panel.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class adminvg : System.Web.UI.Page
// Purpose Admin program for virtual groups and queues
{
    /// <summary>
    /// Adds the queue form to panadmincontenttop: recordid above zero means edit that queue, zero
    /// or less means create a new one. Every later branch on recordid &gt; 0 picks stored value
    /// versus default, so these checks must stay in step with the single query branch below.
    /// Control IDs are fixed strings, so they must stay unique within the page's naming container.
    /// </summary>
    void create_edit_queue(System.Web.UI.WebControls.Panel panadmincontenttop, int recordid)
    {
        // We define false because we dont display this as a default option
        // It needs to be enabled... Modify default if you want this as default
        // license_enhanced_queue
        bool license_enhanced_queue=false;
        // Get default settings
        int license_maxqueues=0;
        int license_allowshow=0;
        int license_qmanager=-1;

        // Fills the four license values through ref. Only license_enhanced_queue is read later in
        // this method, where it decides whether the categorize block and its member panel are
        // wrapped in a hidden div.
        get_licenses_loc(3, -1, ref license_enhanced_queue,ref license_maxqueues,ref license_allowshow,ref license_qmanager);
        // Load from database
        int wrapuptime = 0;
        string forward_nousernumber = string.Empty;
        string waitingtimeexc = string.Empty;
        int maxwaitingtime = 0;
        string queuename = string.Empty;
        int strat = 0;
        int language = 0;
        int ringtime = 15; // default if type=queue
        // We dont have a default installation setting yet
        bool allowusers = true;
        string holdmusic = string.Empty;
        int lastusermode=0;
        int lastusercallwithinseconds=0;
        int lastuserwaitforuserseconds = 0;
        int routingoptionwithoutprio = 0;

        int categorizemode = 0;

        int rangmodeannounce = 1;
        int offercallback = 0;
        int callvalidminseconds = 0;

        string strSQL = string.Empty;

        VGglobal.global_log_to_file("admin", string.Format("create_edit_queue {0}", recordid),888,(int)VGglobal.LoggingLevel.Debug);
        // One try covers both the database work and the control building, so a failure anywhere
        // ends at the single catch at the bottom of the method.
        try {
            string sConnectString = VGglobal.get_registry_generalconnectionstring("admin");

            // The using block closes the connection before the first control is created, so
            // everything the form needs from the database must be copied into locals inside it.
            using (SqlConnection myConnection1 = new SqlConnection(sConnectString))
            {

                myConnection1.Open();
                
                // New feature 10-12-2012
                // The "last user" routing option is only offered when this global setting is enabled

                strSQL = string.Format("select count(*) from svg_ta_globalsettings where settingname = 'addroutingoptionwithoutprio' and settingvalue = '1'");

                // Counts enabled rows for this setting, giving 0 when none exists. The result is
                // compared with exactly 1 further down, so the extra last-agent option '1' is
                // offered only when the count is 1.
                using (SqlCommand Command121 = new SqlCommand(strSQL, myConnection1))
                {
                    routingoptionwithoutprio = Convert.ToInt32(Command121.ExecuteScalar());



                }

                // Edit mode reads the stored settings. The else branch for a new queue reads only
                // the default language from the global settings.
                if (recordid > 0)
                {

                    // Only an active queue with this id is read. The column order here fixes the
                    // reader indexes 0 to 16 used below, so adding or moving a column means
                    // renumbering every Get call.
                    strSQL = System.String.Format("select maxwaitingtime, maxwaitingtimenumber, forward_nousernumber, wrapuptime, queuename, language, ringtime , allowuserstochangepreferences, holdmusic, callstrategy, lastusermode, lastusercallwithinseconds , lastuserwaitforuserseconds ,[categorizemode]  ,[rangmodeannouncement],[offercallback],[callvalidminseconds] from  dbo.svg_ta_queuenames where svg_ta_queuenames.active = 1 and queuenameid = {0}", recordid);

                    using (SqlCommand Command12 = new SqlCommand(strSQL, myConnection1))
                    {
                        Command12.CommandType = CommandType.Text;
                        // Reads at most one row. With no row (an inactive or unknown id), every
                        // local keeps its starting default, yet the form still fills its boxes
                        // from those locals because recordid is positive.
                        SqlDataReader myReader1 = Command12.ExecuteReader();
                        if (myReader1.Read())
                        {


                            // Each column is NULL-checked before reading, so a NULL leaves the
                            // default untouched. The Get calls need exact types: numeric columns
                            // must be int for GetInt32, and column 7 must be a bit for GetBoolean.
                            if (!myReader1.IsDBNull(0))
                                maxwaitingtime = myReader1.GetInt32(0);
                            // maxwaitingtimenumber lands in waitingtimeexc, which feeds the
                            // 'waitingtimeexc' text box beside the waiting time, not the
                            // 'waitingtime' box.
                            if (!myReader1.IsDBNull(1))
                                waitingtimeexc = myReader1.GetString(1);

                            if (!myReader1.IsDBNull(2))
                                forward_nousernumber = myReader1.GetString(2);
                            // The wrap-up time goes into wrapuptime. The value -9999 is treated
                            // further down as the second wrap-up mode rather than as a number of
                            // seconds.
                            if (!myReader1.IsDBNull(3))
                                wrapuptime = myReader1.GetInt32(3);
                            if (!myReader1.IsDBNull(4))
                                queuename = myReader1.GetString(4);

                            if (!myReader1.IsDBNull(5))
                                language = myReader1.GetInt32(5);
                            if (!myReader1.IsDBNull(6))
                                ringtime = myReader1.GetInt32(6);
                            if (!myReader1.IsDBNull(7))
                                allowusers = myReader1.GetBoolean(7);
                            if (!myReader1.IsDBNull(8))
                                holdmusic = myReader1.GetString(8);

                            if (!myReader1.IsDBNull(9))
                                strat = myReader1.GetInt32(9);

                            if (!myReader1.IsDBNull(10))
                                lastusermode = myReader1.GetInt32(10);
                            if (!myReader1.IsDBNull(11))
                                lastusercallwithinseconds = myReader1.GetInt32(11);
                            if (!myReader1.IsDBNull(12))
                                lastuserwaitforuserseconds = myReader1.GetInt32(12);

                            if (!myReader1.IsDBNull(13))
                                categorizemode = myReader1.GetInt32(13);
                            if (!myReader1.IsDBNull(14))
                                rangmodeannounce = myReader1.GetInt32(14);
                            if (!myReader1.IsDBNull(15))
                                offercallback = myReader1.GetInt32(15);
                            if (!myReader1.IsDBNull(16))
                                callvalidminseconds = myReader1.GetInt32(16);

                        }
                        myReader1.Close();

                    }
                }
                else
                {
                    // NEW ENTRY - need to get language setting from default
                    strSQL = System.String.Format("select case when [settingvalue] is null then '0' else [settingvalue] end from svg_ta_globalsettings where settingname = 'default_vg_language'");

                    // The CASE turns a NULL setting value into '0'. If no default_vg_language row
                    // exists at all, ExecuteScalar returns null and Convert.ToInt32(null) also
                    // gives 0. A non-numeric setting makes Convert throw, which ends in the outer
                    // catch before any control is built.
                    using (SqlCommand Command122 = new SqlCommand(strSQL, myConnection1))
                    {
                        Command122.CommandType = CommandType.Text;
                        language = Convert.ToInt32(Command122.ExecuteScalar());
                    }

                }


            }



            // For an edit, the heading is text 135 with its [Name] placeholder replaced by the
            // stored queue name: a queue named Sales shows Sales in place of [Name]. For a new
            // queue, the heading is text 111. View state is off, so the text is rebuilt on every
            // request.
            System.Web.UI.WebControls.Label labeltop01 = new System.Web.UI.WebControls.Label();

            if (recordid>0)
                labeltop01.Text = string.Format("<h1>{0}</h1>", get_tekst(135).Replace("[Name]", HttpUtility.HtmlEncode(queuename)));
            else 
                labeltop01.Text = string.Format("<h1>{0}</h1>", get_tekst(111));
     

            labeltop01.ID = "lab10000";
            labeltop01.EnableViewState = false;
            panadmincontenttop.Controls.Add(labeltop01);
            add_breaks(panadmincontenttop, 2);

            // The intro text under the heading follows the same split as the heading: 136 for an
            // edit, 112 for a new queue.
            System.Web.UI.WebControls.Label labeltop04 = new System.Web.UI.WebControls.Label();
            if (recordid>0)
                labeltop04.Text = get_tekst(136);
            else
                labeltop04.Text = get_tekst(112);

            labeltop04.ID = "lab10001";
            labeltop04.EnableViewState = false;
            panadmincontenttop.Controls.Add(labeltop04);
            add_breaks(panadmincontenttop, 2);

            System.Web.UI.WebControls.Label labeltop06 = new System.Web.UI.WebControls.Label();
            labeltop06.Text = get_tekst(113);
            labeltop06.ID = "lab1000";
            labeltop06.Style.Add(System.Web.UI.HtmlTextWriterStyle.MarginTop, "0px");
           
            panadmincontenttop.Controls.Add(labeltop06);

            // The name box is filled only for an edit, so a new queue starts with an empty name.
            System.Web.UI.WebControls.TextBox queuenametop01 = new System.Web.UI.WebControls.TextBox();
            queuenametop01.ID = "queuename";
            queuenametop01.Width = 90;
            queuenametop01.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            queuenametop01.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0)
                queuenametop01.Text = queuename;

            // The session value queuecreator decides whether the name may be changed. A missing
            // entry converts to 0, and a value that cannot convert is logged and also treated as
            // 0. Only -1 and -2 disable the box.
            int qrights = 0;
            try
            {
                qrights = Convert.ToInt32(HttpContext.Current.Session["queuecreator"]);
            }
            catch(Exception qe)
            {
                VGglobal.global_log_to_file("admin", string.Format("Error defining rights to create queue {0}", qe.Message),733,0);
                qrights = 0;
            }

            // A disabled TextBox renders with the disabled attribute, and browsers do not post
            // disabled fields. No edited name can come back from this box for those rights values.
            if (qrights == -1 || qrights == -2)
                queuenametop01.Enabled=false;

            panadmincontenttop.Controls.Add(queuenametop01);


            System.Web.UI.WebControls.Label labeltop051 = new System.Web.UI.WebControls.Label();
            labeltop051.Text = get_tekst(115);           
            labeltop051.ID = "lab52";
            labeltop051.Style.Add(HtmlTextWriterStyle.MarginLeft, "20px");
     
            panadmincontenttop.Controls.Add(labeltop051);

            System.Web.UI.WebControls.DropDownList dropdownlanguage = new System.Web.UI.WebControls.DropDownList();
            dropdownlanguage.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            dropdownlanguage.ID = "langqueue";

            ListItem itemdd1x = new ListItem();
            itemdd1x.Text = get_tekst(116);
            itemdd1x.Value = "0";
            dropdownlanguage.Items.Add(itemdd1x);

            ListItem itemdd2x = new ListItem();
            itemdd2x.Text = get_tekst(117);
            itemdd2x.Value = "1";
            dropdownlanguage.Items.Add(itemdd2x);

            ListItem itemdd3x = new ListItem();
            itemdd3x.Text = get_tekst(118);
            itemdd3x.Value = "2";
            dropdownlanguage.Items.Add(itemdd3x);

            ListItem itemdd4x = new ListItem();
            itemdd4x.Text = get_tekst(119);
            itemdd4x.Value = "3";
            dropdownlanguage.Items.Add(itemdd4x);
            ListItem itemdd5x = new ListItem();
            itemdd5x.Text = get_tekst(120);
            itemdd5x.Value = "4";
            dropdownlanguage.Items.Add(itemdd5x);

            // Languages are the fixed values 0 to 4, and the loaded or default language is
            // selected by its string form: language 2 selects the third item, text 118.
            dropdownlanguage.SelectedValue = Convert.ToString(language);

            panadmincontenttop.Controls.Add(dropdownlanguage);

            System.Web.UI.WebControls.Label labelx3 = new System.Web.UI.WebControls.Label();

            labelx3.Text = get_tekst(127);
            labelx3.ID = "lab1004";
            labelx3.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            labelx3.Style.Add(HtmlTextWriterStyle.MarginLeft, "20px");
            panadmincontenttop.Controls.Add(labelx3);
            // New 06-05-2012
            System.Web.UI.WebControls.DropDownList ddwrapupmode = new System.Web.UI.WebControls.DropDownList();

            ddwrapupmode.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            ddwrapupmode.ID = "wrapupmode";


            // Item '1' goes with the seconds box that follows. Item '2' is selected only for an
            // existing queue whose stored wrap-up time is the marker -9999. Otherwise no selection
            // is set, and the list shows its first item, '1'.
            ListItem itemwx1 = new ListItem();
            itemwx1.Text = get_tekst(502);
            itemwx1.Value = "1";
            ddwrapupmode.Items.Add(itemwx1);

            ListItem itemwx2 = new ListItem();
            itemwx2.Text = get_tekst(503);
            itemwx2.Value = "2";
            ddwrapupmode.Items.Add(itemwx2);

            ddwrapupmode.Attributes.Add("onchange", string.Format("return chg_wrap();"));
            // Old modes...
            if (recordid>0 && wrapuptime==-9999)
                ddwrapupmode.SelectedValue = "2";

            panadmincontenttop.Controls.Add(ddwrapupmode);

            Literal alit01 = new Literal();
            // The seconds box and its trailing label sit inside div wrapsecdiv, which gets class
            // unseen for the marker and inlineblock otherwise. A stored 25 gives mode '1' and a
            // visible box, while a stored -9999 gives mode '2' and a hidden one. The div is closed
            // by the literal added after label 129.
            if (wrapuptime == -9999)
                alit01.Text = "<div id=\"wrapsecdiv\" class=\"unseen\">";
            else
                alit01.Text = "<div id=\"wrapsecdiv\" class=\"inlineblock\">";
 
            panadmincontenttop.Controls.Add(alit01);


            // The visible box shows the raw stored value, so for the marker it holds '-9999'
            // inside the hidden div. A new queue gets 10.
            System.Web.UI.WebControls.TextBox wrapuptop051 = new System.Web.UI.WebControls.TextBox();
            wrapuptop051.ID = "wrapuptime";
            wrapuptop051.Width = 50;
            wrapuptop051.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            wrapuptop051.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0)
                wrapuptop051.Text = Convert.ToString(wrapuptime);
            else
                wrapuptop051.Text = Convert.ToString(10);
     
            
            panadmincontenttop.Controls.Add(wrapuptop051);

            // wrapuptimebu is always hidden and never holds the marker: it copies a real stored
            // time, else 10. The else branches pair with the nearest if. A stored -9999 gives
            // '-9999' in wrapuptime but '10' here, a stored 25 gives '25' in both, and a new queue
            // gives '10' in both.
            System.Web.UI.WebControls.TextBox wrapuptop051bu = new System.Web.UI.WebControls.TextBox();
            wrapuptop051bu.ID = "wrapuptimebu";
            wrapuptop051bu.Width = 50;
           
            wrapuptop051bu.CssClass = "unseen";
            if (recordid > 0)
                if (wrapuptime != -9999)
                    wrapuptop051bu.Text = Convert.ToString(wrapuptime);
                else
                    wrapuptop051bu.Text = Convert.ToString(10);
            else
                wrapuptop051bu.Text = Convert.ToString(10);
     
            panadmincontenttop.Controls.Add(wrapuptop051bu);
            System.Web.UI.WebControls.Label labeltop052 = new System.Web.UI.WebControls.Label();
            labeltop052.Text =get_tekst(129) + ".";
            labeltop052.ID = "lab1005";
            labeltop052.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            labeltop052.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            panadmincontenttop.Controls.Add(labeltop052);

            Literal alit10 = new Literal();
            alit10.Text = "</div>";

            panadmincontenttop.Controls.Add(alit10);

            System.Web.UI.WebControls.Label lstopl01 = new System.Web.UI.WebControls.Label();
            lstopl01.Text = get_tekst(302);
            lstopl01.ID = "lab10041";
            lstopl01.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lstopl01.Style.Add(HtmlTextWriterStyle.MarginLeft, "20px");
            panadmincontenttop.Controls.Add(lstopl01);

           // For an edit, the ring time box shows the stored value, which is 15 when the column
           // was NULL or the row was missing. A new queue also gets 15. The same text 129 follows
           // as after the wrap-up box.
           System.Web.UI.WebControls.TextBox txtringtime = new System.Web.UI.WebControls.TextBox();
            txtringtime.ID = "ringtime";
            txtringtime.Width = 50;
            txtringtime.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            txtringtime.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0)
                txtringtime.Text = Convert.ToString(ringtime);
            else
                txtringtime.Text = Convert.ToString(15);
    
           
            panadmincontenttop.Controls.Add(txtringtime);
           
            System.Web.UI.WebControls.Label labringtimeseconds = new System.Web.UI.WebControls.Label();
            labringtimeseconds.Text =get_tekst(129) + ".";
            labringtimeseconds.ID = "lab11005";
            labringtimeseconds.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            labringtimeseconds.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            panadmincontenttop.Controls.Add(labringtimeseconds);
            add_breaks(panadmincontenttop, 1);

            System.Web.UI.WebControls.Label lstopl02 = new System.Web.UI.WebControls.Label();
            lstopl02.Text = get_tekst(356);
            lstopl02.ID = "lab20042";
            lstopl02.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            
            panadmincontenttop.Controls.Add(lstopl02);
      
            // fill_drop_with_holdmusic builds the items and receives the stored hold music name,
            // which is empty for a new queue or a NULL column. The ID is assigned after filling,
            // and the items do not depend on it.
            System.Web.UI.WebControls.DropDownList dropdowntopholdmusic = new System.Web.UI.WebControls.DropDownList();
            dropdowntopholdmusic.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            dropdowntopholdmusic.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            fill_drop_with_holdmusic(dropdowntopholdmusic,holdmusic);
            dropdowntopholdmusic.ID = string.Format("holdmusic");
            panadmincontenttop.Controls.Add(dropdowntopholdmusic);

            System.Web.UI.WebControls.Label lstopl03 = new System.Web.UI.WebControls.Label();
            
            lstopl03.Text = get_tekst(305);
            lstopl03.ID = "lab20041";
            lstopl03.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lstopl03.Style.Add(HtmlTextWriterStyle.MarginLeft, "20px");
    
            panadmincontenttop.Controls.Add(lstopl03);

          // The checkbox is checked for a new queue. For an edit it is checked when the stored bit
          // was true or NULL, since NULL leaves the default true, and it stays unchecked only for
          // a stored false.
          System.Web.UI.WebControls.CheckBox chkallowusers = new System.Web.UI.WebControls.CheckBox();
            chkallowusers.Text = " ";
            chkallowusers.ID = "allowusers";
            if (recordid > 0)
            {
                if (allowusers)
                    chkallowusers.Checked = true;
            }
            else
                chkallowusers.Checked = true;
            
            panadmincontenttop.Controls.Add(chkallowusers);
            add_breaks(panadmincontenttop, 2);

            System.Web.UI.WebControls.Label lstopl05 = new System.Web.UI.WebControls.Label();
            
            lstopl05.Text = get_tekst(420);
            lstopl05.ID = "lab200411";
            lstopl05.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lstopl05.Style.Add(HtmlTextWriterStyle.MarginLeft, "0px");
            
            panadmincontenttop.Controls.Add(lstopl05);

            // Strategy items are added in the value order 3, 0, 1, 2, so the first item shown is
            // not the default. A new queue selects '0' explicitly, and an edit selects the stored
            // strat.
            System.Web.UI.WebControls.DropDownList dropdowntop05 = new System.Web.UI.WebControls.DropDownList();
            
            dropdowntop05.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");

            dropdowntop05.ID = "callstrat";

            ListItem itemdd1z = new ListItem();
            itemdd1z.Text = get_tekst(460);
            itemdd1z.Value = "3";
            dropdowntop05.Items.Add(itemdd1z);
            
            ListItem itemdd1 = new ListItem();
            itemdd1.Text = get_tekst(421);
            itemdd1.Value = "0";
            dropdowntop05.Items.Add(itemdd1);

            ListItem itemdd2 = new ListItem();
            itemdd2.Text = get_tekst(422);
            itemdd2.Value = "1";
            dropdowntop05.Items.Add(itemdd2);

            ListItem itemdd3 = new ListItem();
            itemdd3.Text = get_tekst(423);
            itemdd3.Value = "2";
            dropdowntop05.Items.Add(itemdd3);
            
            dropdowntop05.Attributes.Add("onchange", string.Format("return chg_strat();"));

            if (recordid > 0)
                dropdowntop05.SelectedValue = Convert.ToString(strat);
            else
                dropdowntop05.SelectedValue = "0";
            panadmincontenttop.Controls.Add(dropdowntop05);

            // The explanation beside the strategy list follows the stored strat: 2 gives text 443,
            // 1 gives 442 and 3 gives 461. Strat 0, any other number, or a new queue gives 441.
            // The label has the fixed ID labcallexpla, and chg_strat is hooked to the list for
            // changes in the browser.
            System.Web.UI.WebControls.Label lstopl06 = new System.Web.UI.WebControls.Label();

            if (recordid > 0 && strat==2)
                lstopl06.Text = get_tekst(443);
            else if (recordid > 0 && strat == 1)
                lstopl06.Text = get_tekst(442);
            else if (recordid > 0 && strat == 3)
                lstopl06.Text = get_tekst(461);
            else
                lstopl06.Text = get_tekst(441);
                

            lstopl06.ID = "labcallexpla";
            lstopl06.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lstopl06.Style.Add(HtmlTextWriterStyle.MarginLeft, "8px");
            panadmincontenttop.Controls.Add(lstopl06);

            add_breaks(panadmincontenttop, 2);

            System.Web.UI.WebControls.Label labeltop01w = new System.Web.UI.WebControls.Label();
            
            labeltop01w.Text =get_tekst(121);
            labeltop01w.ID = "lab1001";
            labeltop01w.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
       
            panadmincontenttop.Controls.Add(labeltop01w);


            // The waiting time box shows the stored value for an edit and 120 for a new queue. The
            // waitingtimeexc box after it shows the stored text for an edit and stays empty for a
            // new queue.
            System.Web.UI.WebControls.TextBox maxwaiting = new System.Web.UI.WebControls.TextBox();
            maxwaiting.ID = "waitingtime";
            maxwaiting.Width = 50;
            maxwaiting.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0)
                maxwaiting.Text = Convert.ToString(maxwaitingtime);
            else
                maxwaiting.Text = Convert.ToString(120);
    
           
            panadmincontenttop.Controls.Add(maxwaiting);

            System.Web.UI.WebControls.Label labeltop02w = new System.Web.UI.WebControls.Label();
            labeltop02w.Text = get_tekst(123);
            labeltop02w.ID = "lab1002";
            labeltop02w.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            panadmincontenttop.Controls.Add(labeltop02w);

            System.Web.UI.WebControls.TextBox maxwaitingnum = new System.Web.UI.WebControls.TextBox();
            maxwaitingnum.ID = "waitingtimeexc";
            maxwaitingnum.Width = 150;
            maxwaitingnum.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0)
                maxwaitingnum.Text = waitingtimeexc;
            panadmincontenttop.Controls.Add(maxwaitingnum);

            add_breaks(panadmincontenttop, 1);
            // forwarding
            System.Web.UI.WebControls.Label lstopl02w = new System.Web.UI.WebControls.Label();
            lstopl02w.Text = get_tekst(125);
            lstopl02w.ID = "lab1003";
            lstopl02w.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
       
            panadmincontenttop.Controls.Add(lstopl02w);

            // The box shows the stored forward_nousernumber text for an edit and stays empty for a
            // new queue.
            System.Web.UI.WebControls.TextBox fowardnoagentx = new System.Web.UI.WebControls.TextBox();
            fowardnoagentx.ID = "forwardnoagent";
            fowardnoagentx.Width = 150;
            fowardnoagentx.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0)
                fowardnoagentx.Text = forward_nousernumber;

            panadmincontenttop.Controls.Add(fowardnoagentx);
            
            add_breaks(panadmincontenttop, 2);

            // lastusermoot
            System.Web.UI.WebControls.Label lstopl09 = new System.Web.UI.WebControls.Label();
            lstopl09.Text = get_tekst(444);
            lstopl09.ID = "lab10050";
            lstopl09.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
           
            panadmincontenttop.Controls.Add(lstopl09);


            // Options '0' and '2' are always offered, while '1' is added only when the global
            // setting count above was exactly 1. The items are built before the selection is set.
            System.Web.UI.WebControls.DropDownList lastusermootmode = new System.Web.UI.WebControls.DropDownList();
            
            lastusermootmode.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");

            lastusermootmode.ID = "lastusermode";

            ListItem itemlu0 = new ListItem();
            itemlu0.Text = get_tekst(445); //"Ingen spesiell håndtering"
            itemlu0.Value = "0";
            lastusermootmode.Items.Add(itemlu0);

            if (routingoptionwithoutprio == 1)
            {
                ListItem itemlu1 = new ListItem();
                itemlu1.Text = get_tekst(446); // "Overvåk siste agent og send gjesten til siste agent når denne er ledig.
                itemlu1.Value = "1";
                lastusermootmode.Items.Add(itemlu1);
            }

            ListItem itemlu2 = new ListItem();
            itemlu2.Text = get_tekst(447);   //"Send kunden til neste agent i kø
            itemlu2.Value = "2";
            lastusermootmode.Items.Add(itemlu2);

            lastusermootmode.Attributes.Add("onchange", string.Format("return chg_lur();"));

            // A new queue, or a stored mode that is not offered, selects '0' and also resets
            // lastusermode to 0, which the display checks on every last-agent field below read.
            if (recordid > 0 && lastusermootmode.Items.FindByValue(Convert.ToString(lastusermode)) != null)
                lastusermootmode.SelectedValue = Convert.ToString(lastusermode);
            else
            {
                lastusermootmode.SelectedValue = Convert.ToString(0);
                lastusermode = 0;
            }
            panadmincontenttop.Controls.Add(lastusermootmode);

            System.Web.UI.WebControls.Label lastusermootwait = new System.Web.UI.WebControls.Label();

            lastusermootwait.Text = get_tekst(448);
            lastusermootwait.ID = "lab10051";
            lastusermootwait.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lastusermootwait.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            // With mode 0, each last-agent label (448 to 451) and both number boxes get an inline
            // display:none, so they are hidden on first render. They are still rendered and still
            // post their values, and chg_lur is hooked to the list for changes in the browser.
            if (lastusermode == 0)
                lastusermootwait.Style.Add("display", "none");
           
            panadmincontenttop.Controls.Add(lastusermootwait);

            // The box shows the stored lastusercallwithinseconds for an edit and 1800 for a new
            // queue.
            System.Web.UI.WebControls.TextBox lastusermootbox = new System.Web.UI.WebControls.TextBox();
            lastusermootbox.ID = "callwithinseconds";
            lastusermootbox.Width = 50;
            lastusermootbox.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0)
                lastusermootbox.Text = Convert.ToString(lastusercallwithinseconds);
            else
                lastusermootbox.Text = Convert.ToString(1800);
    
            if (lastusermode == 0)
               lastusermootbox.Style.Add("display", "none");
           
            panadmincontenttop.Controls.Add(lastusermootbox);

            System.Web.UI.WebControls.Label lastusermootwait2 = new System.Web.UI.WebControls.Label();

            lastusermootwait2.Text = get_tekst(449);
            lastusermootwait2.ID = "lab10052";
            lastusermootwait2.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lastusermootwait2.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (lastusermode == 0)
                lastusermootwait2.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(lastusermootwait2);

            System.Web.UI.WebControls.Label lastusermootwait3 = new System.Web.UI.WebControls.Label();

            lastusermootwait3.Text = get_tekst(450);
            lastusermootwait3.ID = "lab10053";
            lastusermootwait3.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lastusermootwait3.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (lastusermode == 0)
                lastusermootwait3.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(lastusermootwait3);

            // The box shows the stored lastuserwaitforuserseconds for an edit and 30 for a new
            // queue.
            System.Web.UI.WebControls.TextBox lastusermootnumb = new System.Web.UI.WebControls.TextBox();
            lastusermootnumb.ID = "waitforuserseconds";
            lastusermootnumb.Width = 50;
            lastusermootnumb.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0)
                lastusermootnumb.Text = Convert.ToString(lastuserwaitforuserseconds);
            else
                lastusermootnumb.Text = Convert.ToString(30);

            if (lastusermode == 0)
                lastusermootnumb.Style.Add("display", "none");
            panadmincontenttop.Controls.Add(lastusermootnumb);

            System.Web.UI.WebControls.Label lastusermootwait4 = new System.Web.UI.WebControls.Label();

            lastusermootwait4.Text = get_tekst(451);
            lastusermootwait4.ID = "lab10054";
            lastusermootwait4.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lastusermootwait4.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (lastusermode == 0)
                lastusermootwait4.Style.Add("display", "none");

            panadmincontenttop.Controls.Add(lastusermootwait4);

            System.Web.UI.WebControls.Label lstopl10 = new System.Web.UI.WebControls.Label();

            lstopl10.Text = get_tekst(476);
            lstopl10.ID = "lab20053";
            lstopl10.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lstopl10.Style.Add(HtmlTextWriterStyle.MarginLeft, "20px");
            panadmincontenttop.Controls.Add(lstopl10);

            // This list reuses the No/Yes texts 478 and 479 with values 0 and 1. It is added to
            // the panel before its selection is set, which still takes effect because rendering
            // happens later. A new queue selects '1', and an edit selects the stored value, which
            // is also 1 when the column was NULL.
            System.Web.UI.WebControls.DropDownList dropdowntoprange = new System.Web.UI.WebControls.DropDownList();

            dropdowntoprange.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");

            dropdowntoprange.ID = "announcemode";

            ListItem itemdd1r = new ListItem();
            itemdd1r.Text = get_tekst(478); //No
            itemdd1r.Value = "0";
            dropdowntoprange.Items.Add(itemdd1r);

            ListItem itemdd2r = new ListItem();
            itemdd2r.Text = get_tekst(479);   //Yes
            itemdd2r.Value = "1";
            dropdowntoprange.Items.Add(itemdd2r);
            panadmincontenttop.Controls.Add(dropdowntoprange);

            if (recordid > 0)
                dropdowntoprange.SelectedValue = Convert.ToString(rangmodeannounce);
            else
                dropdowntoprange.SelectedValue = "1";


            System.Web.UI.WebControls.Label lstopl11 = new System.Web.UI.WebControls.Label();

            lstopl11.Text = get_tekst(477);
            lstopl11.ID = "lab30053";
            lstopl11.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lstopl11.Style.Add(HtmlTextWriterStyle.MarginLeft, "20px");
            panadmincontenttop.Controls.Add(lstopl11);


            // For an edit, the stored callback value is selected. A new queue sets no selection
            // and shows the first item, '0' (No).
            System.Web.UI.WebControls.DropDownList dropdowntopoffercallback = new System.Web.UI.WebControls.DropDownList();

            dropdowntopoffercallback.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");

            dropdowntopoffercallback.ID = "offercallback";

            ListItem itemdd1y = new ListItem();
            itemdd1y.Text = get_tekst(478); //No
            itemdd1y.Value = "0";
            dropdowntopoffercallback.Items.Add(itemdd1y);

            ListItem itemdd2y = new ListItem();
            itemdd2y.Text = get_tekst(479);   //Yes
            itemdd2y.Value = "1";
            dropdowntopoffercallback.Items.Add(itemdd2y);
            if (recordid>0)
            dropdowntopoffercallback.SelectedValue = Convert.ToString(offercallback);

            panadmincontenttop.Controls.Add(dropdowntopoffercallback);

            // This div uses class unseen, and nothing in this method changes it, so label 490, the
            // callvalidminseconds box and label 491 are always hidden on first render. The box
            // still carries the stored value, or '0' for a new queue, and posts with the form.
            Literal alit11 = new Literal();
            alit11.Text = "<div class=unseen>";

            panadmincontenttop.Controls.Add(alit11);

            System.Web.UI.WebControls.Label lstopl12 = new System.Web.UI.WebControls.Label();
          
            lstopl12.Text = get_tekst(490);
            lstopl12.ID = "lab40054";
            lstopl12.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lstopl12.Style.Add(HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(lstopl12);

            System.Web.UI.WebControls.TextBox txtcallvalidminseconds = new System.Web.UI.WebControls.TextBox();
            txtcallvalidminseconds.ID = "callvalidminseconds";
            txtcallvalidminseconds.Width = 50;
            txtcallvalidminseconds.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            if (recordid > 0)
            txtcallvalidminseconds.Text = Convert.ToString(callvalidminseconds);
            else
                txtcallvalidminseconds.Text = "0";
            panadmincontenttop.Controls.Add(txtcallvalidminseconds);



            System.Web.UI.WebControls.Label lstopl13 = new System.Web.UI.WebControls.Label();

            lstopl13.Text = get_tekst(491);
            lstopl13.ID = "lab40055";
            lstopl13.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            lstopl13.Style.Add(HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(lstopl13);


            Literal alit12 = new Literal();
            alit12.Text = "</div>";

            panadmincontenttop.Controls.Add(alit12);
          
          add_breaks(panadmincontenttop, 2);
            //"Other users - as virtual group members, who 
            //can recieve calls directly when approved  (in queue or not)
            int q1pos = 4; // generic (old queue)
            // The first member panel is placed outside any hidden div, so it is always shown.
            // create_doublepanel receives position 4 and the queue id.
            create_doublepanel(panadmincontenttop, q1pos,recordid);
            
            add_breaks(panadmincontenttop, 2);


            // Categorize Enhanced Queue (module to charge for)
            Literal alit13;
            // Without the enhanced license, everything up to the matching closing literal is
            // wrapped in enhancediv with display:none, hiding the categorize list and the second
            // member panel. With the license, no wrapper is written. The opening and closing
            // literals test the same flag and must stay paired.
            if (!license_enhanced_queue)
            {
                alit13 = new Literal();
                alit13.Text = "<div id=\"enhancediv\" style=\"display:none;\">";

                panadmincontenttop.Controls.Add(alit13);
            }
            System.Web.UI.WebControls.Label enhancedl01 = new System.Web.UI.WebControls.Label();

            enhancedl01.Text = get_tekst(482);
            enhancedl01.ID = "lab40053";
            enhancedl01.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            enhancedl01.Style.Add(HtmlTextWriterStyle.MarginLeft, "0px");
            panadmincontenttop.Controls.Add(enhancedl01);

            System.Web.UI.WebControls.DropDownList dropdownenhancedmode = new System.Web.UI.WebControls.DropDownList();

            dropdownenhancedmode.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");

            dropdownenhancedmode.ID = "categorizemode";

            ListItem ddenhanced1 = new ListItem();
            ddenhanced1.Text = get_tekst(478); //No
            ddenhanced1.Value = "0";
            dropdownenhancedmode.Items.Add(ddenhanced1);

            ListItem ddenhanced2 = new ListItem();
            ddenhanced2.Text = get_tekst(479);   //Yes
            ddenhanced2.Value = "1";
            dropdownenhancedmode.Items.Add(ddenhanced2);
            // For an edit the stored categorize mode is selected first, and then it is overridden
            // to '0' when the license is missing. Without the license, No is always rendered
            // whatever was stored. Swapping these two steps would let the stored value win.
            if (recordid > 0)
                dropdownenhancedmode.SelectedValue = Convert.ToString(categorizemode);
            if (!license_enhanced_queue)
                dropdownenhancedmode.SelectedValue = Convert.ToString(0); // no

            dropdownenhancedmode.Attributes.Add("onchange", string.Format("return chg_cat();"));

            panadmincontenttop.Controls.Add(dropdownenhancedmode);

            Literal alit03 = new Literal();
            // The catsecdiv visibility follows the final selection, not categorizemode, so the
            // license override also hides it. A stored 1 with the license gives inlineblock, while
            // a stored 1 without the license gives '0' and class unseen.
            if (dropdownenhancedmode.SelectedValue == "0")
                alit03.Text = "<div id=\"catsecdiv\" class=\"unseen\">";
            else
                alit03.Text = "<div id=\"catsecdiv\" class=\"inlineblock\">";
 
            panadmincontenttop.Controls.Add(alit03);

            add_breaks(panadmincontenttop, 2);
            

           // "Other users - as virtual group members, who 
            //can recieve calls directly when approved  (in queue or not)
           int q3pos = 104; // SPEC  level 1
            // The second member panel, with position 104, sits inside catsecdiv, so it is visible
            // only when categorize is Yes. It is built either way.
            create_doublepanel(panadmincontenttop, q3pos,recordid);
            // This closes catsecdiv first, then closes enhancediv if one was opened. Reversing the
            // two closing literals would break the div nesting.
            Literal alit02 = new Literal();
            alit02.Text = "</div>";

            panadmincontenttop.Controls.Add(alit02);
            if (!license_enhanced_queue)
            {
                Literal alit14 = new Literal();
                alit14.Text = "</div>";

                panadmincontenttop.Controls.Add(alit14);
            }
            add_breaks(panadmincontenttop, 2);

          
   
        }
            
            catch (Exception e)
        {
        
            // Any failure from the queries, Convert calls or control building lands here and is
            // only logged with its message. The panel keeps the controls added before the failure,
            // and no error reaches the page.
            VGglobal.global_log_to_file("admin", string.Format("Error in edit queue : {0}", e.Message),672, 0);
        }

     
    }

}
