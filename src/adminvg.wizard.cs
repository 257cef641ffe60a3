/*
 * Builds the setup wizard's current step at runtime and handles two server-side events from its
 * controls. create_wizard_part reads the licence counts and then builds a panel inside
 * UpdatePanel1. The panel holds a title, a seven-cell progress strip, navigation buttons, an error
 * label and the content for the chosen step. Most navigation runs in client script. Steps 3 to 6
 * wire the next button, and step 4 the back button, to server handlers, so that step's inputs can
 * be saved before moving on. add_users_from_swyx builds the queue, skin and after-call-work
 * pickers for step 4. Daily_CheckedChanged keeps the seven weekday checkboxes in step with the
 * daily-report checkbox.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Sockets;
using System.Runtime;
using System.Security;
using System.Security.Cryptography;
using System.Data.Odbc;
using Microsoft.Win32;
using System.DirectoryServices;
using System.Drawing;
using System.Data.SqlClient;



public partial class adminvg : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Adds the controls for wizard step wizardpart (1 to 7) to UpdatePanel1. directionright says
    /// whether the user is moving forward; it only matters when a step is skipped. Any exception
    /// after the licence lookup is caught and logged, so a failure leaves a partly built panel
    /// rather than an error page.
    /// </summary>
    protected void create_wizard_part(int wizardpart, bool directionright)
    {

        bool isenhanced = false;
        int maxnumberofqueues = 0;
        int amountofqueuesavailable = 0;
        // Fixed at 100; it only prefixes the error message written by the outer catch.
        int global_function_step = 100;

        int currentfeaturepacknumber = 0;
        int amountofdirectusers = 0;

        // Fills the four licence values by reference; everything below that depends on edition or
        // queue limits reads these locals.
        get_licenses_loc(3, -1, ref isenhanced, ref currentfeaturepacknumber, ref amountofqueuesavailable, ref amountofdirectusers);

      

        // The queue limit is the larger of the two licence counts; for example, a feature pack
        // number of 3 and 5 available queues gives a limit of 5.
        if (currentfeaturepacknumber > amountofqueuesavailable)
            maxnumberofqueues = currentfeaturepacknumber;
        else
            maxnumberofqueues = amountofqueuesavailable;

        try
        {
            // Steps 5 and 6 need the enhanced licence. Without it, moving forward from 5 or 6
            // lands on 7 and moving back lands on 4, so a standard licence never shows the report
            // or mail steps.
            if (wizardpart == 5 || wizardpart == 6)
                if (!isenhanced)
                    if (directionright)
                        wizardpart = 7;
                    else
                        wizardpart = 4;


            VGglobal.global_log_to_file("admin", String.Format("starting the wizard part for {0}",wizardpart), 8888, 4);

            System.Web.UI.WebControls.Panel pan00 = new System.Web.UI.WebControls.Panel();

            pan00.CssClass = "wizardpanel";
            pan00.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Left;
            // Control IDs carry the step number, so panels built for different steps get distinct
            // IDs.
            pan00.ID = String.Format("pan00_{0}",wizardpart);

            System.Web.UI.WebControls.Label lab10 = new System.Web.UI.WebControls.Label();
            lab10.Text = System.String.Format("<h1>{0}</h1>", get_tekst(7));
            lab10.ID = "lab10";
            lab10.Height = 50;
            lab10.Style.Add(HtmlTextWriterStyle.MarginTop, "32px");
            lab10.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            lab10.Style.Add(HtmlTextWriterStyle.MarginRight, "32px");
            pan00.Controls.Add(lab10);

            System.Web.UI.WebControls.Literal lit10 = new System.Web.UI.WebControls.Literal();
            lit10.Text = "<br />";

            pan00.Controls.Add(lit10);

            System.Web.UI.WebControls.Table tablewizprogress = new System.Web.UI.WebControls.Table();
            tablewizprogress.ID = string.Format("tablewiz{0}",wizardpart);
            tablewizprogress.Style.Add("table-layout", "fixed");
            tablewizprogress.Style.Add("cellpadding", "0");
            System.Web.UI.WebControls.TableRow tablewizprogressrow = new System.Web.UI.WebControls.TableRow();

            // Builds one progress cell per step. Each holds a disabled link with ID lin1 to lin7
            // whose onclick calls the client function thisfunc with that step number.
            for (int i = 1; i <= 7; i++)
            {
                System.Web.UI.WebControls.TableCell thecell = new System.Web.UI.WebControls.TableCell();

                System.Web.UI.WebControls.LinkButton li1 = new System.Web.UI.WebControls.LinkButton();
                li1.ID = String.Format("lin{0}", i);
                switch (i)
                {
                    case 1:
                        li1.Text = get_tekst(8);
                        break;
                    case 2:
                        li1.Text = get_tekst(9);
                        break;
                    case 3:
                        li1.Text = get_tekst(10);
                        break;
                    case 4:
                        li1.Text = get_tekst(11);
                        break;
                    case 5:
                        li1.Text = get_tekst(12);
                        break;
                    case 6:
                        li1.Text = get_tekst(13);
                        break;
                    case 7:
                        li1.Text = get_tekst(14);
                        break;

                }
                String csi = String.Format("return thisfunc({0})", i);

                li1.Attributes.Add("onclick", csi);
                
                li1.Enabled = false;
                thecell.Controls.Add(li1);



                // Colours the cells by position: earlier steps green, the current step blue, later
                // steps pale blue. For step 3, cells 1 and 2 are green, cell 3 is blue and cells 4
                // to 7 are pale.
                if (i < wizardpart)
                    thecell.ForeColor = Color.FromArgb(126, 211, 63);
                if (i == wizardpart)
                    thecell.ForeColor = Color.FromArgb(0, 115, 168);
                if (i > wizardpart)
                    thecell.ForeColor = Color.FromArgb(187, 216, 227);

                // For a standard licence, steps 5 and 6 are greyed whatever their position,
                // because the skip logic above never visits them.
                if (!isenhanced)
                    if (i == 5 || i == 6)
                        thecell.ForeColor = Color.FromArgb(179, 179, 179);

                thecell.Style.Add("padding", "0");

                if (i < 7)
                {

                    // get_language is called for every cell. Language 0 gets narrower right
                    // padding than other languages, so the strip can fit the labels of each
                    // language.
                    int languageref = get_language();


                    if (languageref == 0)
                    {
                        thecell.Style.Add("padding-right", "38px");
                    }
                    else
                    {

                        thecell.Style.Add("padding-right", "57px");
                    }

                }
                else
                    thecell.Style.Add("padding-right", "0px");

                if (i == 0)
                    thecell.Style.Add("padding-left", "35px");
                else
                    thecell.Style.Add("padding-left", "0px");



                tablewizprogressrow.Cells.Add(thecell);

            }

            tablewizprogress.Rows.Add(tablewizprogressrow);

            tablewizprogress.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
            pan00.Controls.Add(tablewizprogress);

            System.Web.UI.WebControls.Literal lit11 = new System.Web.UI.WebControls.Literal();
            lit11.Text = "<hr />";

            pan00.Controls.Add(lit11);


            System.Web.UI.WebControls.Literal lity00 = new System.Web.UI.WebControls.Literal();
            lity00.Text = "<div class=\"navbuttonsdiv\">";

            pan00.Controls.Add(lity00);




            // The button that jumps straight to the final step. Its onclick always calls func(7),
            // and it is visible only on step 1.
            System.Web.UI.WebControls.Button but03 = new System.Web.UI.WebControls.Button();
            but03.Text = get_tekst(17);
            but03.ID = String.Format("but03_{0}", wizardpart);
            but03.CssClass = "navbuttons";

            String cs03 = String.Format("return func({0});", 7);

            but03.Attributes.Add("onclick", cs03);
            but03.EnableViewState = false;

            if (wizardpart != 1)
                but03.Style.Add("display", "none");

            pan00.Controls.Add(but03);





            // The back button. On every step except 4 it only calls the client function bfunc with
            // the current step.
            System.Web.UI.WebControls.Button but02 = new System.Web.UI.WebControls.Button();
            but02.Text = get_tekst(16);
            but02.ID = String.Format("but02_{0}", wizardpart);
            but02.CssClass = "navbuttons";

            String cs02 = String.Format("return bfunc({0});", wizardpart);

            // Step 4 goes back through the server handler Backwizard instead; the client script
            // stores the queue-user assignments before that postback.
            if (wizardpart == 4)
                but02.Click += new EventHandler(Backwizard);
            else
                but02.Attributes.Add("onclick", cs02);

            but02.EnableViewState = false;


            // There is no back button on the first step or on the final step.
            if (wizardpart == 1 || wizardpart == 7)
                but02.Style.Add("display", "none");

            pan00.Controls.Add(but02);



            // The next button. On step 7 its text is get_tekst(14) without its first three
            // characters. That text must be at least three characters long; otherwise Substring
            // throws and the outer catch stops the panel being built.
            System.Web.UI.WebControls.Button but01 = new System.Web.UI.WebControls.Button();

            if (wizardpart == 7)
                but01.Text = get_tekst(14).Substring(3);
            else
                but01.Text = get_tekst(15);

            but01.ID = String.Format("but01_{0}", wizardpart);
            but01.CssClass = "navbuttons";
            String cs = String.Format("return func({0});", wizardpart);
            // Steps 3 to 6 post back to the server handler Nextwizard so that their inputs are
            // processed; steps 1, 2 and 7 only call the client function func with the step number.
            switch (wizardpart)
            {

                case 3:
                case 5:
                case 6:
                case 4:

                    but01.Click += new EventHandler(Nextwizard);

                    break;





                default:
                    but01.Attributes.Add("onclick", cs);
                    break;

            }
            // Step 4 gets both the server Click handler and the client onclick. Because the script
            // is written as "return func(4)", a false result cancels the submit and Nextwizard
            // does not run.
            if (wizardpart == 4)
                but01.Attributes.Add("onclick", cs);


            but01.EnableViewState = false;

            pan00.Controls.Add(but01);



            System.Web.UI.WebControls.Literal lity = new System.Web.UI.WebControls.Literal();
            lity.Text = "</div>";

            pan00.Controls.Add(lity);


            pan00.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan00);



            // The error label is always added, with ID "error", and is empty unless step 3 has a
            // stored queue error.
            System.Web.UI.WebControls.Label lab30 = new System.Web.UI.WebControls.Label();

            lab30.Text = "";


            // If the session holds no wizardqueueerror, Session[...] is null and ToString throws;
            // the empty catch then leaves the label blank. Leaving any step other than 3 removes
            // the key, so a queue error shows only on step 3 and does not come back on later
            // visits.
            try
            {
                if (wizardpart == 3)
                {
                    if (Session["wizardqueueerror"].ToString().Length > 0)
                    {

                        lab30.Text = Session["wizardqueueerror"].ToString();

                        VGglobal.global_log_to_file("admin", String.Format("Setting wizard error to {0}", Session["wizardqueueerror"].ToString()), 5522, 4);
                    }


                }
                else
                {
                    Session.Remove("wizardqueueerror");
                    VGglobal.global_log_to_file("admin", String.Format("Removing session var"), 5523, 4);
                }
            }
            catch (Exception e)
            {

            }

            lab30.ID = "error";
            lab30.CssClass = "errormessage";
            lab30.EnableViewState = false;
            pan00.Controls.Add(lab30);




            pan00.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(pan00);


            // Step 1 shows two fixed texts and has no inputs.
            if (wizardpart == 1)
            {
                System.Web.UI.WebControls.Label lab11 = new System.Web.UI.WebControls.Label();
                lab11.Text = get_tekst(18);
                lab11.ID = "lab11";
                lab11.CssClass = "labelwizard";
                pan00.Controls.Add(lab11);


                System.Web.UI.WebControls.Literal lit001 = new System.Web.UI.WebControls.Literal();
                lit001.Text = "<br /> <br /> ";

                pan00.Controls.Add(lit001);



                System.Web.UI.WebControls.Label lab13 = new System.Web.UI.WebControls.Label();
                lab13.Text = get_tekst(19);
                lab13.ID = "lab13";
                lab13.CssClass = "labelwizard";
                pan00.Controls.Add(lab13);



            }





            // Step 2 summarises the licence. amountofdirectusers chooses between two sets of
            // texts: zero gives the edition texts and 300-pixel labels, and any other value gives
            // the direct-user texts and 400-pixel labels.
            if (wizardpart == 2)
            {
                System.Web.UI.WebControls.Label lab21 = new System.Web.UI.WebControls.Label();
                lab21.Text = get_tekst(20);
                lab21.ID = "lab21";
                lab21.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab21.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                pan00.Controls.Add(lab21);

                System.Web.UI.WebControls.Literal lit03 = new System.Web.UI.WebControls.Literal();
                lit03.Text = "<br /><br />";

                pan00.Controls.Add(lit03);




                System.Web.UI.WebControls.Label lab23 = new System.Web.UI.WebControls.Label();
                int lab23width = 300;
                if (amountofdirectusers == 0)
                {
                    lab23.Text = get_tekst(21);
                    lab23width = 300;
                }
                else
                {
                    lab23.Text = get_tekst(438);
                    lab23width = 400;
                }
                lab23.ID = "lab23";
                lab23.Width = lab23width;
                lab23.Style.Add(HtmlTextWriterStyle.MarginTop, "20px");
                lab23.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                pan00.Controls.Add(lab23);




                // With no direct users this label shows the edition name chosen by isenhanced;
                // otherwise it shows the feature pack number.
                System.Web.UI.WebControls.Label lab23b = new System.Web.UI.WebControls.Label();

                lab23b.ID = "featurepack";

                if (amountofdirectusers == 0)
                {


                    if (isenhanced)
                        lab23b.Text = "VisualGroups Enhanced";
                    else
                        lab23b.Text = "VisualGroups Standard";
                }
                else
                {

                    lab23b.Text = Convert.ToString(currentfeaturepacknumber);
                }

                lab23b.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
                lab23b.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
                pan00.Controls.Add(lab23b);


                System.Web.UI.WebControls.Literal lit04 = new System.Web.UI.WebControls.Literal();
                lit04.Text = "<br /><br />";

                pan00.Controls.Add(lit04);


                // The queue count row appears when there is no positive feature pack number or
                // when queues are available. For example, feature pack 2 with 0 available queues
                // hides it.
                if (currentfeaturepacknumber <= 0 || amountofqueuesavailable != 0)
                {



                    System.Web.UI.WebControls.Label lab24 = new System.Web.UI.WebControls.Label();

                    if (amountofdirectusers == 0)
                        lab24.Text = get_tekst(22);
                    else
                        lab24.Text = get_tekst(439);

                    lab24.ID = "lab24";
                    lab24.Width = lab23width;
                    lab24.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                    lab24.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                    pan00.Controls.Add(lab24);




                    System.Web.UI.WebControls.Label lab25 = new System.Web.UI.WebControls.Label();
                    lab25.ID = "amount";

                    // With no direct users the row shows the larger queue limit computed above;
                    // otherwise it shows only the available queue count.
                    if (amountofdirectusers == 0)
                        lab25.Text = Convert.ToString(maxnumberofqueues);
                    else
                        lab25.Text = Convert.ToString(amountofqueuesavailable);

                    lab25.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
                    lab25.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
                    pan00.Controls.Add(lab25);

                    add_breaks(pan00, 2);

                }

                System.Web.UI.WebControls.Label lab28 = new System.Web.UI.WebControls.Label();
                lab28.Text = get_tekst(322);
                lab28.ID = "lab29";
                lab28.Width = lab23width;
                lab28.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                lab28.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                pan00.Controls.Add(lab28);




                // The version label is set from a fixed string and does not depend on the licence.
                System.Web.UI.WebControls.Label lab29 = new System.Web.UI.WebControls.Label();
                lab29.ID = "version";

                lab29.Text = "1.5.1.0";

                lab29.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
                lab29.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
                pan00.Controls.Add(lab29);





                System.Web.UI.WebControls.Literal lit06 = new System.Web.UI.WebControls.Literal();
                lit06.Text = "<br /><br />";

                pan00.Controls.Add(lit06);


                if (amountofdirectusers == 0)
                {

                    System.Web.UI.WebControls.Label lab26 = new System.Web.UI.WebControls.Label();

                    if (maxnumberofqueues > 0)
                        lab26.Text = get_tekst(24);
                    else
                        lab26.Text = get_tekst(24);

                    lab26.ID = "lab26";
                    lab26.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                    lab26.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                    pan00.Controls.Add(lab26);

                    System.Web.UI.WebControls.Literal lit05 = new System.Web.UI.WebControls.Literal();
                    lit05.Text = "<br />";

                    pan00.Controls.Add(lit05);
                }


                // Check maximum amount of queues 


                if (amountofdirectusers == 0)
                {


                    // Warns when there is no queue limit or when more queues are active than the
                    // limit allows. For example, a limit of 5 with 6 active queues shows the
                    // warning. When the limit is 0, get_number_of_active_queues is not called.
                    if (maxnumberofqueues == 0 || get_number_of_active_queues() > maxnumberofqueues)
                    {

                        System.Web.UI.WebControls.Label lab27 = new System.Web.UI.WebControls.Label();
                        lab27.Text = get_tekst(323);
                        lab27.ID = "lab27wiz";
                        lab27.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                        lab27.Style.Add(HtmlTextWriterStyle.Color, "red");
                        lab27.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                        pan00.Controls.Add(lab27);
                    }
                }

                else
                    if (currentfeaturepacknumber > 0 && amountofqueuesavailable > 0)
                {

                    // For direct-user licences a different warning appears when both the feature
                    // pack number and the available queue count are positive.
                    System.Web.UI.WebControls.Label lab27 = new System.Web.UI.WebControls.Label();
                    lab27.Text = get_tekst(440);
                    lab27.ID = "lab27wiz";
                    lab27.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                    lab27.Style.Add(HtmlTextWriterStyle.Color, "red");
                    lab27.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                    pan00.Controls.Add(lab27);


                }




            }





            // Step 3 lists queue names in a table whose first column is a 40-pixel "#" column and
            // whose second column is 400 pixels wide.
            if (wizardpart == 3)
            {
                System.Web.UI.WebControls.Label lab31 = new System.Web.UI.WebControls.Label();
                lab31.Text = get_tekst(25);
                lab31.ID = "lab31";
                lab31.EnableViewState = false;
                lab31.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab31.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                pan00.Controls.Add(lab31);

                System.Web.UI.WebControls.Literal lit12 = new System.Web.UI.WebControls.Literal();
                lit12.Text = "<br /><br />";

                pan00.Controls.Add(lit12);


                System.Web.UI.WebControls.Panel pan09 = new System.Web.UI.WebControls.Panel();

                pan09.ID = "panwiz0";
                // View state is off for the whole queue table, so its contents come only from what
                // is rebuilt on each request.
                pan09.EnableViewState = false;
                pan09.CssClass = "wizardqueue";
                pan00.Controls.Add(pan09);



                System.Web.UI.WebControls.Table tablequeue = new System.Web.UI.WebControls.Table();

                tablequeue.ID = "tablequeue";
                tablequeue.EnableViewState = false;
                tablequeue.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");


                System.Web.UI.WebControls.TableRow tablequeueheaderrow = new System.Web.UI.WebControls.TableRow();

                tablequeueheaderrow.EnableViewState = false;

                System.Web.UI.WebControls.TableCell thecell1 = new System.Web.UI.WebControls.TableCell();
                thecell1.EnableViewState = false;

                thecell1.Text = "#";
                thecell1.Width = 40;
                tablequeueheaderrow.Cells.Add(thecell1);


                System.Web.UI.WebControls.TableCell thecell2 = new System.Web.UI.WebControls.TableCell();

                thecell2.Text = get_tekst(27);
                thecell2.EnableViewState = false;
                thecell2.Width = 400;
                tablequeueheaderrow.Cells.Add(thecell2);



                tablequeue.Rows.Add(tablequeueheaderrow);


                // The number of queue rows is the queue limit when there are no direct users, and
                // a fixed 5 otherwise. For example, a limit of 8 gives 8 rows, and any direct-user
                // licence gives 5.
                fill_queuetext_already_existing(tablequeue, amountofdirectusers == 0 ? maxnumberofqueues : 5);



                pan09.Controls.Add(tablequeue);


                pan00.Controls.Add(pan09);
            }


            if (wizardpart == 4)
            {

                // Step 4 uses mode 1 of the user picker, which gives the wizard's margins and no
                // extra heading.
                add_users_from_swyx(pan00, 1);

            }


            // Reports

            if (wizardpart == 5)
            {
                // Step 5 holds the report settings; the skip logic only reaches it with the
                // enhanced licence.
                fill_report_data(pan00);

            }


            if (wizardpart == 6)
            {


                // Step 6 holds the mail server settings; the log lines before and after mark where
                // fill_smtp_data starts and ends.
                VGglobal.global_log_to_file("admin", "Going to fill_smtp_data", 3232, 4);
                fill_smtp_data(pan00);
                VGglobal.global_log_to_file("admin", "Ending fill_smtp_data", 3232, 4);

            }



            // The final step shows closing texts and repeats the licence warnings from step 2,
            // under the ID lab27wizfin so they do not clash with step 2's IDs.
            if (wizardpart == 7)
            {

                add_breaks(pan00, 1);

                System.Web.UI.WebControls.Label lab70 = new System.Web.UI.WebControls.Label();

                lab70.Text = get_tekst(67);
                lab70.ID = "lab71";
                lab70.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
                lab70.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                pan00.Controls.Add(lab70);
                System.Web.UI.WebControls.Literal lit20 = new System.Web.UI.WebControls.Literal();
                lit20.Text = "<br /> <br /> ";

                pan00.Controls.Add(lit20);

                if (amountofdirectusers == 0)
                {


                    // Uses the same test as step 2: no queue limit, or more active queues than the
                    // limit.
                    if (maxnumberofqueues == 0 || get_number_of_active_queues() > maxnumberofqueues)
                    {


                        System.Web.UI.WebControls.Label labwizwarn = new System.Web.UI.WebControls.Label();
                        labwizwarn.Text = get_tekst(323);
                        labwizwarn.ID = "lab27wizfin";
                        labwizwarn.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                        labwizwarn.Style.Add(HtmlTextWriterStyle.Color, "red");
                        labwizwarn.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                        pan00.Controls.Add(labwizwarn);

                        add_breaks(pan00, 2);
                    }

                }

                else
                    if (currentfeaturepacknumber > 0 && amountofqueuesavailable > 0)
                    {

                        System.Web.UI.WebControls.Label labwizwarn2 = new System.Web.UI.WebControls.Label();
                        labwizwarn2.Text = get_tekst(440);
                        labwizwarn2.ID = "lab27wizfin";
                        labwizwarn2.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                        labwizwarn2.Style.Add(HtmlTextWriterStyle.Color, "red");
                        labwizwarn2.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                        pan00.Controls.Add(labwizwarn2);

                        add_breaks(pan00, 2);
                    }


                
                System.Web.UI.WebControls.Label lab72 = new System.Web.UI.WebControls.Label();



                lab72.Text = get_tekst(68);
                lab72.ID = "lab73";
                lab72.Style.Add(HtmlTextWriterStyle.MarginTop, "10px");
                lab72.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
                pan00.Controls.Add(lab72);



            }
        }

        catch (Exception e)
        {

            // The log message puts global_function_step before the exception text, so a failure
            // here is logged as "100Error in creating wizard …".
            VGglobal.global_log_to_file("admin", String.Format("{1}Error in creating wizard {0}", e.Message, global_function_step), 10077, 4);

        }
    }


    /// <summary>
    /// Server handler for step 4's back button. It saves the queue-user assignments and then defers
    /// the move back to a timer.
    /// </summary>
    private void Backwizard(
  Object sender, EventArgs e)
    {

        VGglobal.global_log_to_file("admin", "backwizard button click", 782, 4);

        System.Web.UI.WebControls.Button but = (System.Web.UI.WebControls.Button)sender;



        // Reads the step from the button ID: for "but02_4", the character at index 6 is "4". This
        // works because step numbers are single digits.
        int wizardpart = Convert.ToInt32(but.ID.Substring(6, 1));


        if (wizardpart == 4)
        {

            // Stores nothing here (step 4 has no gentab0_1 table); the client script stored the
            // assignments before this postback.
            savequeueuserwizard(1);


            // Stores the step followed by a minus sign, for example "4-", in HiddenFieldfunction.
            HiddenFieldfunction.Text = Convert.ToString(wizardpart) + "-";
         

            // Starts Timer1 with a 200-millisecond interval; nothing else is done here.
            Timer1.Interval = 200;
            Timer1.Enabled = true;
        }

    }

    /// <summary>
    /// Builds the queue, skin and after-call-work pickers followed by the two-list user panel. Mode
    /// 1 is the wizard layout with left margins. Mode 11 adds a heading and intro and hides the
    /// queue label and queue list.
    /// </summary>
    private void add_users_from_swyx(System.Web.UI.WebControls.Panel pan0,int addusermode)
    {


        if (addusermode == 11)
        {

            System.Web.UI.WebControls.Label lab241 = new System.Web.UI.WebControls.Label();
            lab241.Text = String.Format("<h1>{0}</h1>", get_tekst(82));
            lab241.ID = "lab241";

            pan0.Controls.Add(lab241);


            add_breaks(pan0, 2);


            System.Web.UI.WebControls.Label lab2411 = new System.Web.UI.WebControls.Label();
            lab2411.Text = get_tekst(83);
            lab2411.ID = "lab2411";

            pan0.Controls.Add(lab2411);
            add_breaks(pan0, 1);
        }
        System.Web.UI.WebControls.Label lab41 = new System.Web.UI.WebControls.Label();
        lab41.Text =  get_tekst(29);
        lab41.ID = "lab41";
        lab41.Width = 150;
        lab41.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
        lab41.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");

        if (addusermode == 11)
            lab41.Style.Add("display", "none");

        pan0.Controls.Add(lab41);


        // fill_drop_with_queues both fills the list and returns the queue count, which is later
        // passed to create_doublepanel.
        System.Web.UI.WebControls.DropDownList theqdrop = new System.Web.UI.WebControls.DropDownList();

        int thenumberofqueues = fill_drop_with_queues(theqdrop);

        // The queue list always has ID queue1 whatever the mode, while the skin and after-call
        // lists take the mode in their IDs.
        theqdrop.ID = String.Format("queue1");
        theqdrop.AutoPostBack = false;

        // Changing the queue runs the client function write_doublepaneldata with the mode and 1,
        // without a postback because AutoPostBack is off.
        theqdrop.Attributes.Add("onchange", String.Format("return write_doublepaneldata({0},1)",addusermode));

        if (addusermode == 11)
            theqdrop.Style.Add("display", "none");
        else
            theqdrop.Style.Add(HtmlTextWriterStyle.MarginLeft, "100px");
        pan0.Controls.Add(theqdrop);

        add_breaks(pan0, 2);


        System.Web.UI.WebControls.Label lab42 = new System.Web.UI.WebControls.Label();
        lab42.Text = get_tekst(30);
        lab42.ID = "lab422";
        lab42.Width = 250;
        lab42.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
        if (addusermode == 1)
            lab42.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
        pan0.Controls.Add(lab42);



        System.Web.UI.WebControls.DropDownList theskindrop = new System.Web.UI.WebControls.DropDownList();
        theskindrop.Style.Add(HtmlTextWriterStyle.MarginLeft, "0px");
        // Fills the skin list by calling fill_drop_with_skins with -1 and 2000; the list's ID is
        // skin1 or skin11 depending on the mode.
        fill_drop_with_skins(theskindrop,-1,2000);
        theskindrop.ID = String.Format("skin{0}", addusermode);

        pan0.Controls.Add(theskindrop);







        // Add after call work options

        add_breaks(pan0, 2);
        System.Web.UI.WebControls.Label aflab334 = new System.Web.UI.WebControls.Label();
        aflab334.Text = get_tekst(456);
        aflab334.ID = "aflab334";
        aflab334.Width = 250;
        aflab334.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
        if (addusermode == 1)
            aflab334.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
        aflab334.EnableViewState = false;
        pan0.Controls.Add(aflab334);


        // The after-call-work list offers four choices with values 0 to 3. Their texts come from
        // get_tekst, so the values are what the rest of the page reads.
        System.Web.UI.WebControls.DropDownList theaftercalldrop = new System.Web.UI.WebControls.DropDownList();
        theaftercalldrop.ID = String.Format("aftercall{0}", addusermode);
        ListItem normalrow = new ListItem();
        normalrow.Text = get_tekst(457);
        normalrow.Value = "0";
        theaftercalldrop.Items.Add(normalrow);
        ListItem autowrapupon = new ListItem();
        autowrapupon.Text = get_tekst(458);
        autowrapupon.Value = "1";
        theaftercalldrop.Items.Add(autowrapupon);
        ListItem autowrapupoff = new ListItem();
        autowrapupoff.Text = get_tekst(459);
        autowrapupoff.Value = "2";
        theaftercalldrop.Items.Add(autowrapupoff);

        ListItem autowrapupwide = new ListItem();
        autowrapupwide.Text = get_tekst(498);
        autowrapupwide.Value = "3";
        theaftercalldrop.Items.Add(autowrapupwide);


        // Index 1 is preselected, so a new assignment defaults to the option with value "1".
        theaftercalldrop.SelectedIndex = 1;

        pan0.Controls.Add(theaftercalldrop);




        add_breaks(pan0, 2);



        // The two-list user panel is added last and receives the mode and the queue count from the
        // queue list.
        create_doublepanel(pan0, addusermode, thenumberofqueues);


    }

    /// <summary>
    /// Keeps the weekday checkboxes in step with the daily-report checkbox that raised the event.
    /// Each weekday is looked up by its fixed ID through Page.FindControl; if any lookup returns
    /// null, setting its properties throws a NullReferenceException.
    /// </summary>
    private void Daily_CheckedChanged(object sender, System.EventArgs e) {






        System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox)sender;

        System.Web.UI.WebControls.Label lab54 = (System.Web.UI.WebControls.Label)this.Page.FindControl("lab54");
        System.Web.UI.WebControls.CheckBox monday = (System.Web.UI.WebControls.CheckBox)this.Page.FindControl("monday");
        System.Web.UI.WebControls.CheckBox tuesday = (System.Web.UI.WebControls.CheckBox)this.Page.FindControl("tuesday");
        System.Web.UI.WebControls.CheckBox wednesday = (System.Web.UI.WebControls.CheckBox)this.Page.FindControl("wednesday");
        System.Web.UI.WebControls.CheckBox thursday = (System.Web.UI.WebControls.CheckBox)this.Page.FindControl("thursday");
        System.Web.UI.WebControls.CheckBox friday = (System.Web.UI.WebControls.CheckBox)this.Page.FindControl("friday");
        System.Web.UI.WebControls.CheckBox saturday = (System.Web.UI.WebControls.CheckBox)this.Page.FindControl("saturday");
        System.Web.UI.WebControls.CheckBox sunday = (System.Web.UI.WebControls.CheckBox)this.Page.FindControl("sunday");
        



        // Checking daily reports only enables the weekdays and leaves their checked state as it
        // was.
        if (chk.Checked)
        {
            monday.Enabled = true;
            tuesday.Enabled = true;
            wednesday.Enabled = true;
            thursday.Enabled = true;
            friday.Enabled = true;
            saturday.Enabled = true;
            sunday.Enabled = true;
            
        }
        else
        {
            // Unchecking disables all seven weekdays and also clears them, so no weekday stays
            // selected while daily reports are off.
            monday.Enabled = false;
            tuesday.Enabled = false;
            wednesday.Enabled = false;
            thursday.Enabled = false;
            friday.Enabled = false;
            saturday.Enabled = false;
            sunday.Enabled = false;

            monday.Checked = false;
            tuesday.Checked = false;
            wednesday.Checked = false;
            thursday.Checked = false;
            friday.Checked = false;
            saturday.Checked = false;
            sunday.Checked = false;





        }
    }
}
