/*
 * Handles the save buttons of an admin page that stores SMTP, retention and LDAP settings in SQL
 * Server. The SMTP save first calls get_smtpsconfigurationid, which returns the lowest existing
 * configuration id. When that table is empty, it instead inserts a row seeded from the SwyxWare
 * global configuration, using the session's credentials. check_passwd then tells whether that row
 * already holds a password. Retention and LDAP values go into svg_ta_globalsettings as name/value
 * rows, each written by counting the name and then choosing insert or update. Passwords are
 * encrypted with DPAPI at machine scope before storage.
 */
using System;
using System.Net.Mail;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Security.Cryptography;
using System.Data.SqlClient;

using SWConfigDataClientLib;
using SWConfigDataClientLib.Proxies.GlobalConfig;

using System.DirectoryServices;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// Returns the id of the SMTP configuration row to use and sets newone to true only when it
    /// went on to insert one. With rows present the lowest id wins; with none it builds an insert
    /// from whatever SwyxWare supplies. On a database failure it shows a wizard error and returns
    /// the current curid: 0 if the first query failed, or -1 if the insert or identity read failed.
    /// Callers therefore treat any value below 1 as no row.
    /// </summary>
    private int get_smtpsconfigurationid(SqlConnection con, ref bool newone)
    {
        int curid = 0;
        string server = string.Empty;
        int portnumber = 0;
        // The *missing flags receive the IsXxxNull results, so true means SwyxWare gave no value.
        // They start true so that a failed SwyxWare call leaves every optional column out of the
        // insert.
        bool servermissing = true;
        bool portmissing = true;
        bool authmissing = true;
        bool usernamemissing = true;
        bool frommissing = true;
        bool newauth = false;
        bool newtls = false;
        bool authentication = true;
        string fromaddress = string.Empty;
        string svgusername = string.Empty;

        try
        {
            newone = false;
            // MIN over an empty table is NULL, so the CASE turns that into -1; any existing id is
            // positive and is returned at once below.
            string sqlc = "select case when min(smtpconfigurationid) is null then -1 else min(smtpconfigurationid) end from dbo.svg_ta_smtpconfigurations";
            using (SqlCommand selc = new SqlCommand(sqlc, con))
            {
                selc.CommandType = CommandType.Text;
                curid = Convert.ToInt32(selc.ExecuteScalar());
            }
            if (curid > 0)
            {
                VGglobal.global_log_to_file("admin", string.Format("get_smtpsconfigurationid smtp id found = {0} ", curid), 22, 4);
                return (curid);
            }
            // Try the SwyxWare settings
            try
            {
                // Connects to the SwyxWare configuration web service at the URL read from the
                // registry, with Windows authentication and the user name and password kept in the
                // session.
                LibManager man = new LibManager();
                man.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.WindowsAuthentication;
                man.WSBaseUrl = VGglobal.get_registry_swyxadmin("admin");
                man.Username = System.Convert.ToString(Session["username"]);
                man.Password = System.Convert.ToString(Session["password"]);
                // Each optional value of the global configuration entry is read only when its
                // IsXxxNull check is false; otherwise the local default above stays.
                GlobalConfigEntry gce = man.GetGlobalConfigEntry();
                servermissing = gce.IsMailServerNull;
                if (!servermissing) server = gce.MailServer;
                portmissing = gce.IsSmtpPortNull;
                if (portmissing)
                    portnumber = 0;
                else
                    portnumber = gce.SmtpPort;
                usernamemissing = gce.IsSMTPUserNull;
                if (!usernamemissing)
                    svgusername = gce.SMTPUser;
                // The authentication flag and the TLS flag feed the single authorisation value.
                // TLS is read even when the authentication flag is null, but it only reaches the
                // insert together with that flag.
                authmissing = gce.IsUseSMTPAuthenticationNull;
                if (!authmissing)
                    newauth = gce.UseSMTPAuthentication;
				if (!gce.IsSmtpWithTlsNull)
                    newtls = gce.SmtpWithTls;
                frommissing = gce.IsVoiceMailSenderAddressNull;
                if (!frommissing)
                    fromaddress = gce.VoiceMailSenderAddress;
            }
            catch (Exception e1)
            {
                // A SwyxWare failure is only logged. The flags not yet overwritten stay true, so
                // those columns are left out and a row with fewer values is still created.
                VGglobal.global_log_to_file("admin", string.Format("Error in retrieving SMTP information from Swyxware: {0}", e1.Message), 4581, 0);
            }

            // Set before the insert runs, so a caller sees true even if the insert below throws.
            newone = true;
            // The column list and the values list are built in step, always starting with the
            // fixed name. Each optional column is appended only when its flag says SwyxWare
            // supplied a value.
            sqlc = "insert into svg_ta_smtpconfigurations ([name]";
            string workstr = string.Format("values ('default configuration'");
            if (!servermissing)
            {
                sqlc += ", [server]";
                workstr += ", @parserver";
            }
            if (!portmissing)
            {
                sqlc += ", [port]";
                // The port is an int from SwyxWare and is inlined as a quoted literal, e.g. 25
                // becomes '25'.
                workstr += string.Format(", '{0}'", portnumber);
            }
            if (!authmissing)
            {
                sqlc += ", [authorisation]";
                // Encodes authentication with weight 2 and TLS with weight 1: authentication on
                // with TLS off gives '2', both on give '3', both off give '0'.
                workstr += string.Format(", '{0}'", ((newauth ? 1 : 0) * 2 + (newtls ? 1 : 0)));
            }
            if (!usernamemissing)
            {
                sqlc += ", [username]";
                workstr += ", @parusername";
            }
            if (!frommissing)
            {
                sqlc += ", [from]";
                workstr += ", @parfrom";
            }
            // Closes both lists. For example, with only server and port known the statement is
            // insert into svg_ta_smtpconfigurations ([name], [server], [port]) values ('default
            // configuration', @parserver, '25').
            sqlc += ") " + workstr + ")";
            using (SqlCommand insert = new SqlCommand(sqlc, con))
            {
                insert.CommandType = CommandType.Text;
                // Parameters are added under the same conditions that put their placeholders into
                // the SQL, so every placeholder used has a value.
                if (!servermissing)
                    insert.Parameters.AddWithValue("@parserver", server.Trim());
                if (!usernamemissing)
                    insert.Parameters.AddWithValue("@parusername", svgusername.Trim());
                if (!frommissing)
                    insert.Parameters.AddWithValue("@parfrom", fromaddress.Trim());
                insert.ExecuteNonQuery();
            }
            // Reads the identity generated by the insert through a second command on the same open
            // connection.
            sqlc = string.Format("SELECT CAST(@@IDENTITY AS INT)");
            VGglobal.global_log_to_file("admin", sqlc, 8888, 4);
            using (SqlCommand selc = new SqlCommand(sqlc, con))
            {
                curid = Convert.ToInt32(selc.ExecuteScalar());
            }
        }
        catch (Exception ef)
        {
            // Errors here are shown through the wizard message, not the admin message used by the
            // save handlers.
            create_wizarderrormessage(ef.Message);
            VGglobal.global_log_to_file("admin", string.Format("Error in creating smtp configuration: {0} ", ef.Message), 1039, 0);
        }
        VGglobal.global_log_to_file("admin", string.Format("get_smtpsconfigurationid smtp created with id  = {0} ", curid), 22, 4);
        return (curid);
    }

    /// <summary>
    /// Returns true when the configuration row with the given id has a non-null password. If no
    /// such row exists, ExecuteScalar gives null and Convert.ToInt32 turns it into 0, so the answer
    /// is false. A failed query also returns false after showing a wizard error and logging the
    /// SQL.
    /// </summary>
    private bool check_passwd(SqlConnection con, int cursmtpid)
    {
        string sqlc = string.Empty;
        bool haspassword = false;
        int cntpw = 0;

        try
        {
            // The id is an int formatted into the text, so only digits and a sign can reach the
            // SQL.
            sqlc = string.Format("select case when password is null then 0 else 1 end from svg_ta_smtpconfigurations where smtpconfigurationid = {0} ", cursmtpid);
            VGglobal.global_log_to_file("admin", sqlc, 8888, 4);
            using (SqlCommand selpw = new SqlCommand(sqlc, con))
            {
                cntpw = Convert.ToInt32(selpw.ExecuteScalar());
                if (cntpw == 0)
                {
                    haspassword = false;
					VGglobal.global_log_to_file("admin", string.Format("checkpasswd returning false for id {0}", cursmtpid), 55, 4);
                }
				else
				{
                    haspassword = true;
					VGglobal.global_log_to_file("admin", string.Format("checkpasswd returning true for id {0}", cursmtpid), 55, 4);
				}
            }
        }
        catch (Exception ee)
        {
            create_wizarderrormessage(ee.Message);
            VGglobal.global_log_to_file("admin", ee.Message, 45, 0);
            VGglobal.global_log_to_file("admin", sqlc, 44, 0);
        }
        return (haspassword);
    }


    /// <summary>
    /// Save changes to the SMTP configuratio
    /// </summary>
    /// <param name="sender">Sender of event not used in this context</param>
    /// <param name="e">Event not used in this context</param>     
    private void Adminsmtptsave_Click1(object sender, System.EventArgs e)
    {
        // Validates the posted form, resolves the configuration row, then writes one insert or
        // update. Each failed check shows its own text and returns without writing the form
        // values.
        VGglobal.global_log_to_file("admin", "Adminsmtptsave_Click1", 556, 4);
        string sqlc = string.Empty;
        string addstr = string.Empty;
        int retval = 0;
        bool passwordavailable = false;
        Byte[] passwdbin = new Byte[512];
        try
        {
            // Controls are looked up by id on the page. A missing one yields null, which sends
            // control to the else branch that logs every id not found.
            TextBox mailserver = (TextBox)this.Page.FindControl("mailserver");
            TextBox smtpport = (TextBox)this.Page.FindControl("smtpport");
            TextBox orgadr = (TextBox)this.Page.FindControl("orgadr");
            TextBox smtpusername = (TextBox)this.Page.FindControl("smtpusername");
            TextBox smtppassword = (TextBox)this.Page.FindControl("smtppassword");
            CheckBox usessl = (CheckBox)this.Page.FindControl("usessl");
            CheckBox enableauth = (CheckBox)this.Page.FindControl("enableauth");

            if ((mailserver != null) && (smtpport != null) && (orgadr != null) &&
                (smtpusername != null) && (smtppassword != null) && (usessl != null) && (enableauth != null))
            {
                VGglobal.global_log_to_file("admin", "ID's found", 556, 4);
                // Checks run in a fixed order (server, port, sender address, address format), and
                // only the first failure is reported.
                if (mailserver.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(260));
                    return;
                }
                if (smtpport.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(261));
                    return;
                }
                if (orgadr.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(262));
                    return;
                }
                string testmailaddress = orgadr.Text.Trim();
                // The message text carries a {0} placeholder that is replaced with the rejected
                // address.
                if (!ismailaddress_ok(testmailaddress))
                {
                    create_adminerrormessage(get_tekst(272).Replace("{0}", testmailaddress));
                    return;
                }
                string db_connect = VGglobal.get_registry_generalconnectionstring("admin");
                // One connection is opened per save and shared with get_smtpsconfigurationid and
                // check_passwd, which both need it open.
                using (SqlConnection con = new SqlConnection(db_connect))
                {
                    con.Open();
                    bool newoneavailable = false;

                    // This runs before the authentication checks below. With an empty table, a
                    // seeded row is therefore inserted even when one of those checks then rejects
                    // the form.
                    int cursmtpid = get_smtpsconfigurationid(con, ref newoneavailable);
                    if (enableauth.Checked && (smtpusername.Text.Trim().Length == 0))
                    {
                        create_adminerrormessage(get_tekst(263));
                        return;
                    }
                    // A password is demanded only when authentication is on, the stored row has
                    // none and none was typed. With a stored password, a blank field is accepted
                    // and keeps it.
                    if (enableauth.Checked && !check_passwd(con, cursmtpid) && (smtppassword.Text.Trim().Length == 0))
                    {
                        create_adminerrormessage(get_tekst(264));
                        return;
                    }
                    // Do not store a nul password
                    if (retval == 0)
                    {
                        if (smtppassword.Text.Trim().Length > 0)
                        {
                            passwdbin = Encoding.UTF8.GetBytes(smtppassword.Text.Trim());
                            // The UTF-8 bytes are encrypted with DPAPI at LocalMachine scope and
                            // VGglobal.smtp_entropy, so decrypting needs the same machine and the
                            // same entropy.
                            passwdbin = ProtectedData.Protect(passwdbin, VGglobal.smtp_entropy, DataProtectionScope.LocalMachine);
                            passwordavailable = true;
                        }
                        // cursmtpid below 1 means no row could be found or created (0 or -1), so a
                        // fresh row is inserted; otherwise that row is updated.
                        if (cursmtpid < 1)
                        {
                            sqlc = string.Format("insert into svg_ta_smtpconfigurations ([server], [port], [from],[authorisation] ");
                            // Authorisation here takes enableauth with weight 2 and usessl with
                            // weight 1, e.g. authentication on with SSL off gives '2'.
                            addstr = string.Format(" values (@parserver, @parport, @parfrom, '{0}'",
                                ((enableauth.Checked ? 1 : 0) * 2 + (usessl.Checked ? 1 : 0)));
                            if (smtpusername.Text.Trim().Length > 0)
                            {
                                sqlc += ", [username]";
                                addstr += ", @parusername";
                            }
                            if (passwordavailable)
                            {
                                sqlc += ", [password]";
                                addstr += ", @parpw";
                            }
                            sqlc += ")" + addstr + ")";
                        }
                        else
                        {
                            sqlc = "update svg_ta_smtpconfigurations set ";
                            sqlc += "[server] = @parserver ";
                            sqlc += ", [port] = @parport ";
                            sqlc += ", [from] = @parfrom ";
                            sqlc += string.Format(", [authorisation] = '{0}' ", ((enableauth.Checked ? 1 : 0) * 2 + (usessl.Checked ? 1 : 0)));
                            // An empty or blank username leaves the stored username.
                            if (smtpusername.Text.Trim().Length > 0)
                                sqlc += ", [username] = @parusername ";
                            // Without a typed password the column is not touched, so the stored
                            // encrypted password survives the update.
                            if (passwordavailable)
                                sqlc += string.Format(", [password] = @parpw ");
                            sqlc += string.Format(" where smtpconfigurationid = {0}", cursmtpid);
                        }
                        using (SqlCommand insert = new SqlCommand(sqlc, con))
                        {
                            VGglobal.global_log_to_file("admin", sqlc, 344, 4);
                            // Values are stored trimmed, as they were checked. @parusername is
                            // supplied even when the SQL does not reference it.
                            insert.Parameters.AddWithValue("@parserver", mailserver.Text.Trim());
                            insert.Parameters.AddWithValue("@parport", smtpport.Text.Trim());
                            insert.Parameters.AddWithValue("@parfrom", orgadr.Text.Trim());
                            insert.Parameters.AddWithValue("@parusername", smtpusername.Text.Trim());
                            if (passwordavailable)
                            {
                                insert.CommandType = CommandType.Text;
                                insert.Parameters.AddWithValue("@parpw", passwdbin);
                            }
                            insert.ExecuteNonQuery();
                            // The success message is shown only after ExecuteNonQuery returns. A
                            // failure jumps to the catch, which logs it and shows the generic
                            // save text.
                            create_adminsavemessage(get_tekst(294));
                        }
                    }
                }
            }
            else
            {
                // Any missing control aborts the save with one generic message, and each missing
                // id is logged separately.
                VGglobal.global_log_to_file("admin", "Internal error ID not found", 33, 0);
                create_adminerrormessage(get_tekst(265));
                if (mailserver == null) VGglobal.global_log_to_file("admin", "id mailserver not found", 1001, 0);
                if (smtpport == null) VGglobal.global_log_to_file("admin", "id smtpport not found", 1001, 0);
                if (orgadr == null) VGglobal.global_log_to_file("admin", "id orgadr not found", 1001, 0);
                if (smtpusername == null) VGglobal.global_log_to_file("admin", "id smtpusername not found", 1001, 0);
                if (smtppassword == null) VGglobal.global_log_to_file("admin", "id smtppassword not found", 1001, 0);
                if (enableauth == null) VGglobal.global_log_to_file("admin", "id enableauth not found", 1001, 0);
                if (usessl == null) VGglobal.global_log_to_file("admin", "id usessl not found", 1001, 0);
            }
        }
        catch (Exception ef)
        {
            // sqlc holds the last statement built, so the log shows which step failed; it is empty
            // if the failure came before any SQL was built.
            VGglobal.global_log_to_file("admin", sqlc, 77, 0);
            VGglobal.global_log_to_file("admin", string.Format("Error in updating smtp configuration: {0} ", ef.Message), 1039, 0);
            create_adminerrormessage(get_tekst(265));
        }
    }


    /// <summary>
    /// Save changes to the Retention settings
    /// </summary>
    /// <param name="sender">Sender of event not used in this context</param>
    /// <param name="e">Event not used in this context</param>     
    private void Adminretentionsave_Click1(object sender, System.EventArgs e)
    {
        // Validates three day counts and stores each in svg_ta_globalsettings as its own
        // name/value row.
        VGglobal.global_log_to_file("admin", "Adminretentionsave_Click1", 556, 4);
        string sqlc = string.Empty;
        try
        {
            TextBox callerinfo = (TextBox)this.Page.FindControl("callerinfo");
            TextBox mailinfo = (TextBox)this.Page.FindControl("mailinfo");
            TextBox userinfo = (TextBox)this.Page.FindControl("userinfo");

            if ((callerinfo != null) && (mailinfo != null) && (userinfo != null))
            {
                VGglobal.global_log_to_file("admin", "ID's found", 556, 4);
                if (callerinfo.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(333));
                    return;
                }
                // isint_ok is called with false for all three values. Each field must be non-empty
                // and pass this check before anything is written.
                if (!isint_ok(callerinfo.Text.Trim(), false))
                {
                    create_adminerrormessage(get_tekst(334));
                    VGglobal.global_log_to_file("admin", "Callerinfo is not a number", 954, 4);
                    return;
                }
                if (mailinfo.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(335));
                    return;
                }
                if (!isint_ok(mailinfo.Text.Trim(), false))
                {
                    create_adminerrormessage(get_tekst(336));
                    VGglobal.global_log_to_file("admin", "Callerinfo is not a number", 954, 4);
                    return;
                }
                if (userinfo.Text.Trim().Length == 0)
                {
                    create_adminerrormessage(get_tekst(337));
                    return;
                }
                if (!isint_ok(userinfo.Text.Trim(), false))
                {
                    create_adminerrormessage(get_tekst(338));
                    VGglobal.global_log_to_file("admin", "Userinfo is not a number", 954, 4);
                    return;
                }
                string db_connect = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection con = new SqlConnection(db_connect))
                {
                    con.Open();

                    // Each setting is upserted in two steps: count rows with that name, then
                    // insert when zero or update otherwise. The commands run without a
                    // transaction, so each write stands on its own once executed.
                    sqlc = "select count(*) from svg_ta_globalsettings where settingname = 'callerinformationretentiondays'";
                    int cntgs;
                    using (SqlCommand select = new SqlCommand(sqlc, con))
                    {
                        VGglobal.global_log_to_file("admin", sqlc, 344, 4);

                        // count(*) returns an int, so the direct cast holds.
                        cntgs = (int)select.ExecuteScalar();
                    }
                    if (cntgs == 0)
                        sqlc = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('callerinformationretentiondays', @parvalue)";
                    else
                        sqlc = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'callerinformationretentiondays'";
                    using (SqlCommand insert = new SqlCommand(sqlc, con))
                    {
                        // The value is stored as trimmed text, e.g. ' 30 ' is saved as '30'.
                        insert.Parameters.AddWithValue("@parvalue", callerinfo.Text.Trim());
                        insert.ExecuteNonQuery();
                    }

                    sqlc = "select count(*) from svg_ta_globalsettings where settingname = 'mailinformationretentiondays'";
                    using (SqlCommand select = new SqlCommand(sqlc, con))
                    {
                        VGglobal.global_log_to_file("admin", sqlc, 344, 4);

                        cntgs = (int)select.ExecuteScalar();
                    }
                    if (cntgs == 0)
                        sqlc = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('mailinformationretentiondays', @parvalue)";
                    else
                        sqlc = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'mailinformationretentiondays'";
                    using (SqlCommand insert = new SqlCommand(sqlc, con))
                    {
                        insert.Parameters.AddWithValue("@parvalue", mailinfo.Text.Trim());
                        insert.ExecuteNonQuery();
                    }

                    sqlc = "select count(*) from svg_ta_globalsettings where settingname = 'userinformationretentiondays'";
                    using (SqlCommand select = new SqlCommand(sqlc, con))
                    {
                        VGglobal.global_log_to_file("admin", sqlc, 344, 4);

                        cntgs = (int)select.ExecuteScalar();
                    }
                    if (cntgs == 0)
                        sqlc = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('userinformationretentiondays', @parvalue)";
                    else
                        sqlc = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'userinformationretentiondays'";
                    using (SqlCommand insert = new SqlCommand(sqlc, con))
                    {
                        insert.Parameters.AddWithValue("@parvalue", userinfo.Text.Trim());
                        insert.ExecuteNonQuery();
                    }
                }
                // Reached only after all three writes succeed; an exception skips it and is only
                // logged.
                create_adminsavemessage(get_tekst(339));
            }
            else
            {
                VGglobal.global_log_to_file("admin", "Internal error ID not found", 33, 0);
                create_adminerrormessage(get_tekst(265));
                if (callerinfo == null) VGglobal.global_log_to_file("admin", "id callerinfo not found", 1001, 0);
                if (mailinfo == null) VGglobal.global_log_to_file("admin", "id mailinfo not found", 1001, 0);
                if (userinfo == null) VGglobal.global_log_to_file("admin", "id userinfo not found", 1001, 0);
            }
        }
        catch (Exception ef)
        {
            VGglobal.global_log_to_file("admin", sqlc, 77, 0);
            VGglobal.global_log_to_file("admin", string.Format("Error in updating retention settings: {0} ", ef.Message), 1039, 0);
        }
    }



    /// <summary>
    /// Save changes to the LDAP configuratio
    /// </summary>
    /// <param name="sender">Sender of event not used in this context</param>
    /// <param name="e">Event not used in this context</param>     
    private void Adminldapsave_Click1(object sender, System.EventArgs e)
    {
        // Validates and stores the directory settings in svg_ta_globalsettings, one name/value row
        // per setting, using the same count-then-insert-or-update pattern as the retention save.
        VGglobal.global_log_to_file("admin", "Adminldapsave_Click1", 556, 4);
        string sqlc = string.Empty;
        bool ldapenableldap = false;
        Byte[] passwdbin = new Byte[512];
        try
        {
            CheckBox enableldap = (CheckBox)this.Page.FindControl("ldapenableldap");
            TextBox ldapserver = (TextBox)this.Page.FindControl("ldapserver");
            TextBox ldapport = (TextBox)this.Page.FindControl("ldapport");
            TextBox ldapusername = (TextBox)this.Page.FindControl("ldapusername");
            TextBox ldappassword = (TextBox)this.Page.FindControl("ldappassword");
            CheckBox ldapusessl = (CheckBox)this.Page.FindControl("ldapusessl");
            CheckBox ldapenableauth = (CheckBox)this.Page.FindControl("ldapenableauth");
            CheckBox ldapanothernode = (CheckBox)this.Page.FindControl("ldapanothernode");
            TextBox ldapnode = (TextBox)this.Page.FindControl("ldapnode");
            if ((enableldap != null) && (ldapserver != null) && (ldapport != null) &&
                (ldapusername != null) && (ldappassword != null) && (ldapusessl != null) && (ldapenableauth != null)         
                        && (ldapanothernode != null) && (ldapnode != null))
            {
                // Field checks apply only when LDAP is enabled. With it disabled, the server, port
                // and search values are still saved as typed, even when empty.
                ldapenableldap = enableldap.Checked;
                if (ldapenableldap)
                {
                    if (ldapserver.Text.Trim().Length == 0)
                    {
                        create_adminerrormessage(get_tekst(347));
                        return;
                    }
                    if (ldapport.Text.Trim().Length == 0)
                    {
                        create_adminerrormessage(get_tekst(348));
                        return;
                    }
                    if (!isint_ok(ldapport.Text.Trim(), false))
                    {
                        create_adminerrormessage(get_tekst(349));
                        return;
                    }
                    if (ldapenableauth.Checked && (ldapusername.Text.Trim().Length == 0))
                    {
                        create_adminerrormessage(get_tekst(350));
                        return;
                    }
                    // Unlike the SMTP form, a password must be typed on every save with
                    // authentication on, because it is encrypted and written again each time.
                    if (ldapenableauth.Checked && (ldappassword.Text.Trim().Length == 0))
                    {
                        create_adminerrormessage(get_tekst(351));
                        return;
                    }
                    if (ldapanothernode.Checked && (ldapnode.Text.Trim().Length == 0))
                    {
                        create_adminerrormessage(get_tekst(426));
                        return;
                    }
                }

                string db_connect = VGglobal.get_registry_generalconnectionstring("admin");
                using (SqlConnection con = new SqlConnection(db_connect))
                {
                    con.Open();


                    // The enabled flag is stored as the text '1' or '0'.
                    sqlc = "select count(*) from svg_ta_globalsettings where settingname = 'ldapenableldap'";
                    int cntgs;
                    using (SqlCommand select = new SqlCommand(sqlc, con))
                    {
                        VGglobal.global_log_to_file("admin", sqlc, 344, 4);

                        cntgs = (int)select.ExecuteScalar();
                    }
                    if (cntgs == 0)
                        sqlc = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapenableldap', '{0}')", (ldapenableldap ? "1" : "0"));
                    else
                        sqlc = string.Format("update svg_ta_globalsettings set [settingvalue] = '{0}' where  [settingname] = 'ldapenableldap'", (ldapenableldap ? "1" : "0"));
                    VGglobal.global_log_to_file("admin", sqlc, 551, 4);
                    using (SqlCommand insert = new SqlCommand(sqlc, con))
                    {
                        insert.ExecuteNonQuery();
                    }
                    sqlc = "select count(*) from svg_ta_globalsettings where settingname = 'ldapserver'";
                    using (SqlCommand select = new SqlCommand(sqlc, con))
                    {
                        VGglobal.global_log_to_file("admin", sqlc, 344, 4);

                        cntgs = (int)select.ExecuteScalar();
                    }
                    if (cntgs == 0)
                        sqlc = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapserver', @parvalue)";
                    else
                        sqlc = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'ldapserver'";
                    VGglobal.global_log_to_file("admin", sqlc, 551, 4);
                    using (SqlCommand insert = new SqlCommand(sqlc, con))
                    {
                        insert.Parameters.AddWithValue("@parvalue", ldapserver.Text.Trim());
                        insert.ExecuteNonQuery();
                    }
                    sqlc = "select count(*) from svg_ta_globalsettings where settingname = 'ldapport'";
                    using (SqlCommand select = new SqlCommand(sqlc, con))
                    {
                        VGglobal.global_log_to_file("admin", sqlc, 344, 4);

                        cntgs = (int)select.ExecuteScalar();
                    }
                    if (cntgs == 0)
                        sqlc = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapport', @parvalue)";
                    else
                        sqlc = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'ldapport'";
                    VGglobal.global_log_to_file("admin", sqlc, 552, 4);
                    using (SqlCommand insert = new SqlCommand(sqlc, con))
                    {
                        // The port is stored as trimmed text; it has passed isint_ok only when
                        // LDAP is enabled.
                        insert.Parameters.AddWithValue("@parvalue", ldapport.Text.Trim());
                        insert.ExecuteNonQuery();
                    }
                    sqlc = "select count(*) from svg_ta_globalsettings where settingname = 'ldapauthorisation'";
                    using (SqlCommand select = new SqlCommand(sqlc, con))
                    {
                        VGglobal.global_log_to_file("admin", sqlc, 344, 4);

                        cntgs = (int)select.ExecuteScalar();
                    }
                    VGglobal.global_log_to_file("admin", string.Format("Enable auth {0} SSL {1}  calc auth {2}", ldapenableauth.Checked,
                                            ldapusessl.Checked, (ldapenableauth.Checked ? 1 : 0) * 2 + (ldapusessl.Checked ? 1 : 0)), 777, 4);

                    // Same encoding as the SMTP form: authentication weight 2, SSL weight 1, e.g.
                    // authentication off with SSL on stores '1'.
                    if (cntgs == 0)
                        sqlc = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapauthorisation', '{0}')", (ldapenableauth.Checked ? 1 : 0) * 2 + (ldapusessl.Checked ? 1 : 0));
                    else
                        sqlc = string.Format("update svg_ta_globalsettings set [settingvalue] = '{0}' where  [settingname] = 'ldapauthorisation'", (ldapenableauth.Checked ? 1 : 0) * 2 + (ldapusessl.Checked ? 1 : 0));
                    VGglobal.global_log_to_file("admin", sqlc, 553, 4);
                    using (SqlCommand insert = new SqlCommand(sqlc, con))
                    {
                        insert.ExecuteNonQuery();
                    }
                    // Username and password are written only with authentication on. When it is
                    // off, any previously stored values stay in the table.
                    if (ldapenableauth.Checked)
                    {
                        sqlc = "select count(*) from svg_ta_globalsettings where settingname = 'ldapusername'";
                        using (SqlCommand select = new SqlCommand(sqlc, con))
                        {
                            VGglobal.global_log_to_file("admin", sqlc, 344, 4);

                            cntgs = (int)select.ExecuteScalar();
                        }
                        if (cntgs == 0)
                            sqlc = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapusername', @parvalue)";
                        else
                            sqlc = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'ldapusername'";
                        VGglobal.global_log_to_file("admin", sqlc, 555, 4);
                        using (SqlCommand insert = new SqlCommand(sqlc, con))
                        {
                            insert.Parameters.AddWithValue("@parvalue", ldapusername.Text.Trim());
                            insert.ExecuteNonQuery();
                        }
                        passwdbin = Encoding.UTF8.GetBytes(ldappassword.Text.Trim());
                        // Encrypted with DPAPI at LocalMachine scope using VGglobal.ldap_entropy
                        // rather than the SMTP entropy field. The result is stored as binary in
                        // settingbinvalue instead of settingvalue.
                        passwdbin = ProtectedData.Protect(passwdbin, VGglobal.ldap_entropy, DataProtectionScope.LocalMachine);

                        sqlc = "select count(*) from svg_ta_globalsettings where settingname = 'ldappassword'";
                        using (SqlCommand select = new SqlCommand(sqlc, con))
                        {
                            VGglobal.global_log_to_file("admin", sqlc, 344, 4);

                            cntgs = (int)select.ExecuteScalar();
                        }
                        if (cntgs == 0)
                            sqlc = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingbinvalue]) values ('ldappassword', @parpw)");
                        else
                            sqlc = string.Format("update svg_ta_globalsettings set [settingbinvalue] =  @parpw where  [settingname] = 'ldappassword'");
                        using (SqlCommand insert = new SqlCommand(sqlc, con))
                        {
                            insert.CommandType = CommandType.Text;
                            insert.Parameters.AddWithValue("@parpw", passwdbin);
                            insert.ExecuteNonQuery();
                        }
                    }
                    sqlc = "select count(*) from svg_ta_globalsettings where settingname = 'ldapsearchstring'";
                    using (SqlCommand select = new SqlCommand(sqlc, con))
                    {
                        VGglobal.global_log_to_file("admin", sqlc, 344, 4);

                        cntgs = (int)select.ExecuteScalar();
                    }
                    // The outer condition picks insert or update, and the inner one picks between
                    // the typed node text and the default filter.
                    sqlc = string.Empty;
                    if (cntgs == 0)
                        if (!ldapanothernode.Checked)
                            sqlc = string.Format("Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapsearchstring', '(searchNumber={{0}})')");
                        else
                            sqlc = "Insert into svg_ta_globalsettings ([settingname], [settingvalue]) values ('ldapsearchstring', @parvalue)";
                    else
                        if (ldapanothernode.Checked)
                            sqlc = "update svg_ta_globalsettings set [settingvalue] = @parvalue where  [settingname] = 'ldapsearchstring'";
                        else
                            sqlc = string.Format("update svg_ta_globalsettings set [settingvalue] = '(searchNumber={{0}})' where  [settingname] = 'ldapsearchstring'");
                    VGglobal.global_log_to_file("admin", sqlc, 556, 4);
                    if (sqlc != string.Empty)
                    {
                        using (SqlCommand insert = new SqlCommand(sqlc, con))
                        {
                            // @parvalue is supplied for every branch; the default-filter
                            // statements simply do not reference it.
                            insert.Parameters.AddWithValue("@parvalue", ldapnode.Text.Trim());
                            insert.ExecuteNonQuery();
                        }
                    }
                    // Shown only after all writes; errors skip it and are only logged.
                    create_adminsavemessage(get_tekst(352));
                }
            }
            else
            {
                VGglobal.global_log_to_file("admin", "Internal error ID not found", 33, 0);
                create_adminerrormessage(get_tekst(265));
                if (enableldap == null) VGglobal.global_log_to_file("admin", "id ldapenableldap not found", 1001, 0);
                if (ldapserver == null) VGglobal.global_log_to_file("admin", "id ldapserver not found", 1001, 0);
                if (ldapport == null) VGglobal.global_log_to_file("admin", "id ldapport not found", 1001, 0);
                if (ldapusername == null) VGglobal.global_log_to_file("admin", "id ldapusername not found", 1001, 0);
                if (ldappassword == null) VGglobal.global_log_to_file("admin", "id ldappassword not found", 1001, 0);
                if (ldapenableauth == null) VGglobal.global_log_to_file("admin", "id enableauth not found", 1001, 0);
                if (ldapusessl == null) VGglobal.global_log_to_file("admin", "id usessl not found", 1001, 0);
            }
        }
        catch (Exception ef)
        {
            VGglobal.global_log_to_file("admin", sqlc, 77, 0);
            VGglobal.global_log_to_file("admin", string.Format("Error in updating LDAP configuration: {0} ", ef.Message), 1039, 0);
        }
    }
}
