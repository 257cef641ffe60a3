/*
 * Builds the left-hand navigation menu and the content area of the administration page inside
 * UpdatePanel1. Everything is driven by one packed integer that carries the selected item, the
 * previously selected item and three expand flags for the administration, reports and settings
 * sections. create_administrative_tool decodes that integer and lets header buttons already on the
 * page override the expand flags. It toggles a section whose header was clicked, then creates
 * every menu button with highlight, indent and visibility taken from the mode, the expand flags,
 * the report licence and the queuecreator session value. It writes the state back to
 * HiddenFieldfunction and builds the matching content, or the edit or delete view while a record
 * id is held.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Builds the menu and content for one request from showmode. Reading its digits from the
    /// right: two digits of mode, then the reports, administration and settings expand flags, then
    /// afterclick in everything from the hundred-thousands up. Example: 311102 gives mode 2, all
    /// three flags 1, and afterclick 3. Menu and content are built in separate try blocks, so an
    /// exception while building the menu is logged and the content is still attempted.
    /// </summary>
    protected void create_administrative_tool(int showmode)
    {
        int mode = showmode % 100;
        int afterclick = showmode / 100000;
        // A flag digit counts as expanded only when it is exactly 1; any other digit, such as 2,
        // reads as collapsed.
        bool settingsuitgeklapt = ((showmode % 100000) / 10000) == 1 ? true : false;
        bool adminuitgeklapt = ((showmode % 10000) / 1000) == 1 ? true : false;
        bool reportuitgeklapt = ((showmode % 1000) / 100) == 1 ? true : false;
        // pointer records how far the content block got; the final catch logs it, so a failure can
        // be placed between the numbered steps.
        int pointer = 100;
        int iqueuecreator = 0;
        try
        {
            // Convert.ToInt32 turns a missing session value (null) into 0, so -1 is set only when
            // the stored value cannot be converted. A value of -1 hides the mode 7 report entry,
            // the settings header and all settings entries.
            iqueuecreator = Convert.ToInt32(Session["queuecreator"]);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error getting queuecreator {0}", ex.Message), 733, (int)LogPrioLabel.ERROR);
            iqueuecreator = -1;
        }
        VGglobal.global_log_to_file("admin", String.Format("create_administrative_tool() {0} - touched {1} currentzichtbaar {2} adminuitgeklapt {3} reportuitgeklapt {4} settingsuitgeklapt {5}", showmode, mode, afterclick, adminuitgeklapt, reportuitgeklapt, settingsuitgeklapt), 777, (int)LogPrioLabel.DEBUG);
        try
        {
            // Buttons are added to this panel in display order, so the order of the Controls.Add
            // calls below is the order of the menu.
            Panel panadminnavigatepanel= new Panel();
            panadminnavigatepanel.CssClass = "adminnavigatepanel";

            // When header buttons from an earlier build are found on the page, their text decides
            // the expand state instead of the digits of showmode. Headers get a trailing space
            // appended while expanded, so a space in the text is read as expanded.
            Button testbutton;
            testbutton = (Button)this.Page.FindControl("but101");
            if (testbutton != null)
            {
                if (testbutton.Text.IndexOf(" ") >= 0)
                    adminuitgeklapt = true;
                else
                    adminuitgeklapt = false;
            }
            testbutton = (Button)this.Page.FindControl("but104");
            if (testbutton != null)
            {
                if (testbutton.Text.IndexOf(" ") >= 0)
                    reportuitgeklapt = true;
                else
                    reportuitgeklapt = false;
            }
            testbutton = (Button)this.Page.FindControl("but107");
            if (testbutton != null)
            {
                if (testbutton.Text.IndexOf(" ") >= 0)
                    settingsuitgeklapt = true;
                else
                    settingsuitgeklapt = false;
            }

            // Modes 2, 5 and 10 are clicks on the three section headers. Each flips its own
            // section's flag after the override above, so the click toggles the state the user
            // last saw.
            if (mode == 2)
            {
                if (adminuitgeklapt)
                    adminuitgeklapt = false;  //klap uit, button wordt opgeschoven
                else
                    adminuitgeklapt = true;  // maak weer als vorige keer
            }

            if (mode == 5)
            {
                if (reportuitgeklapt)
                    reportuitgeklapt = false;  //klap uit, button wordt opgeschoven
                else
                    reportuitgeklapt = true;  // maak weer als vorige keer
            }

            if (mode == 10)
            {
                if (settingsuitgeklapt)
                    settingsuitgeklapt = false;  //klap uit, button wordt opgeschoven
                else
                    settingsuitgeklapt = true;  // maak weer als vorige keer
            }

            // A header click keeps showing the content chosen before, so mode is replaced by
            // afterclick; any other mode is a real selection and is remembered as afterclick for
            // the next header click. Example: mode 5 with afterclick 7 flips the reports section
            // and still builds the create_admin_smtp content of mode 7.
            switch (mode)
            {
                case 2:
                case 5:
                case 10:
                    mode = afterclick;
                    break;
                default:
                    afterclick = mode;
                    break;
            }


            // Each menu button gets a fixed ID and a leftpanel(n) click handler whose n equals the
            // mode value that highlights it. These numbers must stay in step with the mode values
            // used in the content dispatch below, and but101, but104 and but107 with the
            // FindControl checks above.
            panadminnavigatepanel.ID = "pan100";

            Button adminbut100 = new Button();
            adminbut100.CssClass = "specialbutton";
            adminbut100.Text = get_tekst(69);
            adminbut100.Enabled = true;
            adminbut100.ID = "but100";
            adminbut100.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut100.Style.Add("border-width", "1px");
            adminbut100.Style.Add(HtmlTextWriterStyle.Width, "100%");
            adminbut100.Height = 40;
            adminbut100.Attributes.Add("onclick", "return leftpanel(1)");
            panadminnavigatepanel.Controls.Add(adminbut100);
            // The selected entry gets a light blue background and border and blue text; every
            // other entry gets a white background and border. The same pattern is repeated for
            // each button below.
            if (mode == 1)
            {
                adminbut100.Style.Add("border-color", "#BBD8E3");
                adminbut100.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut100.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
                
                
            }
            else
            {
                adminbut100.Style.Add("border-color", "white");
                adminbut100.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
                
            }


            // The trailing space appended while expanded is the marker that the FindControl check
            // at the top reads back on the next build.
            Button adminbut101 = new Button();
            if (adminuitgeklapt == false)
                adminbut101.Text = get_tekst(287);
            else
                adminbut101.Text = get_tekst(287) + " ";

            // The header class is blue unless the home entry (mode 1) is selected, then black;
            // down or up follows the expand flag.
            if (adminuitgeklapt == false)
            {
                if(mode != 1)
                    adminbut101.CssClass = "adminbutbluedown"; //de tekst hele row
                else
                    adminbut101.CssClass = "adminbutblackdown"; //de tekst hele row
            }
            else
            {
                if (mode != 1)
                    adminbut101.CssClass = "adminbutblueup"; //de tekst hele row
                else
                    adminbut101.CssClass = "adminbutblackup"; //de tekst hele row
            }


            adminbut101.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut101.Style.Add("border-width", "1px");
            adminbut101.Enabled = true;
            adminbut101.ID = "but101";
            adminbut101.Style.Add(HtmlTextWriterStyle.Width, "100%");
            adminbut101.Height = 40;
            if (mode == 2)
            {
                adminbut101.Style.Add("border-color", "#BBD8E3");
                adminbut101.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut101.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut101.Style.Add("border-color", "white");
                adminbut101.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }

            // Outside the home entry, the administration header is also bold and blue inline, on
            // top of its CSS class.
            if (mode != 1)
            {
                adminbut101.Style.Add(HtmlTextWriterStyle.FontWeight, "bold");
                adminbut101.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            adminbut101.Attributes.Add("onclick", "return leftpanel(2)");
            panadminnavigatepanel.Controls.Add(adminbut101);

            Button adminbut102 = new Button();
            adminbut102.CssClass = "specialbutton";
            adminbut102.Text = get_tekst(71);
            adminbut102.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut102.Style.Add("border-width", "1px");
            adminbut102.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            adminbut102.Enabled = true;
            adminbut102.ID = "but102";
            adminbut102.Height = 40;
            adminbut102.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (mode == 3)
            {               
                adminbut102.Style.Add("border-color", "#BBD8E3");
                adminbut102.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut102.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut102.Style.Add("border-color", "white");
                adminbut102.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
             
            }
            // Direct children of the administration section are indented 25px and shown only while
            // that section is expanded. Hidden buttons stay in the control tree; only the CSS
            // display value changes.
            if (adminuitgeklapt == true)
                adminbut102.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut102.Style.Add(HtmlTextWriterStyle.Display, "none");

            adminbut102.Attributes.Add("onclick", "return leftpanel(3)");
            panadminnavigatepanel.Controls.Add(adminbut102);

            Button adminbut103 = new Button();
            adminbut103.CssClass = "specialbutton";
            adminbut103.Text = get_tekst(100);
            adminbut103.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut103.Style.Add("border-width", "1px");
            adminbut103.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            adminbut103.Enabled = true;
            adminbut103.ID = "but103";
            adminbut103.Style.Add(HtmlTextWriterStyle.Width, "100%");
            adminbut103.Height = 40;
            if (mode == 4)
            {
                
                adminbut103.Style.Add("border-color", "#BBD8E3");
                adminbut103.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut103.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut103.Style.Add("border-color", "white");
                adminbut103.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
               
            }

            if (adminuitgeklapt == true)
                adminbut103.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut103.Style.Add(HtmlTextWriterStyle.Display, "none");

            adminbut103.Attributes.Add("onclick", "return leftpanel(4)");
            panadminnavigatepanel.Controls.Add(adminbut103);

            Button adminbut104 = new Button();
            if (reportuitgeklapt == false)
                adminbut104.Text = get_tekst(288);
            else
                adminbut104.Text = get_tekst(288) + " ";
            adminbut104.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut104.Style.Add("border-width", "1px");
            adminbut104.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            adminbut104.Enabled = true;
            adminbut104.ID = "but104";
            adminbut104.Height = 40;
            adminbut104.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (mode == 5)
            {
                adminbut104.Style.Add("border-color", "#BBD8E3");
                adminbut104.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut104.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut104.Style.Add("border-color", "white");
                adminbut104.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }

            // The reports header turns blue while one of its own entries, modes 5 to 8, is
            // selected; any other selection keeps it black.
            if (mode >= 5 && mode <= 8)
                adminbut104.Style.Add(HtmlTextWriterStyle.Color,"#0073a8");


            if (reportuitgeklapt == false)
            {
                if(mode >= 5 && mode <= 8) //deze button is zichtbaar in deze entries - andere moeten wel het plus teken behouden
                    adminbut104.CssClass = "adminbutbluedown"; //de tekst hele row
                else
                    adminbut104.CssClass = "adminbutblackdown"; //de tekst hele row
            }
            else
            {
                if (mode >= 5 && mode <= 8)
                    adminbut104.CssClass = "adminbutblueup"; //de tekst hele row
                else
                    adminbut104.CssClass = "adminbutblackup"; //de tekst hele row
            }

            bool boolenablereports = false;
            int ireportlicenses = 0;
            int ipremiumreportlicenses = 0;
            int ilastactivationdate = -1;
            // Only boolenablereports is used from the licence lookup. The reports header, its
            // three entries, the wallboards entry and the mode 14 settings entry all require it.
            get_licenses_loc(3, -1, ref boolenablereports, ref ireportlicenses, ref ipremiumreportlicenses, ref ilastactivationdate);
            // The reports header also needs the administration section expanded, because it is
            // nested inside it.
            if(adminuitgeklapt == true && boolenablereports != false)
                adminbut104.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut104.Style.Add(HtmlTextWriterStyle.Display, "none");

            adminbut104.Attributes.Add("onclick", "return leftpanel(5)");
            if(boolenablereports == false)
                adminbut104.Attributes.Add("display", "none");
            panadminnavigatepanel.Controls.Add(adminbut104);

            // Report entries are indented 40px, one level deeper. They need the administration and
            // reports sections both expanded plus the report licence.
            Button adminbut105 = new Button();
            adminbut105.CssClass = "specialbutton";
            adminbut105.Text = get_tekst(159);
            adminbut105.Enabled = true;
            adminbut105.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut105.Style.Add("border-width", "1px");
            adminbut105.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            adminbut105.ID = "but105";
            adminbut105.Height = 40;
            adminbut105.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (mode == 6)
            {
                adminbut105.Style.Add("border-color", "#BBD8E3");
                adminbut105.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut105.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut105.Style.Add("border-color", "white");
                adminbut105.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
              
            }

            if (adminuitgeklapt == true && reportuitgeklapt != false && boolenablereports != false)
                adminbut105.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut105.Style.Add(HtmlTextWriterStyle.Display, "none");

            adminbut105.Attributes.Add("onclick", "return leftpanel(6)");
            panadminnavigatepanel.Controls.Add(adminbut105);

            Button adminbut106 = new Button();
            adminbut106.CssClass = "specialbutton";
            adminbut106.Text = get_tekst(247);
            adminbut106.Height = 40;
            adminbut106.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut106.Style.Add("border-width", "1px");
            adminbut106.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            adminbut106.Enabled = true;
            adminbut106.ID = "but106";
            adminbut106.Style.Add(HtmlTextWriterStyle.Width, "100%");

            if (mode == 7)
            {
                adminbut106.Style.Add("border-color", "#BBD8E3");
                adminbut106.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut106.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut106.Style.Add("border-color", "white");
                adminbut106.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
                
            }

            adminbut106.Attributes.Add("onclick", "return leftpanel(7)");
            // This entry also needs a usable queuecreator, so a failed session conversion hides it
            // while the other report entries remain.
            if (adminuitgeklapt == true && reportuitgeklapt != false && boolenablereports != false && iqueuecreator != -1)
                adminbut106.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut106.Style.Add(HtmlTextWriterStyle.Display, "none");
            panadminnavigatepanel.Controls.Add(adminbut106);

            Button adminbut1061 = new Button();
            adminbut1061.CssClass = "specialbutton";
            adminbut1061.Text = get_tekst(400);
            adminbut1061.Height = 40;
            adminbut1061.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut1061.Style.Add("border-width", "1px");
            adminbut1061.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            adminbut1061.Enabled = true;
            adminbut1061.ID = "but1061";
            adminbut1061.Style.Add(HtmlTextWriterStyle.Width, "100%");

            if (mode == 8)
            {
                adminbut1061.Style.Add("border-color", "#BBD8E3");
                adminbut1061.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut1061.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut1061.Style.Add("border-color", "white");
                adminbut1061.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
               
            }

            adminbut1061.Attributes.Add("onclick", "return leftpanel(8)");
            if (adminuitgeklapt == true && reportuitgeklapt != false && boolenablereports != false)
                adminbut1061.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut1061.Style.Add(HtmlTextWriterStyle.Display, "none");
            panadminnavigatepanel.Controls.Add(adminbut1061);

            // The wallboards entry (mode 9) sits at the administration level with a 25px indent. Its
            // visibility depends on the report licence but not on the reports section being
            // expanded.
            Button adminbut1031 = new Button();
            adminbut1031.CssClass = "specialbutton";
            adminbut1031.Text =  get_tekst(355);
            adminbut1031.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut1031.Style.Add("border-width", "1px");
            adminbut1031.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            adminbut1031.Enabled = true;
            adminbut1031.ID = "but1031";
            adminbut1031.Style.Add(HtmlTextWriterStyle.Width, "100%");
            adminbut1031.Height = 40;
            if (mode == 9)
            {
                adminbut1031.Style.Add("border-color", "#BBD8E3");
                adminbut1031.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut1031.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut1031.Style.Add("border-color", "white");
                adminbut1031.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
                
            }

            if (adminuitgeklapt == true && boolenablereports != false)
                adminbut1031.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut1031.Style.Add(HtmlTextWriterStyle.Display, "none");

            adminbut1031.Attributes.Add("onclick", "return leftpanel(9)");
            panadminnavigatepanel.Controls.Add(adminbut1031);


            // The settings header uses the same trailing-space marker and is blue while any of
            // modes 10 to 14 is selected. It is hidden when the administration section is
            // collapsed or queuecreator failed to convert.
            Button adminbut107 = new Button();
            if (settingsuitgeklapt == false)
                adminbut107.Text = get_tekst(325);
            else
                adminbut107.Text = get_tekst(325) + " ";
            adminbut107.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut107.Style.Add("border-width", "1px");
            adminbut107.Style.Add(HtmlTextWriterStyle.PaddingLeft, "25px");
            adminbut107.Enabled = true;
            adminbut107.ID = "but107";
            adminbut107.Height = 40;
            adminbut107.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (mode == 10)
            {
                adminbut107.Style.Add("border-color", "#BBD8E3");
                adminbut107.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut107.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut107.Style.Add("border-color", "white");
                adminbut107.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
            }

            if (mode >= 10 && mode <= 14)
                adminbut107.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");

            if (settingsuitgeklapt == false)
            {
                if(mode >= 10 && mode <=14)
                    adminbut107.CssClass = "adminbutbluedown"; //de tekst hele row
                else
                    adminbut107.CssClass = "adminbutblackdown"; //de tekst hele row
            }
            else
            {
                if(mode >= 10 && mode <=14)
                    adminbut107.CssClass = "adminbutblueup"; //de tekst hele row
                else
                    adminbut107.CssClass = "adminbutblackup"; //de tekst hele row
            }

            if (adminuitgeklapt == true && iqueuecreator != -1)
                adminbut107.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut107.Style.Add(HtmlTextWriterStyle.Display, "none");

            adminbut107.Attributes.Add("onclick", "return leftpanel(10)");
            panadminnavigatepanel.Controls.Add(adminbut107);

            // Settings entries for modes 11 to 13 need both the administration and settings
            // sections expanded and a usable queuecreator.
            Button adminbut108 = new Button();
            adminbut108.CssClass = "specialbutton";
            adminbut108.Text = get_tekst(326);
            adminbut108.Enabled = true;
            adminbut108.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut108.Style.Add("border-width", "1px");
            adminbut108.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            adminbut108.ID = "but108";
            adminbut108.Height = 40;
            adminbut108.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (mode == 11)
            {
                adminbut108.Style.Add("border-color", "#BBD8E3");
                adminbut108.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut108.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut108.Style.Add("border-color", "white");
                adminbut108.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
              
            }

            if (adminuitgeklapt == true && settingsuitgeklapt != false && iqueuecreator != -1)
                adminbut108.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut108.Style.Add(HtmlTextWriterStyle.Display, "none");
            adminbut108.Attributes.Add("onclick", "return leftpanel(11)");
            panadminnavigatepanel.Controls.Add(adminbut108);

            Button adminbut109 = new Button();
            adminbut109.CssClass = "specialbutton";
            adminbut109.Text = get_tekst(327);
            adminbut109.Enabled = true;
            adminbut109.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut109.Style.Add("border-width", "1px");
            adminbut109.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            adminbut109.ID = "but109";
            adminbut109.Height = 40;
            adminbut109.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (mode == 12)
            {
                
                adminbut109.Style.Add("border-color", "#BBD8E3");
                adminbut109.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut109.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut109.Style.Add("border-color", "white");
                adminbut109.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
             
            }

            if (adminuitgeklapt == true && settingsuitgeklapt != false && iqueuecreator != -1)
                adminbut109.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut109.Style.Add(HtmlTextWriterStyle.Display, "none");
            adminbut109.Attributes.Add("onclick", "return leftpanel(12)");
            panadminnavigatepanel.Controls.Add(adminbut109);

            Button adminbut110 = new Button();
            adminbut110.CssClass = "specialbutton";
            adminbut110.Text = get_tekst(462);
            adminbut110.Enabled = true;
            adminbut110.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut110.Style.Add("border-width", "1px");
            adminbut110.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            adminbut110.ID = "but110";
            adminbut110.Height = 40;
            adminbut110.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (mode == 13)
            {
                adminbut110.Style.Add("border-color", "#BBD8E3");
                adminbut110.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut110.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut110.Style.Add("border-color", "white");
                adminbut110.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
               
            }

            if (adminuitgeklapt == true && settingsuitgeklapt != false && iqueuecreator != -1)
                adminbut110.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut110.Style.Add(HtmlTextWriterStyle.Display, "none");
            adminbut110.Attributes.Add("onclick", "return leftpanel(13)");
            panadminnavigatepanel.Controls.Add(adminbut110);

            Button adminbut111 = new Button();
            adminbut111.CssClass = "specialbutton";
            adminbut111.Text = get_tekst(463);
            adminbut111.Enabled = true;
            adminbut111.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            adminbut111.Style.Add("border-width", "1px");
            adminbut111.Style.Add(HtmlTextWriterStyle.PaddingLeft, "40px");
            adminbut111.ID = "but111";
            adminbut111.Height = 40;
            adminbut111.Style.Add(HtmlTextWriterStyle.Width, "100%");
            if (mode == 14)
            {
                adminbut111.Style.Add("border-color", "#BBD8E3");
                adminbut111.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#BBD8E3");
                adminbut111.Style.Add(HtmlTextWriterStyle.Color, "#0073a8");
            }
            else
            {
                adminbut111.Style.Add("border-color", "white");
                adminbut111.Style.Add(HtmlTextWriterStyle.BackgroundColor, "white");
                
            }

            // The mode 14 settings entry additionally needs the report licence.
            if (adminuitgeklapt == true && settingsuitgeklapt != false && iqueuecreator != -1 && boolenablereports != false)
                adminbut111.Style.Add(HtmlTextWriterStyle.Display, "block");
            else
                adminbut111.Style.Add(HtmlTextWriterStyle.Display, "none");
            adminbut111.Attributes.Add("onclick", "return leftpanel(14)");
            panadminnavigatepanel.Controls.Add(adminbut111);



            // Packs the state for the next request: afterclick in the thousands, then the
            // settings, administration and reports flags in the hundreds, tens and units. Example:
            // afterclick 7 with settings and administration expanded and reports collapsed gives
            // 7110. This is showmode's layout without its two mode digits, so 7110 times 100 plus
            // a mode below 100 reproduces the format decoded at the top.
            int ihiddenfunction = afterclick * 1000 + (settingsuitgeklapt == true ? 100:0) + (adminuitgeklapt == true ? 10:0) + (reportuitgeklapt == true ? 1:0);

            HiddenFieldfunction.Text = String.Format("{0}", ihiddenfunction);
            VGglobal.global_log_to_file("admin", String.Format(String.Format("setting hiddenfieldfunction to {0}", HiddenFieldfunction.Text)), 555, (int)LogPrioLabel.DEBUG);

            //als we in edit of delete zitten moet het menu uitgeschakeld worden
            if (hiddenrecordid.Text == "" && hiddendeleterecordid.Text == "")
            {
                VGglobal.global_log_to_file("admin", String.Format("setting pan100 to enabled"), 1310, (int)LogPrioLabel.DEBUG);
                panadminnavigatepanel.Enabled = true;
            }
            else
            {
                VGglobal.global_log_to_file("admin", String.Format("setting pan100 to disabled"), 1311, (int)LogPrioLabel.DEBUG);
                panadminnavigatepanel.Enabled = false;
            }
            // The menu is added to UpdatePanel1 before the content panel, so it comes first in the
            // rendered output.
            panadminnavigatepanel.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(panadminnavigatepanel);

            // The adminraincloud panel is hidden in normal browsing and left visible only while a
            // record is edited or deleted, the same condition that disables the menu. View state
            // is off, so the panel is rebuilt from the hidden fields on every request.
            Panel panadminraincloud = new Panel();
            panadminraincloud.EnableViewState = false;
            panadminraincloud.CssClass = "adminraincloud";
            panadminraincloud.ID = "adminraincloud";
            if(hiddenrecordid.Text == "" && hiddendeleterecordid.Text == "")
                panadminraincloud.Style.Add("display","none");
            panadminraincloud.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(panadminraincloud);

        }
        catch (Exception ex12)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error in buidling navigatepanel: {0}", ex12.Message), 1309, (int)LogPrioLabel.ERROR);
        }
        pointer = 101;
        try
        {
            Panel panadmincontent = new Panel();
            panadmincontent.CssClass = "admincontent";
            panadmincontent.HorizontalAlign = HorizontalAlign.Left;
            panadmincontent.ID = "admincontent";

            Panel panadmincontenttop = new Panel();
            panadmincontenttop.CssClass = "panadmincontenttop";
            panadmincontenttop.ID = "panadmincontenttop";
            panadmincontenttop.HorizontalAlign = HorizontalAlign.Left;


            // Without an edit record id, mode picks the content builder, and modes 3, 4, 6, 9 and
            // 14 share the generic list builder. Header modes 2, 5 and 10 were replaced by
            // afterclick above, so they reach this point only when afterclick itself holds one of
            // them, and then no builder matches.
            if (hiddenrecordid.Text == "")
            {
                if (mode == 1)
                    create_admin_home(panadmincontenttop);
                if (mode == 7)
                    create_admin_smtp(panadmincontenttop);
                if (mode == 8)
                    create_admin_requestreport(panadmincontenttop);
                if (mode == 11)
                    create_admin_retention(panadmincontenttop);
                if (mode == 12)
                    create_admin_ldap(panadmincontenttop);
                if (mode == 13)
                    create_admin_language(panadmincontenttop);
                if (mode == 3 || mode == 4 || mode == 6 || mode == 9 || mode == 14 )
                    create_admin_generic(panadmincontenttop, mode);

                string sazdeleterecordid;
                // create_admin_delete runs on every request that is not an edit. Its last argument
                // tells whether hiddendeleterecordid holds a record to delete; otherwise an empty
                // id is passed.
                if (hiddendeleterecordid.Text != "")
                {
                    try
                    {
                        sazdeleterecordid = hiddendeleterecordid.Text;
                    }
                    catch (Exception)
                    {
                        sazdeleterecordid = String.Empty;
                    }
                    create_admin_delete(panadmincontenttop, mode, sazdeleterecordid, true);
                }
                else
                {
                    sazdeleterecordid = string.Empty;
                    create_admin_delete(panadmincontenttop, mode, sazdeleterecordid, false);
                }
            }
            else
            {
                // An edit record id that does not parse as a whole number becomes 0 before it
                // reaches create_admin_edit. HiddenAdminSort0 is cleared on every edit request
                // before the edit view is built.
                int iazrecordid;
                try
                {
                    iazrecordid = Convert.ToInt32(hiddenrecordid.Text);
                }
                catch (Exception)
                {
                    iazrecordid = 0;
                }
                HiddenAdminSort0.Text = "";
                create_admin_edit(panadmincontenttop, mode, iazrecordid);
            }
            panadmincontent.Controls.Add(panadmincontenttop);
            pointer = 102;

            
            
            pointer = 104;

            // The content panel is attached before erroradmin is created. The label still renders,
            // because it is added to panadmincontenttop, which is already inside panadmincontent.
            panadmincontent.EnableViewState = false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(panadmincontent);
            pointer = 105;

            // erroradmin is added last, so it sits below the content. It starts empty, and with
            // view state disabled no message set on it carries over to the next postback.
            Label erroradmin = new Label();
            erroradmin.Text = "";
            erroradmin.ID = "erroradmin";
            erroradmin.CssClass = "erroradminmessage";
            erroradmin.ViewStateMode = ViewStateMode.Disabled;
            panadmincontenttop.Controls.Add(erroradmin);
            
            pointer = 106;
        }
        catch (Exception ex)
        {
            // The format string puts pointer first, so each log line starts with the last step
            // reached.
            VGglobal.global_log_to_file("admin", String.Format("{1} Error in create_administrative_tool: {0}", ex.Message,pointer), 2309, (int)LogPrioLabel.ERROR);
        }
    }

    /// <summary>
    /// Builds the list-style pages for modes 3, 4, 6, 9 and 14: an h1 heading with the same text as
    /// that mode's menu button, then the table from create_admintableall. Any other admintype
    /// leaves the heading empty. The label ID is the mode followed by 01, for example 901 for mode
    /// 9 and 1401 for mode 14. An exception is logged, and whatever was already added stays in the
    /// panel.
    /// </summary>
    private void create_admin_generic(Panel panadmincontenttop, int admintype)
    {
        try
        {
            Label labelforgewoontekst = new Label();
            if(admintype == 3)
                labelforgewoontekst.Text = String.Format("<h1>{0}</h1>", get_tekst(71));
            if (admintype == 4)
                labelforgewoontekst.Text = String.Format("<h1>{0}</h1>", get_tekst(100));
            if (admintype == 6)
                labelforgewoontekst.Text = String.Format("<h1>{0}</h1>", get_tekst(159));
            if (admintype == 9)
                labelforgewoontekst.Text = String.Format("<h1>{0}</h1>", get_tekst(355));
            if (admintype == 14)
                labelforgewoontekst.Text = String.Format("<h1>{0}</h1>", get_tekst(463));

            labelforgewoontekst.ID = String.Format("{0}01", admintype);
            panadmincontenttop.Controls.Add(labelforgewoontekst);

            create_admintableall(panadmincontenttop, admintype);
        }
        catch (Exception ex)
        {
            VGglobal.global_log_to_file("admin", String.Format("Error in create_admin_generic: {0}", ex.Message), 3309, (int)LogPrioLabel.ERROR);
        }
    }
}
