/*
 * Builds, inside a given panel, the admin forms for creating or editing a scheduled statistics
 * report and a call category, and reacts when the report frequency changes. For an existing record
 * each builder first reads that row from the database, then adds labels, text boxes, drop-down
 * lists and check boxes filled with the stored values or with defaults. Controls are added in
 * display order, and their fixed IDs are how other code finds them: the frequency handler looks up
 * weekday, time and interval controls by ID. The handler stores the chosen frequency in
 * Session["reporttypevar"], and the report builder reads it back on the next build, so a choice
 * outlives the postback.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data;
using System.Data.SqlClient;
using System.Text;

using System.Security.Permissions;
using System.Net.Mail;
using System.DirectoryServices;



using System.Data.SqlTypes;



using System.Net.Sockets;

using System.Security.Cryptography.X509Certificates;

using System.IO.Compression;

public partial class adminvg : System.Web.UI.Page  
{
    /// <summary>
    /// Builds the report form into panadmincontenttop; recordid above zero loads that report for
    /// editing, zero or less builds an empty form for a new one. Every failure, including a stored
    /// value missing from a drop-down list, is caught at the end and logged, so the form can stop
    /// partway through without any error reaching the caller.
    /// </summary>
    private void create_edit_report(Panel panadmincontenttop, int recordid)
    {
        // Progress marker that is raised as the database read goes on and is written to the log by
        // the catch, so a logged failure shows roughly how far the read got. It stays 2000 when
        // the query finds no row and ends at 1012 after a full read.
        int errorlevel = 1000;
        string sname = String.Empty;
        int ilanguage = 0;

        // Frequency code shown in the frequencytype list (0, 1 or 4). It starts from the stored
        // row and may be replaced by the session value further down.
        int ireporttype = 0; 
        int iinterval_in_minutes = 0; 
        int ifrequencytypevar = 0;

        DateTime datestarttime_officehours = DateTime.Now;
        DateTime dateendtime_officehours = DateTime.Now;
        DateTime datefrequencyexecutiontime = DateTime.Now;
        
        // These flags are true when there is no stored time. Each one is cleared only when its
        // column is read as non-null, and the text box then shows the stored time instead of its
        // default.
        bool benddefined = true;
        bool bstartdefined = true;
        bool bexecutetime = true;
        // Weekday bit mask: Sunday 1, Monday 2, Tuesday 4, Wednesday 8, Thursday 16, Friday 32,
        // Saturday 64. For example, 42 = 2 + 8 + 32 ticks Monday, Wednesday and Friday.
        int ifrequencydaysofweek = 0; 
        bool buserstatistics = false;

        string storrecipients = String.Empty;
        string storccrecipients = String.Empty;
        string storbccrecipients = String.Empty;

        // The initial 150 is always overwritten below. Language 0 gets wider labels (260) than the
        // other languages (200), so the input fields line up after longer label texts.
        int li_textsize_set = 150;

        VGglobal.global_log_to_file("admin", "Create edit report() starting",9234, VGglobal.verbosity_level);


        if (get_language() == 0) 
            li_textsize_set = 260;
        else
            li_textsize_set = 200;
        
        try
        {
            string sconn = VGglobal.get_registry_generalconnectionstring("admin");

            // An existing report is read by its id. A new report only needs the default language
            // from the global settings.
            if (recordid > 0)
            {
                string sqlquery = String.Format("select name, frequencytype, frequencydaysofweek, frequencyexecutiontime,  starttime_officehours, endtime_officehours, interval_in_minutes, language, reportdatetype,[torecipients],[ccrecipients],[bccrecipients], [userstatistics] from dbo.svg_ta_reportdefinitions where reportid = {0}", recordid);
                using (SqlConnection oConn = new SqlConnection(sconn))
                using (SqlCommand myCommand = new SqlCommand(sqlquery, oConn))
                {
                    oConn.Open();
                    errorlevel = 1034;
                    myCommand.CommandType = CommandType.Text;
                    // Only the first row is used. Each column is read only when it is not DB NULL,
                    // so a null column keeps the default set in the declarations above.
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    errorlevel = 2000;
                    if (myReader.Read()) // Minimum one record exist
                    {
                        if (!myReader.IsDBNull(0))
                            sname = myReader.GetString(0);
                        errorlevel = 1002;
                        if (!myReader.IsDBNull(1))
                            ireporttype = myReader.GetInt32(1);
                        
                        errorlevel = 1009;
                        if (!myReader.IsDBNull(2))
                            ifrequencydaysofweek = myReader.GetInt32(2);
                        
                        errorlevel = 1003;
                        // A non-null execution time also clears bexecutetime, which makes the text
                        // box show the stored time rather than 18:30. The office-hour start and
                        // end columns below work the same way.
                        if (!myReader.IsDBNull(3))
                        {
                            datefrequencyexecutiontime = myReader.GetDateTime(3);
                            bexecutetime = false;
                        }
                        if (!myReader.IsDBNull(4))
                        {
                            datestarttime_officehours = myReader.GetDateTime(4);
                            bstartdefined = false;
                        }
                        if (!myReader.IsDBNull(5))
                        {
                            dateendtime_officehours = myReader.GetDateTime(5);
                            benddefined = false;
                        }
                        if (!myReader.IsDBNull(6))
                            iinterval_in_minutes = myReader.GetInt32(6);
                        errorlevel = 1007;
                        if (!myReader.IsDBNull(7))
                            ilanguage = myReader.GetInt32(7);
                        errorlevel = 1008;                        
                        if (!myReader.IsDBNull(8))
                            myReader.GetInt32(8);
                        errorlevel = 4009;
                        if (!myReader.IsDBNull(9))
                            storrecipients = myReader.GetString(9);
                        errorlevel = 1010;
                        if (!myReader.IsDBNull(10))
                            storccrecipients = myReader.GetString(10);
                        errorlevel = 1011;
                        if (!myReader.IsDBNull(11))
                            storbccrecipients = myReader.GetString(11);
                        if (!myReader.IsDBNull(12))
                            buserstatistics = myReader.GetBoolean(12);

                        errorlevel = 1012;
                    }
                    // If no row matched, every value keeps its default. For example, interval 0
                    // then matches no entry in the interval list when that list is filled below.
                    myReader.Close();
                }
            }
            else
            {
                // The CASE turns a null setting into '0'. If there is no settings row at all,
                // ExecuteScalar returns null, and Convert.ToInt32(null) gives 0, so the form then
                // defaults to language 0. A non-numeric setting throws and ends the build in the
                // catch.
                string sqlquery = String.Format(@"select case when [settingvalue] is null then '0' else [settingvalue] end from svg_ta_globalsettings where settingname = 'default_vg_language'");
                //And thereafter standardvalue on incoming call flow form is according to global setting

                using (SqlConnection oConn = new SqlConnection(sconn))
                using (SqlCommand myCommand = new SqlCommand(sqlquery, oConn))
                {
                    oConn.Open();
                    myCommand.CommandType = CommandType.Text;
                    ilanguage = Convert.ToInt32(myCommand.ExecuteScalar());
                }
            }
            
            // Read value in session and use it when not empty.
            VGglobal.global_log_to_file("admin", String.Format("Getting reporttypevar Session is {0}",Session["reporttypevar"]),593, VGglobal.verbosity_level);        
            
            // A missing session key makes ToString() throw a NullReferenceException. It is caught
            // here and logged, and the frequency from the database is left unchanged.
            try
            {
                if (Session["reporttypevar"].ToString().Length > 0)
                {
                    try
                    {
                        // A non-numeric session value falls back to the stored frequency, so a bad
                        // value in the session never changes what is shown.
                        ifrequencytypevar = Convert.ToInt32(Session["reporttypevar"]);
                    }
                    catch (Exception ex)
                    {
                        ifrequencytypevar = ireporttype;
                        VGglobal.global_log_to_file("admin", String.Format("Error in converting session {0}",ex.Message),199, VGglobal.verbosity_level);
                    }

                    // A valid session value overrides the stored frequency. This keeps the
                    // frequency the user just picked in the handler below through a rebuild of the
                    // form.
                    ireporttype = ifrequencytypevar;
                }
            }
            catch (Exception ex)
            {
                VGglobal.global_log_to_file("admin", String.Format("Error in converting session {0}", ex.Message), 200, VGglobal.verbosity_level);
            }
                
            Label innlab = new Label();
            // Heading: when editing, the text for 208 with its [Name] placeholder replaced by the
            // stored report name; when creating, the text for 169.
            if (recordid > 0)
                innlab.Text = String.Format("<h1>{0}</h1>", get_tekst(208, 0).Replace("[Name]", HttpUtility.HtmlEncode(sname)));
            else 
                innlab.Text = String.Format("<h1>{0}</h1>", get_tekst(169, 0));
            innlab.ID = "lab10008";
            // View state is off for these labels because their text is set again on every build.
            innlab.EnableViewState = false;
            panadmincontenttop.Controls.Add(innlab);
    
            add_breaks(panadmincontenttop, 2);    

            Label inlab = new Label();
            if (recordid > 0)
                inlab.Text = get_tekst(209, 0);
            else
                inlab.Text = get_tekst(170, 0);
            inlab.ID = "lab10009";
            inlab.EnableViewState = false;
            panadmincontenttop.Controls.Add(inlab);

            add_breaks(panadmincontenttop, 2);    
    
            // Name field Description + field
            Label inlab1 = new Label();
            inlab1.Text = get_tekst(171, 0);
            inlab1.ID = "lab511";
            inlab1.Width = li_textsize_set;
            inlab1.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(inlab1);
            // The ID namereport and the other input IDs below identify the fields, so the IDs must
            // not change.
            TextBox intb = new TextBox();
            intb.ID = "namereport";
            intb.Width = 200;
            intb.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            intb.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0)
                intb.Text = sname; 
            panadmincontenttop.Controls.Add(intb);

            add_breaks(panadmincontenttop, 2);
            
            // language option Description + list
            Label screaslab1 = new Label();
            screaslab1.Text = get_tekst(173, 0);
            screaslab1.ID = "lab52";
            screaslab1.Width = li_textsize_set;
            screaslab1.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(screaslab1);

            // List values 0 to 4 are the stored language codes. Setting SelectedValue to a code
            // outside that range throws, and the rest of the form is then not built.
            DropDownList rddlist = new DropDownList();
            rddlist.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            rddlist.ID = "language";         
            ListItem rlist = new ListItem();
            rlist.Text = get_tekst(174, 0);
            rlist.Value = "0";
            rddlist.Items.Add(rlist);

            ListItem rlist1 = new ListItem();
            rlist1.Text = get_tekst(175, 0);
            rlist1.Value = "1";
            rddlist.Items.Add(rlist1);

            ListItem rlist2 = new ListItem();
            rlist2.Text = get_tekst(176, 0);
            rlist2.Value = "2";
            rddlist.Items.Add(rlist2);

            ListItem rlist3 = new ListItem();
            rlist3.Text = get_tekst(177, 0);
            rlist3.Value = "3";
            rddlist.Items.Add(rlist3);

            ListItem rlist4 = new ListItem();
            rlist4.Text = get_tekst(178, 0);
            rlist4.Value = "4";
            rddlist.Items.Add(rlist4);
            rddlist.SelectedValue = Convert.ToString(ilanguage);

            panadmincontenttop.Controls.Add(rddlist);
            
            add_breaks(panadmincontenttop, 1);    
            add_breaks(panadmincontenttop, 1);    
            
            Label socllab2 = new Label();
            socllab2.Text = get_tekst(179, 0);
            socllab2.ID = "lab51";
            socllab2.Width = li_textsize_set;
            socllab2.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(socllab2);
            // Frequency choices carry the values 0, 1 and 4. No value 2 or 3 is offered.
            DropDownList ddlist = new DropDownList();
            ddlist.ID = "frequencytype";
            ddlist.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            ListItem list = new ListItem();
            list.Text = get_tekst(180, 0);
            list.Value = "0";
            ddlist.Items.Add(list);

            ListItem list1 = new ListItem();
            list1.Text = get_tekst(181, 0);
            list1.Value = "1";
            ddlist.Items.Add(list1);

            ListItem list2 = new ListItem();
            list2.Text = get_tekst(182, 0);
            list2.Value = "4";
            ddlist.Items.Add(list2);

            // The stored or session frequency is preselected only when editing. A new report shows
            // the first entry (value 0) even if the session holds another choice.
            if (recordid > 0)
            {    
                ddlist.SelectedValue = Convert.ToString(ireporttype);
            }
            // The client function repdropchange runs whenever the selection changes. It is also
            // registered to run once at page start (see the end of this method), so the visible
            // fields match the frequency on first display too.
            ddlist.Attributes.Add("onchange", "return repdropchange();");        
            
            panadmincontenttop.Controls.Add(ddlist);
            panadmincontenttop.Controls.Add(new LiteralControl("<br />"));
            add_breaks(panadmincontenttop, 2);    
            // Plain HTML div with the fixed id labreportinfod around the weekday, execution time
            // and interval fields. Because it is markup and not a server control, its id reaches
            // the browser unchanged for client script.
            panadmincontenttop.Controls.Add(new LiteralControl("<div id=\"labreportinfod\">"));            

            Label dateinlab = new Label();
            dateinlab.Text = get_tekst(183, 0);
            dateinlab.Width = li_textsize_set;
            dateinlab.ID = "lab54";
            dateinlab.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(dateinlab);

            // Each weekday box is ticked by testing its bit in ifrequencydaysofweek, as in the
            // mask listed with the variable.
            CheckBox checkmon = new CheckBox();
            checkmon.Text = get_tekst(184, 0);
            checkmon.ID = "monday";
            checkmon.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            checkmon.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            // Unlike the other days, Monday also checks recordid. For a new report the mask is
            // still 0, so every box starts unticked either way.
            if (recordid > 0 && ( (2 & ifrequencydaysofweek) > 0) )
                checkmon.Checked = true;
            panadmincontenttop.Controls.Add(checkmon);

            CheckBox checktue = new CheckBox();
            checktue.Text = get_tekst(185, 0);
            checktue.ID = "tuesday";
            if ((4 & ifrequencydaysofweek) > 0)
                checktue.Checked = true;
            panadmincontenttop.Controls.Add(checktue);

            CheckBox checkwdn = new CheckBox();
            checkwdn.Text = get_tekst(186, 0);
            checkwdn.ID = "wednesday";
            if ((8 & ifrequencydaysofweek) > 0)
                checkwdn.Checked = true;
            panadmincontenttop.Controls.Add(checkwdn);

            CheckBox checkthr = new CheckBox();
            checkthr.Text = get_tekst(187, 0);
            checkthr.ID = "thursday";
            if ((16 & ifrequencydaysofweek) > 0)
                checkthr.Checked = true;
            panadmincontenttop.Controls.Add(checkthr);

            CheckBox checkfri = new CheckBox();
            checkfri.Text = get_tekst(188, 0);
            checkfri.ID = "friday";
            if ((32 & ifrequencydaysofweek) > 0)
                checkfri.Checked = true;
            panadmincontenttop.Controls.Add(checkfri);

            CheckBox checksat = new CheckBox();
            checksat.Text = get_tekst(189, 0);
            checksat.ID = "saturday";
            if ((64 & ifrequencydaysofweek) > 0)
                checksat.Checked = true;
            panadmincontenttop.Controls.Add(checksat);

            CheckBox checksun = new CheckBox();
            checksun.Text = get_tekst(190, 0);
            checksun.ID = "sunday";
            // Sunday is bit 1, the lowest bit, even though its box is added last.
            if ((1 & ifrequencydaysofweek) > 0)
                checksun.Checked = true;
            panadmincontenttop.Controls.Add(checksun);
            
            add_breaks(panadmincontenttop, 1);    
            
            
            Label int2lab2 = new Label();
            int2lab2.Text = get_tekst(201,0);
            int2lab2.ID = "lab153";
            int2lab2.Width = li_textsize_set;
            int2lab2.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            panadmincontenttop.Controls.Add(int2lab2);
            
            TextBox ostb = new TextBox();
            ostb.ID = "frequencyexecutiontime";
            ostb.Width = 100;
            // The placeholder matches the default written below when no execution time is stored.
            ostb.Attributes["placeholder"] = "18:30";
            ostb.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            ostb.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            ostb.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

            // A stored time goes through place_time_onscreen. Otherwise the field is prefilled
            // with 18:30, so a new report always has an execution time.
            if (!bexecutetime)
                ostb.Text = place_time_onscreen(datefrequencyexecutiontime);
            else   // Set default to 18:30
                ostb.Text = "18:30";    // Default 18:30
            panadmincontenttop.Controls.Add(ostb);

            add_breaks(panadmincontenttop, 1);    
            
            
            Label int1lab1 = new Label();
            int1lab1.Text = get_tekst(191, 0);
            int1lab1.ID = "lab56";
            int1lab1.Width = li_textsize_set;
            int1lab1.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            panadmincontenttop.Controls.Add(int1lab1);

            // Interval list values are minutes: 5, 10, 15, 30 and 60. A stored interval with
            // another value, including 0 from a null column, throws when it is selected below.
            DropDownList rint1ddlist = new DropDownList();
            rint1ddlist.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            rint1ddlist.Width = 100;
            rint1ddlist.ID = "interval_in_minutes";
            rint1ddlist.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            ListItem rintlist = new ListItem();
            rintlist.Text = get_tekst(192, 0);
            rintlist.Value = "5";
            rint1ddlist.Items.Add(rintlist);

            ListItem rintlist1 = new ListItem();
            rintlist1.Text = get_tekst(193, 0);
            rintlist1.Value = "10";
            rint1ddlist.Items.Add(rintlist1);

            ListItem rintlist2 = new ListItem();
            rintlist2.Text = get_tekst(194, 0);
            rintlist2.Value = "15";
            rint1ddlist.Items.Add(rintlist2);

            ListItem rintlist3 = new ListItem();
            rintlist3.Text = get_tekst(195, 0);
            rintlist3.Value = "30";
            rint1ddlist.Items.Add(rintlist3);

            ListItem rintlist4 = new ListItem();
            rintlist4.Text = get_tekst(196, 0);
            rintlist4.Value = "60";
            rint1ddlist.Items.Add(rintlist4);
            // The interval is selected only when editing and when it is in the list; otherwise the
            // list starts at 5 minutes, the first entry.
            if (recordid > 0 && rint1ddlist.Items.FindByValue(Convert.ToString(iinterval_in_minutes)) != null)
                rint1ddlist.SelectedValue = Convert.ToString(iinterval_in_minutes);
            panadmincontenttop.Controls.Add(rint1ddlist);
            // Closes labreportinfod. Only the weekday, execution time and interval fields are
            // inside it; office hours and recipients are outside.
            panadmincontenttop.Controls.Add(new LiteralControl("</div>"));
            // HTML info label
            VGglobal.global_log_to_file("admin", String.Format("going to textmode for recordid {0} and frequencytypevar {1}", recordid, ireporttype),820, VGglobal.verbosity_level);
            // Two further divs, labreportinfow and labreportinfom, hold the texts 300 and 301.
            // These are the same two texts the frequency handler chooses between for values 1 and
            // other non-zero values.
            panadmincontenttop.Controls.Add(new LiteralControl("<div ID=\"labreportinfow\">"));
            Label infolab = new Label();
            infolab.Text = get_tekst(300, 0);
            infolab.ID = "labreportinfow1";
            infolab.EnableViewState = false;
            infolab.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(infolab);   
            // One literal both closes the first info div and opens the second, so the two divs sit
            // side by side in the markup.
            panadmincontenttop.Controls.Add(new LiteralControl("</div><div ID=\"labreportinfom\">"));
            Label infolab1 = new Label();
            infolab1.Text = get_tekst(301, 0);
            infolab1.ID = "labreportinfom1";
            infolab1.EnableViewState = false;
            infolab1.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(infolab1);   
            panadmincontenttop.Controls.Add(new LiteralControl("</div>"));
            add_breaks(panadmincontenttop, 2);    
            
            Label office_time = new Label();
            office_time.Text = get_tekst(197, 0);
            office_time.ID = "lab53";
            office_time.Width = li_textsize_set;
            office_time.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(office_time);
            
            TextBox startoftb = new TextBox();
            startoftb.ID = "starttime_officehours";
            startoftb.Width = 100;
            startoftb.Attributes["placeholder"] = "08:00";
            startoftb.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            
            // Office-hour start: a stored time when editing, otherwise 08:00. The end field below
            // uses 18:00 the same way.
            if (recordid > 0 && !bstartdefined)
                startoftb.Text = place_time_onscreen(datestarttime_officehours);
            else   // Set default to 08:00
                startoftb.Text = "08:00";    // Default 08:00

            panadmincontenttop.Controls.Add(startoftb);
            
            Label office_time1 = new Label();
            office_time1.Text = get_tekst(199, 0);
            office_time1.ID = "lab57";
            office_time1.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
            panadmincontenttop.Controls.Add(office_time1);
            
            // Office-hour end field. Its stored value is shown only when benddefined was cleared
            // by a non-null column.
            TextBox endoftb = new TextBox();
            endoftb.ID = "endtime_officehours";
            endoftb.Width = 100;
            endoftb.Attributes["placeholder"] = "18:00";
            endoftb.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            
            //Try to set the value
            if (recordid > 0 && !benddefined)
                endoftb.Text = place_time_onscreen(dateendtime_officehours);
            else   //  Set default to 18:00
                endoftb.Text = "18:00";
            panadmincontenttop.Controls.Add(endoftb);
            
            add_breaks(panadmincontenttop, 1);    

            Label csvclab1 = new Label();
            csvclab1.Text = get_tekst(203, 0);
            csvclab1.ID = "lab55";
            csvclab1.Width = li_textsize_set;
            csvclab1.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(csvclab1);

            TextBox totb = new TextBox();
            totb.ID = "torecipients";
            totb.Width = 400;
            totb.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            // Recipient fields hold the stored strings as they are, and are empty for a new report
            // or for null columns.
            totb.Text = storrecipients;
            panadmincontenttop.Controls.Add(totb);

            panadmincontenttop.Controls.Add(new LiteralControl("<br />"));

            Label csvclab2 = new Label();
            csvclab2.Text = get_tekst(204, 0);
            csvclab2.ID = "lab58";
            csvclab2.Width = li_textsize_set;
            panadmincontenttop.Controls.Add(csvclab2);

            TextBox cctb = new TextBox();
            cctb.ID = "ccrecipients";
            cctb.Width = 400;
            cctb.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            cctb.Text = storccrecipients;
            panadmincontenttop.Controls.Add(cctb);

            panadmincontenttop.Controls.Add(new LiteralControl("<br />"));
            
            Label csvclab3 = new Label();
            csvclab3.Text = get_tekst(205, 0);
            csvclab3.ID = "lab59";
            csvclab3.Width = li_textsize_set;
            panadmincontenttop.Controls.Add(csvclab3);

            TextBox bcctb = new TextBox();
            bcctb.ID = "bccrecipients";
            bcctb.Width = 400;
            bcctb.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            bcctb.Text = storbccrecipients;
            panadmincontenttop.Controls.Add(bcctb);
            add_breaks(panadmincontenttop, 2);

            Label ustatlab1 = new Label();
            ustatlab1.Text = get_tekst(358, 0);
            ustatlab1.ID = "lab591";
            ustatlab1.Width = li_textsize_set;
            panadmincontenttop.Controls.Add(ustatlab1);

            CheckBox userstatcb = new CheckBox();
            userstatcb.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            userstatcb.Text = "";
            userstatcb.ID = "userstatistics";
            // Reflects the stored userstatistics flag; a new report or a null column leaves it
            // unticked.
            userstatcb.Checked = buserstatistics;
            panadmincontenttop.Controls.Add(userstatcb);
            add_breaks(panadmincontenttop, 2);

            // Standard doublepanel for advanced and "okay" and "cancel buttons"
            create_doublepanel(panadmincontenttop, 6, recordid);

            // End of html message
            // The key clientrepdropchang registers the script only once per page, and the final
            // true wraps it in script tags. It runs after the page loads, when all the controls
            // above exist in the browser.
            ScriptManager.RegisterStartupScript(this.Page, typeof(string), "clientrepdropchang", String.Format(@"repdropchange();"), true);

        }
        catch (Exception ex)
        {
            // Logs errorlevel next to the message, so the log shows which read step was reached
            // before the failure.
            VGglobal.global_log_to_file("admin", String.Format("{1} Error in reportedit : {0}", ex.Message, errorlevel),672, 0);
        }
    }
    
    /// <summary>
    /// Builds the call-category form: a heading, an intro text and one name field. recordid above
    /// zero loads the stored name first. It uses the same label IDs (lab10008, lab10009, lab511) as
    /// the report form, so building both into one container would give duplicate IDs.
    /// </summary>
    private void create_edit_callcategory(Panel panadmincontenttop, int recordid)
    {
        int errorlevel = 1000;
        string sname = String.Empty;

        int li_textsize_set = 150;

        VGglobal.global_log_to_file("admin", "Create edit callcategory() starting", 9234, VGglobal.verbosity_level);
        
        // Same label width rule as the report form: 260 for language 0, otherwise 200.
        if (get_language() == 0)
            li_textsize_set = 260;
        else
            li_textsize_set = 200;
        
        try
        {
            string sconn = VGglobal.get_registry_generalconnectionstring("admin");

            // Reads the category only when editing. A new category skips the database entirely and
            // shows an empty name.
            if (recordid > 0)
            {
                string sqlquery = String.Format(@"select callcategoryid, name from dbo.svg_ta_callcategories where callcategoryid = {0}", recordid);
                using (SqlConnection oConn = new SqlConnection(sconn))
                using (SqlCommand myCommand = new SqlCommand(sqlquery, oConn))
                {
                    oConn.Open();
                    errorlevel = 1034;
                    myCommand.CommandType = CommandType.Text;
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    errorlevel = 2000;
                    // Only the name column is kept. If no row matches, sname stays empty, so the
                    // heading's [Name] is replaced by an empty string.
                    if (myReader.Read()) // Minimum one record exist
                    {
                        if (!myReader.IsDBNull(0))
                            myReader.GetInt32(0);
                        errorlevel = 1002;
                        if (!myReader.IsDBNull(1))
                            sname = myReader.GetString(1);

                        errorlevel = 1012;
                    }
                    myReader.Close();
                }
            }
            
            Label innlab = new Label();
            // Heading text 470 with the name filled in when editing, or text 471 for a new
            // category. The intro below uses 472 or 473 the same way.
            if (recordid > 0)
                innlab.Text = String.Format("<h1>{0}</h1>", get_tekst(470, 0).Replace("[Name]", HttpUtility.HtmlEncode(sname)));
            else
                innlab.Text = String.Format("<h1>{0}</h1>", get_tekst(471, 0));
            innlab.ID = "lab10008";
            innlab.EnableViewState = false;
            panadmincontenttop.Controls.Add(innlab);

            add_breaks(panadmincontenttop, 2);

            Label inlab = new Label();
            if (recordid > 0)
                inlab.Text = get_tekst(472, 0);
            else
                inlab.Text = get_tekst(473, 0);
            inlab.ID = "lab10009";
            inlab.EnableViewState = false;
            panadmincontenttop.Controls.Add(inlab);

            add_breaks(panadmincontenttop, 2);

            // Name field Description + field
            Label inlab1 = new Label();
            inlab1.Text = get_tekst(474, 0);
            inlab1.ID = "lab511";
            inlab1.Width = li_textsize_set;
            inlab1.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
            panadmincontenttop.Controls.Add(inlab1);
            TextBox intb = new TextBox();
            // namecallcat is the ID that identifies the category's name field.
            intb.ID = "namecallcat";
            intb.Width = 200;
            intb.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
            intb.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            if (recordid > 0)
                intb.Text = sname; 
            panadmincontenttop.Controls.Add(intb);

            add_breaks(panadmincontenttop, 2);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", String.Format("{1} Error in reportedit : {0}", ex.Message, errorlevel),672, 0);
        }
    }

    /// <summary>
    /// Handles a change of the frequency list. It saves the new value in the session and shows or
    /// hides the schedule controls: frequency 0 shows them, any other value hides them and shows an
    /// info text instead.
    /// </summary>
    private void Frequencytype_SelectedIndexChangedInAdminreport(Object sender, EventArgs e)
    {
        // The sender is the frequency drop-down itself. Its SelectedValue is 0, 1 or 4, matching
        // the list items.
        DropDownList tmpddl = (DropDownList)sender;
        CheckBox monday = (CheckBox)Page.FindControl("monday");
        CheckBox tuesday = (CheckBox)Page.FindControl("tuesday");
        CheckBox wednesday = (CheckBox)Page.FindControl("wednesday");
        CheckBox thursday = (CheckBox)Page.FindControl("thursday");
        CheckBox friday = (CheckBox)Page.FindControl("friday");
        CheckBox saturday = (CheckBox)Page.FindControl("saturday");
        CheckBox sunday = (CheckBox)Page.FindControl("sunday");
        TextBox exec = (TextBox)Page.FindControl("frequencyexecutiontime");
        DropDownList interval = (DropDownList)Page.FindControl("interval_in_minutes");
        Label linforeport = (Label)Page.FindControl("labreportinfo");
        // lab54 is the weekday label, lab56 the interval label and lab153 the execution time
        // label, as set by the report form.
        Label weekdaylab = (Label)Page.FindControl("lab54");
        Label intervallab = (Label)Page.FindControl("lab56");
        Label exectimelab = (Label)Page.FindControl("lab153");

        // All looked-up controls must exist. If any lookup returns null, the handler does nothing:
        // it neither writes the session nor changes visibility.
        if (monday != null && tuesday != null && wednesday != null && thursday != null && friday != null && saturday != null && sunday != null && interval != null && exec != null && linforeport != null && weekdaylab != null && exectimelab != null && intervallab != null) 
        {
            VGglobal.global_log_to_file("admin", string.Format("Received value {0} and setting session", tmpddl.SelectedValue),055, VGglobal.verbosity_level);
            // Storing the choice lets create_edit_report preselect it when it rebuilds the form,
            // as long as it is editing an existing record.
            Session["reporttypevar"] = tmpddl.SelectedValue;
            // Value 0 shows every schedule control as inline-block and hides the info label. Any
            // other value does the reverse.
            if (tmpddl.SelectedValue == "0")
            { // Make everything visible
                monday.Style.Add("display", "inline-block");
                tuesday.Style.Add("display", "inline-block"); 
                wednesday.Style.Add("display", "inline-block");
                thursday.Style.Add("display", "inline-block");
                friday.Style.Add("display", "inline-block");
                saturday.Style.Add("display", "inline-block");
                sunday.Style.Add("display", "inline-block");
                interval.Style.Add("display", "inline-block");
                exec.Style.Add("display", "inline-block");
                weekdaylab.Style.Add("display", "inline-block");
                intervallab.Style.Add("display", "inline-block");
                exectimelab.Style.Add("display", "inline-block");
                linforeport.Style.Add("display", "none");
            }
            else
            {
                monday.Style.Add("display", "none");
                tuesday.Style.Add("display", "none"); 
                wednesday.Style.Add("display", "none");
                thursday.Style.Add("display", "none");
                friday.Style.Add("display", "none");
                saturday.Style.Add("display", "none");
                sunday.Style.Add("display", "none");
                interval.Style.Add("display", "none");
                exec.Style.Add("display", "none");
                weekdaylab.Style.Add("display", "none");
                intervallab.Style.Add("display", "none");
                exectimelab.Style.Add("display", "none");

                // Value 1 shows text 300; every other non-zero value, such as 4, shows text 301.
                // The label is then displayed as a block.
                if (tmpddl.SelectedValue == "1")
                    linforeport.Text = get_tekst(300, 0);
                else
                    linforeport.Text = get_tekst(301, 0);
                linforeport.Style.Add("display", "block");
            }
        }
    }
}
