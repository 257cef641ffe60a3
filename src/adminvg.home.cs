/*
 * Builds the server-side controls for two admin views: a home summary and a record section for a
 * chosen admin type. create_admin_home reads licence values once through get_licenses_loc. It then
 * branches on whether departmentadmin is 0 to pick texts, label widths, which count to show and
 * which warning to raise. create_admintableall reads the queuecreator session value and adds add,
 * edit and delete buttons, an intro label and a search box, all keyed by admintype, then fills a
 * fixed header panel and a scrolling body panel through create_admintable. Button states are
 * finished on the client by a startup script that receives admintype and the queuecreator value.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;

public partial class adminvg : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    //creates the content needed to show in the home panel: panadmincontenttop.
    private void create_admin_home(Panel panadmincontenttop)
    {
        // These defaults stay in effect if get_licenses_loc leaves them unset; departmentadmin -1
        // is not 0, so every department branch below would then be taken.
        bool enhanced = false;
        int standard_packs = 0;
        int enhanced_packs = 0;
        int amount_queues = 0;
        int departmentadmin = -1;

        // Every later decision uses the values returned through these ref arguments, so this call
        // must come before any control is built.
        get_licenses_loc(3, -1, ref enhanced, ref standard_packs, ref enhanced_packs, ref departmentadmin);
        // The queue total is the sum of both pack counts, e.g. 3 standard and 2 enhanced give 5.
        amount_queues = standard_packs + enhanced_packs;

        //top label of panel
        Label labsupervisortop = new Label();
        labsupervisortop.Text = String.Format("<h1>{0}</h1>", get_tekst(69));
        labsupervisortop.ID = "101";
        panadmincontenttop.Controls.Add(labsupervisortop);

        Literal liht1 = new Literal();
        liht1.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(liht1);

        Label labhometop = new Label();
        labhometop.Text = get_tekst(70);
        labhometop.ID = "lab702";
        panadmincontenttop.Controls.Add(labhometop);

        Literal liht2 = new Literal();
        liht2.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(liht2);

        Label labcurrent = new Label();
        labcurrent.Text = get_tekst(20);
        labcurrent.ID = "labhome21";
        panadmincontenttop.Controls.Add(labcurrent);

        // Each caption label that precedes a bold value gets this width, so the values start at
        // the same offset: 300 when departmentadmin is 0 and 400 otherwise.
        int labwidth;
        if (departmentadmin == 0)
            labwidth = 300;
        else
            labwidth = 400;

        Literal liht3 = new Literal();
        liht3.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(liht3);

        Label labcurrentf = new Label();
        if (departmentadmin == 0)
            labcurrentf.Text = get_tekst(21);
        else
            labcurrentf.Text = get_tekst(438);
        labcurrentf.ID = "labhome23";
        labcurrentf.Width = labwidth;
        labcurrentf.Style.Add(HtmlTextWriterStyle.MarginTop, "20px");
        panadmincontenttop.Controls.Add(labcurrentf);

        Label lab21 = new Label();
        lab21.ID = "featurepackhome";
        // For departmentadmin 0 the value is the edition name chosen by the enhanced flag;
        // otherwise it is the standard pack count as a number.
        if (departmentadmin == 0)
        {
            if (enhanced == true)
                lab21.Text = "VisualGroups Enhanced";
            else
                lab21.Text = "VisualGroups Standard";
        }
        else
            lab21.Text = Convert.ToString(standard_packs);
        lab21.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
        lab21.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
        panadmincontenttop.Controls.Add(lab21);

        Literal liht4 = new Literal();
        liht4.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(liht4);

        // The count row appears when there are no standard packs or there are any enhanced packs.
        // With 5 standard and 0 enhanced it is hidden. With 5 standard and 2 enhanced it shows 7
        // when departmentadmin is 0, or 2 otherwise.
        if ((standard_packs <= 0) || (enhanced_packs != 0)) //not only standard license packs
        {
            Label labamounts = new Label();
            if (departmentadmin == 0)
                labamounts.Text = get_tekst(22);
            else
                labamounts.Text = get_tekst(439);
            labamounts.ID = "lab24home";
            labamounts.Width = labwidth;
            labamounts.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            panadmincontenttop.Controls.Add(labamounts);

            Label lblamounts = new Label();
            lblamounts.ID = "amounthome";
            if (departmentadmin == 0)
                lblamounts.Text = Convert.ToString(amount_queues);
            else
                lblamounts.Text = Convert.ToString(enhanced_packs);
            lblamounts.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            lblamounts.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
            panadmincontenttop.Controls.Add(lblamounts);

            add_breaks(panadmincontenttop, 2);
        }

        Label labversion = new Label();
        labversion.Text = get_tekst(322);
        labversion.ID = "lab29home";
        labversion.Width = labwidth;
        labversion.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
        panadmincontenttop.Controls.Add(labversion);

        Label lblversion = new Label();
        lblversion.ID = "versionhome";
        lblversion.Text = "1.5.1.0";
        lblversion.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
        lblversion.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
        panadmincontenttop.Controls.Add(lblversion);

        Literal liht5 = new Literal();
        liht5.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(liht5);

        if (departmentadmin == 0)
        {
            Label label1 = new Label();
            if (amount_queues > 0)
                label1.Text = get_tekst(24);// "Page showing the admin functions for VisualGroups 3. Navigate through the menu on the left for administrative functions or management of queues with special management needs.";
            else
                label1.Text = get_tekst(24);
            label1.ID = "lab26home";
            label1.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
            panadmincontenttop.Controls.Add(label1);

            Literal litht = new Literal();
            litht.Text = "<br />";
            panadmincontenttop.Controls.Add(litht);
        }

        if (departmentadmin == 0)
        {
            // The warning appears when no queue is licensed or when active queues exceed the
            // licensed total: with 5 licensed and 6 active it shows, with 5 active it does not.
            // Because of the short-circuit ||, the active count is fetched only when amount_queues
            // is non-zero.
            if ((amount_queues == 0) || (get_number_of_active_queues() > amount_queues))//no license, or there is more than one queue active who may not be there
            {
                Label label2 = new Label();
                label2.Text = get_tekst(323);
                label2.ID = "lab27home";
                label2.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                label2.Style.Add(HtmlTextWriterStyle.Color, "red");
                panadmincontenttop.Controls.Add(label2);
            }
        }
        else
        {
            // For any other departmentadmin value the warning appears only when both pack counts
            // are positive, e.g. 2 and 1, and never when either is 0.
            if ((standard_packs > 0) && (enhanced_packs > 0)) //only potential issue
            {
                Label label2 = new Label();
                label2.Text = get_tekst(440); 
                label2.ID = "lab27home";
                label2.Style.Add(HtmlTextWriterStyle.MarginTop, "5px");
                label2.Style.Add(HtmlTextWriterStyle.Color, "red");
                panadmincontenttop.Controls.Add(label2);
            }
        }
    }

    //main panel
    private void create_admintableall(Panel panadmincontenttop, int admintype)
    {
        //department selector: yes/=1, no/=0, not set/=-1, supergod/=-2
        int queue_create = 0;
        int language = get_language();
        try
        {
            // Convert.ToInt32 returns 0 for a missing session key, so the catch is reached only
            // for a value that cannot be converted. Both paths leave 0, which disables the add
            // button for type 4.
            queue_create = Convert.ToInt32(Session["queuecreator"]);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error defining rights to create queue {0}", ex.Message), 733);
            queue_create = 0;
        }

        Literal litadmind = new Literal();
        litadmind.Text = "<div class=\"adeddediv\">";
        panadmincontenttop.Controls.Add(litadmind);

        //show add button
        Button btnadd = new Button();
        // When language is 1, the add and edit captions are padded with two spaces on each side.
        btnadd.Text = (language==1?"  ":"") + get_tekst(161) + (language == 1 ? "  " : "");
        // Control IDs and client calls embed admintype, e.g. butadminadd4 and recordedit(4, 1, '
        // '), so each record type gets its own controls; the edit button passes 0 where add passes
        // 1.
        btnadd.ID = String.Format("butadminadd{0}",admintype);
        btnadd.OnClientClick = String.Format("return(recordedit({0}, 1, ' '));", admintype);
        btnadd.CssClass = "adedde";
        // For type 4 only queuecreator 1 enables adding. For type 3 the button is disabled when
        // queuecreator is -1 and enabled otherwise. Other types keep the default enabled state.
        if (admintype == 4) // standard/enhanced range of amount queue
        {
            if (queue_create == 1) //normal queue creator
                btnadd.Enabled = true;
            else                   //no queue creator
                btnadd.Enabled = false;
        }

        if (admintype == 3) //qroup admin
        {
            if ((queue_create == -1) || ((queue_create == -2) && (admintype == 4)))   //queue creator (means groupleader is allowed to make teams)
                btnadd.Enabled = false;
            else
                btnadd.Enabled = true;
        }

        // The add button is built for every type but placed on the page only for these five; edit
        // and delete are always added.
        if ((admintype == 3) || (admintype == 4) || (admintype == 6) || (admintype == 9) || (admintype == 14))
            panadmincontenttop.Controls.Add(btnadd);

        //show edit button
        Button btnedit = new Button();
        btnedit.Text = (language == 1 ? "  " : "") + get_tekst(162) + (language == 1 ? "  " : "");
        btnedit.ID = String.Format("butadminedit{0}",admintype);
        btnedit.Enabled = true;
        btnedit.OnClientClick = String.Format("return(recordedit({0}, 0, ' '));", admintype);
        btnedit.CssClass = "adedde";
        panadmincontenttop.Controls.Add(btnedit);

        //show delete button
        Button btndelete = new Button();
        btndelete.Enabled = true;
        btndelete.Text = get_tekst(163);
        btndelete.ID = String.Format("butadmindelete{0}", admintype);
        btndelete.OnClientClick = String.Format("return(recorddelete({0}));", admintype);
        btndelete.CssClass = "adedde";
        panadmincontenttop.Controls.Add(btndelete);

        //ick, browser needs this
        Literal literalb4 = new Literal();
        literalb4.Text = "</div><br><br>";
        panadmincontenttop.Controls.Add(literalb4);

        Label labtop = new Label();
        // Only the five known types get an intro text, and any other admintype leaves this label
        // empty. The label ID is admintype followed by 02, e.g. 402.
        if (admintype == 3)
            labtop.Text = get_tekst(72);// "\"groupleaders\" have administrative rights for the following VisualGroups;
        if (admintype == 4)
            labtop.Text = get_tekst(101);//Queueleaders need to be identified with the unique name of the interimqueue used for this queue. They are allowed to do almost all administrative functions for the queue they are responsible for;
        if (admintype == 6)
            labtop.Text = get_tekst(160);// botnumbers must be obtained from the technical Account Contact of the contract;
        if (admintype == 9)
            labtop.Text = get_tekst(359);//Licensed departments are allowed to see the department you choose, are allowed to see it in their department menu and are part of it;
        if (admintype == 14)
            labtop.Text = get_tekst(466);
        labtop.ID = String.Format("{0}02", admintype);
        labtop.Width = 820; //board +margins correct
        panadmincontenttop.Controls.Add(labtop);

        //show special tekst for queue leaders 
        Label lab;
        if (admintype == 4)
        {
            // This warning shows for type 4 whenever queuecreator is not 1, which is the same case
            // that disables the add button above.
            if (queue_create != 1)
            {
                add_breaks(panadmincontenttop, 2);
                lab = new Label();
                lab.Text = get_tekst(293);
                lab.CssClass = "queuewarning";
                lab.ID = String.Format("extra{0}02", admintype);
                lab.Width = 820; //board +margins correct
                panadmincontenttop.Controls.Add(lab);
            }
        }

        //append some blank spaces
        Literal liht6 = new Literal();
        liht6.Text = "<br /><br />";
        panadmincontenttop.Controls.Add(liht6);

        //show search textbox
        TextBox txtsearch = new TextBox();
        // The placeholder follows the same type mapping as the intro label, and every key release
        // calls adminkeyup with admintype.
        txtsearch.ID = String.Format("adminsearch{0}", admintype);//special :)
        txtsearch.Width = 200;
        txtsearch.EnableViewState = true;
        if (admintype == 3)
            txtsearch.Attributes["placeholder"] = get_tekst(76);
        if (admintype == 4)
            txtsearch.Attributes["placeholder"] = get_tekst(105);
        if (admintype == 6)
            txtsearch.Attributes["placeholder"] = get_tekst(164);
        if (admintype == 9)
            txtsearch.Attributes["placeholder"] = get_tekst(360);
        if (admintype == 14)
            txtsearch.Attributes["placeholder"] = get_tekst(467);
        txtsearch.Style.Add(HtmlTextWriterStyle.MarginBottom, "5px");
        txtsearch.Style.Add(HtmlTextWriterStyle.MarginLeft, "0px");

        txtsearch.Attributes.Add("onkeyup", String.Format("return adminkeyup({0});", admintype));  //please notice ajax datapostback will not do! because of speed
        panadmincontenttop.Controls.Add(txtsearch);

        //append blank space table headers remain visible with scrolling table below
        Literal liht7 = new Literal();
        liht7.Text = "<br />";
        panadmincontenttop.Controls.Add(liht7);

        //show panel 16 headers always visible, panel 4 has the table below scrollable
        Panel panw16 = new Panel();
        // The IDs pan16 and pan4 are fixed, so this section can be added only once per page
        // without duplicate control IDs. create_admintable gets true for this header panel and
        // false for the body panel below, which scrolls vertically.
        panw16.ID = "pan16";
        panw16.BorderWidth = 1;
        panw16.CssClass = "singlepanelheader"; //The overflow: auto; creates a second horizontal scrollbar after adding this;
        panw16.HorizontalAlign = HorizontalAlign.Left;
        panadmincontenttop.Controls.Add(panw16);
        create_admintable(panw16, true, admintype);

        //show table in panel
        Panel panw4 = new Panel();
        panw4.ID = "pan4";
        panw4.BorderWidth = 1;
        panw4.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
        panw4.Style.Add(HtmlTextWriterStyle.OverflowY, "scroll");
        panw4.HorizontalAlign = HorizontalAlign.Left;
        panw4.CssClass = "singlepanelcontent"; // "overflow: auto; or background : hmm;
        panadmincontenttop.Controls.Add(panw4);
        create_admintable(panw4, false, admintype);

        //show button enable-disable states
        //false and true can not be recognized in if clause, because the javascript interpreter maybe does not recognize them
        string strjavastate = String.Format("<script language=\"'javascript'\">admincheckbuttonstates({0} , {1});</script>", admintype,queue_create);
        // The markup carries its own script tags, hence the final false argument. ScriptManager
        // keeps only the first script registered with this type and key in a request.
        ScriptManager.RegisterStartupScript(this.Page, typeof(string), "clientScript", strjavastate, false);
    }
}
