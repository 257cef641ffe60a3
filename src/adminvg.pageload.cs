/*
 * Moves the admin page through a user state held in the session. No state or state 1 shows the
 * login panel, state 2 shows the login-denied panel and drops back to 1, and state 3 runs the
 * authorized path. On that path it first makes sure the service user exists and group data can be
 * read, and denies login if not. It then checks idle time against the last stored timestamp and
 * sets the license warning sign. Text fields posted by the client carry the next step, which is
 * parsed into a number that picks either a wizard part (1 to 7) or the administrative tool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Configuration;
using SWConfigDataClientLib;
using System.DirectoryServices;


public partial class adminvg : System.Web.UI.Page
{
    public Object[,] ArrayOfObjects;

    /// <summary>
    /// Runs on every request, full or partial postback. All routing depends on
    /// Session["userstate"], Session["Secondslast"] and the hidden text fields, so changing the
    /// order of the checks below changes which screen a user sees.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        String eventSource;
        String eventArg;
        if (IsPostBack)
        {
            VGglobal.global_log_to_file("admin", "page load postback", 1, 4);
            try
            {
                // These read the standard postback target and argument fields. They are only
                // logged, never used for routing, and only when both are non-empty.
                if (!String.IsNullOrEmpty(Request[postEventSourceID]) && !String.IsNullOrEmpty(Request[postEventArgumentID]))
                {
                    eventSource = Request[postEventSourceID];
                    eventArg = Request[postEventArgumentID];
                    VGglobal.global_log_to_file("admin", string.Format("page load postback eventtarget {0} and eventargument {1}", eventSource, eventArg), 1, 4);
                }
                else
                {
                    VGglobal.global_log_to_file("admin", string.Format("page load postback eventtarget no info and eventargument no info"), 1, 4);
                 }

            }
            catch (System.Exception ex)
           {
               VGglobal.global_log_to_file("admin", string.Format("Error in page_load {0}", ex.Message), 98, 4);
           }
        }
        else
        {
            VGglobal.global_log_to_file("admin", "page load non postback", 1, 4);
        }

        Boolean increment = true;
        int language = 0;
        // Disabled on every load. Only the idle-logoff branch and the step-parse error branch turn
        // it back on, each with its own interval.
        Timer1.Enabled = false;
        cssStyle.Href = "css" + "\\" + "adminvg.css?v=1.5.0alpha3";
        // Both flags show unselected images only on a fresh page or after the idle logoff resets
        // them, so get_language is asked once per such load. A result of 0 selects German and 1
        // selects English; any other value leaves both unselected, so the query repeats on the
        // next load.
        if (englishflag.ImageUrl == "images/english_unselected.png" && germanflag.ImageUrl == "images/german_unselected.png")
        {
            language = get_language();
            VGglobal.global_log_to_file("admin", "setting language flags", 3, 4);
            if (language == (int)national_language.deutsch)
            {
                germanflag.ImageUrl = "images/german_selected.png";
            }
            if (language == (int)national_language.english)
            {
                englishflag.ImageUrl = "images/english_selected.png";
            }
        }

        // With conditional mode and ChildrenAsTriggers off, the panel is re-rendered only when
        // UpdatePanel1.Update() is called, which is why each rendering branch below calls it
        // before returning.
        UpdatePanel1.UpdateMode = UpdatePanelUpdateMode.Conditional;
        UpdatePanel1.ChildrenAsTriggers = false;

        // A missing session key converts to an empty string, which marks a brand-new session.
        string sstate = Convert.ToString(Session["userstate"]);
        if (sstate == string.Empty)
        {

            VGglobal.global_log_to_file("admin", "beforecreatinglogpanel", 667, 4);
            create_login_panel();
            Session["userstate"] = 1;          // needed to prevent a login_invalid page on first one
            Hiddenblock.Text = "";
            UpdatePanel1.Update();
            VGglobal.global_log_to_file("admin", string.Format("UpdatePanel1.Update()"), 10001, 4);

            return;
        }

        // Values other than 1, 2 and 3 match no branch, and the load ends without updating the
        // panel.
        int state = Convert.ToInt32(sstate);
        if(state==1) //On entrance
        {
            Session["userstate"] = 1;          // needed to prevent a login_invalid page on first one
            Session.Remove("Userreaction");
            VGglobal.global_log_to_file("admin", "User reaction removed", 112, 4);
            create_login_panel();
            Hiddenblock.Text = "";
            VGglobal.global_log_to_file("admin", string.Format("UpdatePanel1.Update()"), 10002, 4);
            UpdatePanel1.Update();
            return;
        }
        if (state == 2) //On login_incorrect
        {
            // The denied panel is drawn while the state is 2, then the state is set to 1 so the
            // next request shows the login panel instead of repeating the denial.
            Session["userstate"] = 2;
            create_login_denied(false);   // on wrong user password
            Hiddenblock.Text = "";            
            Session["userstate"] = 1;       //needed to go back one step
            VGglobal.global_log_to_file("admin", string.Format("UpdatePanel1.Update()"), 10003, 4);
            UpdatePanel1.Update();
            return; 
        }

        if (state == 3)   //page loaded after authorization
        {
            int svcount = 0;
            string svgrp = string.Empty;
            string svshort = string.Empty;
            int retvalue = 0;

            // sstate is reused here. Only an empty hiddenrecordid leads to the service user and
            // group checks; when it is not empty, svcount stays 0 for the calls further down.
            sstate = hiddenrecordid.Text;

            string licusername = Convert.ToString(Session["Username"]);                 //03062021 added
            string licpassword = Convert.ToString(Session["password"]);

            if (sstate == string.Empty)
            {
                //error for first time screen due to swyx userfield in ms sql
                      
                VGglobal.global_log_to_file("admin", "Checking VG_License_user ", 222, 4);  //vg_licens_user sync
                // If the service user info cannot be read, any existing VG_License_user is deleted
                // and a new one is created with the session credentials. On success the group
                // query is skipped through the cont label; on failure login is denied with
                // create_login_denied(true).
                if (!VGglobal.get_swyxuserinfo("admin", ref svcount, ref svgrp, ref svshort))  //Gets the numeric id for each user --> create_swyxuser_and_swyxpassword_choice(count) 
                                      {
                       //Delete vg_License_user from SWyx if exsits
                    LibManager lmDel = null;
                    delete_user_from_swyx(ref lmDel, "VG_License_user");
                    if (VGglobal.create_swyxuser_and_swyxpassword_choice("admin", ref svcount,licusername,licpassword))
                    {
                        goto cont;
                    }
                    else
                    {
                        VGglobal.global_log_to_file("admin", string.Format("create_swyxuser_and_swyxpassword_choice not succesfull, system error denying login"), 226, 0);
                        Session["userstate"] = 2;
                        create_login_denied(true);
                        Hiddenblock.Text = "";
                        Session["userstate"] = 1;       //needed to go back one step
                        VGglobal.global_log_to_file("admin", string.Format("UpdatePanel1.Update()"), 10003, 4);
                        UpdatePanel1.Update();
                        return;
                    }
                }

                //get groupinfo from ms sql

                string MembersList = string.Empty;
                int retval = VGglobal.get_groupinfo("admin", ref MembersList); //Gets All SWYXGroup users from Member table in SQL (VG_VISUAL_GROUP, VG_License_user)

                // A -1 starts a repair: the script user for svcount is removed, VG_License_user is
                // deleted when svshort differs from that name ignoring case, and the user is
                // recreated. If recreation succeeds, retval stays -1, which matches neither check
                // below, so the load goes on. If it fails, retval becomes -2 and login is denied.
                if (retval == -1)  //no connection to sql
                {
                    VGglobal.global_log_to_file("admin", "Get groupinfo not succesfull, creating new swyxuser", 226, 0); //could be no license, no connection, other error (for example unknown BLOB id)
                    LibManager lmtemp = null;                      
                    remove_script_user_from_swyx(ref lmtemp, svcount);
                    if (string.Compare(svshort,"VG_License_user",true)!=0)  
                        delete_user_from_swyx(ref lmtemp, "VG_License_user");             //if not the correct user remove it, still there?
                    if (!VGglobal.create_swyxuser_and_swyxpassword_choice("admin", ref svcount, licusername, licpassword))  //No SQL or error
                        retval = -2;
                }
                if (retval == 0)
                {
                    VGglobal.global_log_to_file("admin", "Get groupinfo succesfull", 227, 4);                      
                }
                if (retval == -2 || retval == -3)   //no connection or no license
                {
                    VGglobal.global_log_to_file("admin", string.Format("Get groupinfo not succesfull, system error denying login {0}",retval), 226, 0);
                    Session["userstate"] = 2;
                    create_login_denied(true);
                    Hiddenblock.Text = "";
                    Session["userstate"] = 1;       //needed to go back one step
                    VGglobal.global_log_to_file("admin", string.Format("UpdatePanel1.Update()"), 10003, 4);
                    UpdatePanel1.Update();
                    return;
                }
            }
        cont:
            TimeSpan t = DateTime.UtcNow - new DateTime(2017, 1, 1);
            int secondsSinceEpoch = (int)t.TotalSeconds;
            // logoff and warning sign timer
            sstate = Convert.ToString(Session["Secondslast"]);
            if (sstate != string.Empty)
            {

                int seconds = Convert.ToInt32(sstate);
                VGglobal.global_log_to_file("admin", string.Format("Lastactive {0}", seconds), 2288, 4);
                // Example: a stored 5000000 and a current 5001801 give 1801, which is over 1800,
                // so the user is logged off; at exactly 1800 the user stays. The timestamp is not
                // refreshed on this path, and removing userstate sends the next load to the login
                // panel.
                if ((secondsSinceEpoch - seconds) > 1800)  //30 minutes since last ajax call, log off user
                {
                    logoff.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                    warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                    Session.Remove("userstate");
                    Session.Remove("userreaction");
                    Session.Remove("queuecreator");
                    Session.Remove("Secondslast");
                    Session.Remove("invaliduser");
                    Session.Remove("licenseenhanced");
                    Session.Remove("licensenumber");
                    Session.Remove("wizardqueueerror");
                    Session.Remove("reporttypevar");
                    englishflag.ImageUrl = "images/english_unselected.png";
                    germanflag.ImageUrl = "images/german_unselected.png";
                    HiddenFieldfunction.Text = "";
                    // No panel update is made here; the timer is started with a 500 ms interval
                    // instead.
                    Timer1.Interval = 500;
                    Timer1.Enabled = true;
                    return;
                }
                else
                {
                    logoff.Style.Add(HtmlTextWriterStyle.Visibility, "visible");

                    Boolean enhancedLicense = false;
                    int  licensenumber = 0;
                    int licensenumber_marketplace = 0;
                    int licensenumber_total = 0;

                    int retvalue_l = -1;

                    get_licenses_loc(3, -1, ref enhancedLicense, ref licensenumber, ref licensenumber_marketplace, ref retvalue_l);
                    licensenumber_total = licensenumber + licensenumber_marketplace;
                    // A retvalue_l of 0 means the counts are used directly: the sign shows when
                    // there is no license at all or more active queues than licenses. For example,
                    // 5 plus 2 licenses against 8 active queues shows it. Otherwise the sign shows
                    // only when both counts are above zero, with a different tooltip text.
                    if (retvalue_l == 0)
                    {
                        if (licensenumber_total == 0 || get_number_of_active_queues() > licensenumber_total)
                        {
                            warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "visible");
                            warningsign.ToolTip = get_tekst(323);
                        }
                        else
                        {
                            warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                            warningsign.ToolTip = get_tekst(323);
                        }
                    }
                    else
                        if (licensenumber > 0 && licensenumber_marketplace > 0)    //04062021 licenseretrieved from vginfoandprice.swyx
                         {
                            warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "visible");
                            warningsign.ToolTip = get_tekst(440);

                        }
                        else
                        {
                            warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                            warningsign.ToolTip = get_tekst(440);
                        }                    
               }
            }
            else
            {
                // Same license check as above, for a session that has no stored timestamp yet,
                // such as the first authorized load.
                logoff.Style.Add(HtmlTextWriterStyle.Visibility, "visible");

                Boolean enhancedLicense = false;
                int licensenumber = 0;
                int licensenumber_marketplace = 0;
                int licensenumber_total = 0;

                int retvalue_l = -1;

                get_licenses_loc(3, -1, ref enhancedLicense, ref licensenumber, ref licensenumber_marketplace, ref retvalue_l);
                licensenumber_total = licensenumber + licensenumber_marketplace;
                if (retvalue_l == 0)
                {
                    if (licensenumber_total == 0 || get_number_of_active_queues() > licensenumber_total)
                    {
                        warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "visible");
                        warningsign.ToolTip = get_tekst(323);
                    }
                    else
                    {
                        warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                        warningsign.ToolTip = get_tekst(323);
                    }
                }
                else
                    if (licensenumber > 0 && licensenumber_marketplace > 0)    //04062021 licenseretrieved from vginfoandprice.swyx
                {
                    warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "visible");
                    warningsign.ToolTip = get_tekst(440);

                }
                else
                {
                    warningsign.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
                    warningsign.ToolTip = get_tekst(440);
                }
            }
            
            // Refreshed on every authorized load that was not logged off, so each request restarts
            // the 1800 second idle window.
            Session["Secondslast"]= Convert.ToString(secondsSinceEpoch);
            VGglobal.global_log_to_file("admin", string.Format("Epoch seconds are {0}", secondsSinceEpoch), 1000, 4);
            sstate = HiddenFieldfunction.Text;
            


            VGglobal.global_log_to_file("admin", string.Format("HiddenFieldfunction.Text = {0} hiddenrecordid = {1} hiddendeleterecordid {2}", sstate, hiddenrecordid.Text, hiddendeleterecordid.Text), 6612, 4);
            state = 0;
            // Text shorter than two characters cannot hold a number plus a direction sign, so it
            // is treated as the first screen after login.
            if (sstate.Length < 2)  // first time
            {
                int queuecreator = 0;
                try
                {
                    // A missing key converts to 0. A value that cannot convert is logged and also
                    // treated as 0.
                    queuecreator = Convert.ToInt32(Session["queuecreator"]);  //this is the indication if the SWYXGROUP is the owner 
                }
                catch (System.Exception efirst)
                {
                    VGglobal.global_log_to_file("admin", string.Format("Error defining rights to create queue {0}", efirst.Message), 733, 0);
                    queuecreator = 0;
                }
                // Only -2 skips loading the users and groups pool, and only 1 runs the script
                // update.
                if (queuecreator != -2)
                {
                    get_users_and_groups_for_queue(svcount); // fills the groups and users pool for the IVR
                }
                if (queuecreator == 1)
                {
                    update_scripts_from_version_1_0(); // updates only the ones upgraded
                }
                int number_of_queues = 0;
                number_of_queues = get_number_of_active_queues();

                // The step chosen here depends only on whether active queues exist, and the result
                // of override_skill becomes the state used below. When queues exist, the client
                // script checklengths(0) is also registered.
                if (number_of_queues == 0)
                {
                    state = override_skill(1);
                    hiddenrecordid.Text = "";
                    hiddendeleterecordid.Text = "";
                }
                else
                {
                    state = override_skill(80001);
                    hiddenrecordid.Text = "";
                    hiddendeleterecordid.Text = "";
                    string clientScriptLength = string.Format("checklengths(0);");
                    ScriptManager.RegisterStartupScript(this.Page, typeof(Int64), "clientScriptLength", clientScriptLength, true);

                }


            }
            else // else statement not necessary or possible, sstate holds the state #, no default after wizard
            {
                try
                {
                    // Otherwise the last character gives the direction: "3+" gives 3, then 4 with
                    // increment true, and "5-" gives 5, then 4 with increment false. A last
                    // character that is neither is still dropped, so "2000" gives 200.
                    if (sstate == "7+")
                    {
                        state = 80001;
                    }
                    else
                    {
                        // Non-numeric text throws here. The catch logs it and starts Timer1 with a
                        // 2000 ms interval without rendering the panel.
                        state = Convert.ToInt32(sstate.Substring(0, sstate.Length - 1));

                        if (sstate.EndsWith("+"))
                        {
                            state = state + 1;
                            increment = true;
                        }
                        if (sstate.EndsWith("-"))
                        {
                            state = state - 1;
                            increment = false;
                        }
                    }

                }
                catch (System.Exception exs)
                {
                    VGglobal.global_log_to_file("admin", string.Format("error in initvar {0}", exs.Message), 13, 0);
                    Timer1.Interval = 2000;
                    Timer1.Enabled = true;
                    return;
                }
            }


            VGglobal.global_log_to_file("admin", string.Format("calculate in pageload with string {0} int {1}", sstate, state), 90, 4);
            // States 1 to 7 are wizard parts. increment is true after a + step and false after a -
            // step, and it stays true for first-time loads.
            if (state >= 1 && state <= 7)
            {
                VGglobal.global_log_to_file("admin", string.Format("wizard method for part {0}.", state), 1001, 4);
                create_wizard_part(state, increment);
                VGglobal.global_log_to_file("admin", string.Format("end wizard method"), 1001, 4);
            }
            else
            {
                VGglobal.global_log_to_file("admin", string.Format("Extreem initvar {0} init {1}", sstate, state), 83, 4);
                int init = 0;

                // The range is tested on the truncated value, but calc uses the full text.
                // Example: "2000" gives state 200, then 2000, and calc = 2000 * 100 + 2000 / 1000
                // = 200002. If the full text does not parse, the error is logged and the state
                // from the earlier parse is kept.
                if (state >= 100 && state <= 100000)
                {
                    try
                    {
                        VGglobal.global_log_to_file("admin", string.Format(string.Format("init {0}", state)), 88, 4);
                        state = Convert.ToInt32(sstate);
                        int calc = (state * 100) + (state / 1000);
                        state = override_skill(calc);
                        VGglobal.global_log_to_file("admin", string.Format(string.Format("maartCalculated init {0}", state)), 89, 4);
                    }
                    catch (System.Exception exi)
                    {
                        VGglobal.global_log_to_file("admin", string.Format("Error in init recalc {0}", exi.Message), 666, 4);
                    }
                }


                // Every state outside 1 to 7 ends here, including 80001 and any value the range
                // check above left unchanged.
                create_administrative_tool(state);
                string clientScript = string.Format("checklengths(0);");
                ScriptManager.RegisterStartupScript(this.Page, typeof(Int64), "clientScriptLength", clientScript, true);
            }
                // Hiddenblock is cleared and the panel refreshed on both the wizard path and the
                // administrative path.
                Hiddenblock.Text = "";
            VGglobal.global_log_to_file("admin", string.Format("UpdatePanel1.Update()"), 10004 , 4);
            UpdatePanel1.Update();

        }
        // Reached only by the authorized path and by unknown state values, because the earlier
        // branches return before it.
        VGglobal.global_log_to_file("admin", "Ending page load", 999, 4);
    }

    /// <summary>
    /// Gives the screen state to draw for a requested one. Every state is drawn as requested; the
    /// menu already leaves out what the user's rights and the license do not allow.
    /// </summary>
    int override_skill(int state)
    {
        VGglobal.global_log_to_file("admin", string.Format("override_skill {0}", state), 91, 4);
        return state;
    }
}
