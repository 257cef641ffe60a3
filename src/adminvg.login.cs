/*
 * Handles the admin login. cdslogin signs in to the configuration server through
 * SWConfigDataClientLib with the entered server, username and password, and reads setup counters
 * from the database. From the account's built-in roles it decides whether the user is admitted
 * (userstate "3") or not ("2"), and which queuecreator level to store in session. When none of the
 * setup marker rows exist yet, it first tries to register a service account as an admin user and
 * records the result in global settings. The finally block always sets the session flags and
 * enables Timer1, so the outcome reaches the page on the timer's postback rather than in this
 * request. loginfunc either resets the state or calls cdslogin, while the other handlers mostly
 * log text box values.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Security.Principal;

public partial class adminvg : System.Web.UI.Page, IRequiresSessionState
{
    protected virtual void cdslogin(Object sender, EventArgs e)
    {

        VGglobal.global_log_to_file("admin", "cdslogin handler", 66);
        // iStep is written into the error logs as a progress marker. After the five increments
        // below it is 6 for every later failure.
        int iStep = 1;

        String password = string.Empty;
        String username = string.Empty;
        String sql = String.Empty;
        Boolean usenormal = false;

        try
        {
            VGglobal.global_log_to_file("admin", String.Format("velvodex server: {0}", VGglobal.get_registry_swyxadmin("admin")), 44);

            SWConfigDataClientLib.LibManager cls = new SWConfigDataClientLib.LibManager();
            // NTLM authentication is used here, whereas the methods that work with stored session
            // credentials use AdminUI.
            cls.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.NTLM;
            // When a server text box exists, its text overrides the registry URL. That text is
            // written back to the registry at the end, but only if the user is admitted.
            TextBox servername_ctrl = ((TextBox)Page.FindControl("servername"));
            if ( servername_ctrl != null)
            {
                cls.WSBaseUrl = servername_ctrl.Text;
            }
            else
            {
                cls.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
            }

            TextBox username_ctrl = ((TextBox)Page.FindControl("username"));
            TextBox password_ctrl = ((TextBox)Page.FindControl("password"));

            if (username_ctrl != null)
                username = username_ctrl.Text;
            if (password_ctrl != null)
                password = password_ctrl.Text;

            cls.Username = username;
            cls.Password = password;
            Session["Username"] = username;
            Session["password"] = password;

            VGglobal.global_log_to_file("admin", String.Format("Login credentials username {0} password {1} swyxserver = {2}", username, "******", cls.WSBaseUrl), 30001);

            iStep++; // 2
            iStep++; // 3
            iStep++; // 4
            iStep++; // 5
            iStep++; // 6

            // The flag is cleared before each attempt. The catch sets it to "1" only when the
            // exception message contains the wrong-credentials text.
            Session["InvalidUser"] = "0";

            int cnt = 0;
            int updatescriptcount = 0;
            int queuecount = 0;
            String generalconnectionstring = VGglobal.get_registry_generalconnectionstring("admin");
            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(generalconnectionstring))
            {
                conn.Open();

                // cnt counts the setup marker rows: AppPoolUserCreated, VelvodexVGUserCreated, or
                // usewindowsuser set to '0'. A count of 0 selects the first-run branch.
                sql = String.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'AppPoolUserCreated' or settingname = 'VelvodexVGUserCreated' or (settingname = 'usewindowsuser' and settingvalue = '0')");
                VGglobal.global_log_to_file("admin", sql, 30002);
                using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sql, conn))
                {
                    cnt = Convert.ToInt32(command.ExecuteScalar());
                }

                sql = String.Format("SELECT count(*) from svg_ta_queuenames where active = 1");
                VGglobal.global_log_to_file("admin", sql, 30003);
                using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sql, conn))
                {
                    queuecount = Convert.ToInt32(command.ExecuteScalar());
                }

                // A nonzero updatescriptcount means an upgrade_script_1_0 row with a NULL value
                // exists. Later this keeps admins who have neither full rights nor
                // ActiveCallsAdminRO from being admitted.
                sql = String.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'upgrade_script_1_0' and settingvalue is null");
                VGglobal.global_log_to_file("admin", sql, 30004);
                using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sql, conn))
                {
                    updatescriptcount = Convert.ToInt32(command.ExecuteScalar());
                }

                VGglobal.global_log_to_file("admin", String.Format("start count = {0} queuecount ={1} updatescriptcount = {2}", cnt, queuecount, updatescriptcount), 30005);
                Boolean queuecreator;
                if (cnt == 0)
                {
                    VGglobal.global_log_to_file("admin", String.Format("start count = 0"), 30006);
                    int customeradminid = 0;

                    SWConfigDataClientLib.Proxies.Admin.AdminProfilePrimaryCollection coll = cls.GetAdminFacade().GetAdminProfilesView();
                    VGglobal.global_log_to_file("admin", String.Format("start login 200"), 30007);
                    foreach (SWConfigDataClientLib.Proxies.Admin.AdminProfileEntry profile in coll)
                    {
                        VGglobal.global_log_to_file("admin", String.Format("checking admin name {0}", profile.Name), 30008);

                        // A "Customer Administrator" match records its id but keeps scanning,
                        // while a "User Administrator" match overrides it and stops the loop. If
                        // neither name is found, customeradminid stays 0.
                        if (String.Compare(profile.Name, "Customer Administrator", StringComparison.InvariantCultureIgnoreCase) == 0)
                            customeradminid = profile.AdminProfileID;

                        if (String.Compare(profile.Name, "User Administrator", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            customeradminid = profile.AdminProfileID;
                            break;
                        }
                    }


                    bool addusererror = false;

                    // use_appooluser_to_cds chooses the route. On false, a dedicated user is added
                    // through add_swyxuser_for_aspxpages, and a negative result counts as an
                    // error. On true, the app-pool account is added as an admin user with the
                    // profile found above.
                    if (!use_appooluser_to_cds())
                    {
                        VGglobal.global_log_to_file("admin", String.Format("use_appooluser_to_cds() == false"), 30009);
                        if (add_swyxuser_for_aspxpages(cls, customeradminid) < 0)
                        {
                            VGglobal.global_log_to_file("admin", String.Format("addusererror = true"), 30010);
                            addusererror = true;
                        }
                    }
                    else
                    {
                        VGglobal.global_log_to_file("admin", String.Format("adding user  \"IIS APPPOOL\\VelvodexPLUSVisualGroupsAppPool\" to {0}", customeradminid), 30011);
                        SWConfigDataClientLib.Proxies.Admin.AdminFacade af = cls.GetAdminFacade();
                        try
                        {
                            af.AddAdminUser("IIS APPPOOL\\VelvodexPLUSVisualGroupsAppPool", customeradminid);
                            VGglobal.global_log_to_file("admin", String.Format("adding user  \"IIS APPPOOL\\VelvodexPLUSVisualGroupsAppPool\" to {0}", customeradminid), 30012);
                        }
                        catch (Exception e5)
                        {
                            // If adding the app-pool account fails, usewindowsuser is upserted to
                            // '0'. That row matches the cnt query, so the next login skips the
                            // first-run branch.
                            addusererror = true;
                            VGglobal.global_log_to_file("admin", String.Format("{1} Error adding apppooluser {0}", e5.Message, iStep), 9, (int)LogPrioLabel.ERROR);

                            try
                            {
                                int cntuser = 0;
                                sql = String.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'usewindowsuser'");
                                VGglobal.global_log_to_file("admin", sql, 30104);
                                using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sql, conn))
                                {
                                    cntuser = Convert.ToInt32(command.ExecuteScalar());
                                }

                                if (cntuser == 0)
                                    sql = String.Format("insert into svg_ta_globalsettings  (settingname, settingvalue) values ('usewindowsuser', '0')");
                                else
                                    sql = String.Format("update svg_ta_globalsettings set  settingvalue = '0' where settingname = 'usewindowsuser'");
                                VGglobal.global_log_to_file("admin", sql, 30014);
                                using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sql, conn))
                                {
                                    command.ExecuteNonQuery();
                                }
                            }
                            catch (Exception e9)
                            {
                                VGglobal.global_log_to_file("admin", String.Format("{1} Error in setting usewindowsuser {0}. Executestring: {2}.", e9.Message, iStep, sql), 40015, (int)LogPrioLabel.ERROR);
                            }
                        }
                    }

                    try
                    {
                        DateTime dt = DateTime.Now;
                        // Within this branch cnt is always 0, so the insert depends only on
                        // addusererror. The timestamp is stored as year-month-day followed by
                        // hour-minute-second, with dashes inside the time part as well.
                        if (cnt == 0 && !addusererror)
                        {
                            sql = String.Format("insert into svg_ta_globalsettings  (settingname, settingvalue) values ('AppPoolUserCreated', '{0}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}')", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
                            VGglobal.global_log_to_file("admin", sql, 30014, 0);
                            using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sql, conn))
                            {
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                    catch (Exception e5)
                    {
                        VGglobal.global_log_to_file("admin", String.Format("{1} Error adding apppooluser {0}", e5.Message, iStep), 30015, (int)LogPrioLabel.ERROR);
                    }

                    VGglobal.global_log_to_file("admin", String.Format("buildinroles 1: CDSClient.WSConfigManager.BuildInRoles.UserAdminRW:{0}, LicenseAdminRO:{1}, ServerPropertyAdminRW:{2}",
                                                    cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.UserAdminRW),
                                                    cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.LicenseAdminRO),
                                                    cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.ServerPropertyAdminRW)), 30016);
                    // On a first run the user is admitted only with all three roles, and an
                    // admitted user is always a queue creator. A rejected user leaves
                    // Session["queuecreator"] unchanged.
                    if (cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.UserAdminRW) &&
                        cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.LicenseAdminRO) &&
                        cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.ServerPropertyAdminRW))
                    {
                        Session["queuecreator"] = "1";
                        usenormal = true;
                        queuecreator = true;
                        VGglobal.global_log_to_file("admin", "userok=true", 30017);
                    }
                    else
                    {
                        usenormal = false;
                        queuecreator = false;
                        VGglobal.global_log_to_file("admin", "userok=false", 30018);
                    }
                }
                else
                {
                    VGglobal.global_log_to_file("admin", String.Format("buildinroles 2: CDSClient.WSConfigManager.BuildInRoles.UserAdminRW:{0}, LicenseAdminRO:{1}, SecurityAdminLevel5:{2}",
                                                    cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.UserAdminRW),
                                                    cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.LicenseAdminRO),
                                                    cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.SecurityAdminLevel5)), 30019);
                    // After setup, admission needs LicenseAdminRO plus either UserAdminRW or
                    // SecurityAdminLevel5. The queuecreator level is then "1" with
                    // ServerPropertyAdminRW and UserAdminRW. Without those, it is "0" with
                    // UserAdminRW or "-2" without it, but only while no upgrade-script row is
                    // pending; otherwise the user is rejected.
                    if ((cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.UserAdminRW) ||
                          cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.SecurityAdminLevel5)) &&
                         cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.LicenseAdminRO))
                    {
                        usenormal = true;
                        VGglobal.global_log_to_file("admin", String.Format("buildinroles 3: CDSClient.WSConfigManager.BuildInRoles.UserAdminRW:{0}, ServerPropertyAdminRW:{1}",
                                                        cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.UserAdminRW),
                                                        cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.ServerPropertyAdminRW)), 30020);

                        if (cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.ServerPropertyAdminRW) &&
                            cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.UserAdminRW))
                        {
                            VGglobal.global_log_to_file("admin", "userok = true, queuecreator = 1", 30021);
                            Session["queuecreator"] = "1";
                            queuecreator = true;
                        }
                        else
                        {
                            if (updatescriptcount == 0)
                            {
                            if (cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.UserAdminRW))
                            {
                                VGglobal.global_log_to_file("admin", "userok = true, queuecreator = 0", 30022);
                                Session["queuecreator"] = "0";
                                    queuecreator = false;
                            }
                            else
                            {
                                VGglobal.global_log_to_file("admin", "userok = true, queuecreator = -2", 30023);
                                Session["queuecreator"] = "-2";
                                    queuecreator = false;
                            }

                            }
                            else
                            {
                                VGglobal.global_log_to_file("admin", "userok = false, updatescriptcount != 0", 30024);
                                usenormal = false;
                                queuecreator = false;
                            }
                        }

                    }
                    else if (cls.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.ActiveCallsAdminRO))
                    {
                        VGglobal.global_log_to_file("admin", "userok = true, ActiveCallsAdminRO = true, queuecreator = -1", 30025);
                        Session["queuecreator"] = "-1";
                        usenormal = true;
                        queuecreator = false;
                    }
                    else
                    {
                        VGglobal.global_log_to_file("admin", "userok = false, ActiveCallsAdminRO = false", 30026);
                        usenormal = false;
                        queuecreator = false;
                    }
                }

                // When there are no active queues, only a queue creator gets in, whatever was
                // decided above.
                if (queuecount == 0 && !queuecreator)
                {
                    VGglobal.global_log_to_file("admin", "queuecount == 0 && queuecreator == false", 30027);
                    usenormal = false;
                }

            }

            // Only an admitted login whose server came from the text box updates the stored server
            // address.
            if ( servername_ctrl != null)
            {
                if (usenormal)
                    set_swyxserver_registry(servername_ctrl.Text);
            }

        }
        catch (System.Exception ee)
        {
            VGglobal.global_log_to_file("admin", String.Format("{1} Error in cds routine {0}", ee.Message, iStep), 30028, (int)LogPrioLabel.ERROR);

            // Apart from this flag, the catch changes nothing, so usenormal keeps whatever value
            // it had when the exception was thrown.
            if (ee.Message.IndexOf("Username or password is incorrect", StringComparison.InvariantCultureIgnoreCase) >= 0)
                Session["InvalidUser"] = "1";
        }
        finally
        {
            // The finally block runs on every path, including after an exception, so userstate and
            // userreaction are always set and the timer is always started.
            if (usenormal)
            { 
                Session["userstate"] = "3";
                VGglobal.global_log_to_file("admin", "setting userstate to 3.", 30029);
            }
            else
            {
                Session["userstate"] = "2";
                VGglobal.global_log_to_file("admin", "setting userstate to 2.", 30030);
            }
            
            Session["userreaction"] = "1";
            VGglobal.global_log_to_file("admin", "setting userreaction 2 before setting timer", 30031);
            // The timer fires after 100 ms, so the page posts back shortly after the login result
            // has been stored.
            Timer1.Interval = 100;
            Timer1.Enabled = true;
        }
    }
    protected void UpdateTimer_Tick(object sender, EventArgs e)
    {

    }

    protected virtual void onvalchang3(Object sender, EventArgs e)
    {
        // Like the other text box handlers, this casts sender to TextBox, so it throws when raised
        // by any other control.
        TextBox received = (TextBox)sender;
        string val = received.Text;

        VGglobal.global_log_to_file("admin", val, 4);
    }

    protected virtual void onblock(Object sender, EventArgs e)
    {
        TextBox received = (TextBox)sender;

        string logtext = string.Format("Set blocking function to {0}", received.Text);
        VGglobal.global_log_to_file("admin", logtext, 10020);
    }

    protected virtual void onvalchang4(Object sender, EventArgs e)
    {
        TextBox received = (TextBox)sender;
        string val = received.Text;

        VGglobal.global_log_to_file("admin", String.Format("Hidden text hidid {1} change to {0}", val, received.ID), 324);
    }

    protected virtual void sortchanged(Object sender, EventArgs e)
    {
        VGglobal.global_log_to_file("admin", "sortchanged", 16000);

        TextBox received = (TextBox)sender;
        string logtext = string.Format("Sort changed to  {0} from {1}", received.Text, received.ID);
        VGglobal.global_log_to_file("admin", logtext, 13020);

        // sortchanged re-enables Timer1 with a 200 ms interval, so the changed sort value leads to
        // a postback.
        Timer1.Interval = 200;
        Timer1.Enabled = true;
    }

    protected virtual void loginfunc(Object sender, EventArgs e)
    {
        TextBox received = (TextBox)sender;

        string val = received.Text;
        VGglobal.global_log_to_file("admin", String.Format("value received {0}", val), 556);
        // A value of "1" resets the login state and restarts the timer without trying to sign in.
        // Any other value runs cdslogin with null arguments, which cdslogin does not read.
        if (val == "1")
        {
            Session["Userreaction"] = "1";
            Session["Userstate"] = "1";
            Timer1.Interval = 200;
            Timer1.Enabled = true;
            return;
        }
        else
        {

            VGglobal.global_log_to_file("admin", "Calling cdslogin from loginfunc", 555);
            cdslogin(null, null);
        }

    }
}
