/*
 * Builds two settings forms on the admin page: one for the outgoing SMTP server and one for the
 * LDAP directory server. Each method opens its own connection from the admin connection string and
 * reads the stored values into locals that default to empty or zero. Only after that does it add
 * labels, text boxes, check boxes and a save button to the panel passed in, so a missing value
 * simply renders as a blank, unchecked or disabled field. Stored passwords are decrypted with
 * machine-scope Windows Data Protection, using a separate entropy value for each form. A shared
 * authorisation number works as two flags, and any exception is shown through
 * create_adminerrormessage and logged with the query text and the last progress marker.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.DirectoryServices;
using System.Data.SqlClient;
using System.Net.NetworkInformation;


public partial class adminvg : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

	/// <summary>
	/// Reads the SMTP configuration row chosen by get_smtpsconfigurationid and renders its values
	/// as form fields. The save button it creates hands the posted values to Adminsmtptsave_Click1.
	/// </summary>
	private void create_admin_smtp(Panel panadmincontenttop)
	{

		String connectionstring;
		String sqlquery = String.Empty;;


		String server = String.Empty;
		int servport = 0;
		int authorisation = 0;
		String username = String.Empty;
		String password = String.Empty;
		String from = String.Empty;
		int smtpconfigurationid = 0;
		bool bRes = false;
		// Progress marker that is written to the log when an exception is caught. It is 100 while
		// reading, 101 to 105 through the password decryption steps, and 200 once controls start
		// being built.
		int pos = 100;

		try
		{
			connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
			using (SqlConnection sqlConnection = new SqlConnection(connectionstring))
			{
				sqlConnection.Open();
				// An id of zero or less means no configuration is stored. The query is then
				// skipped and every field keeps its empty default, so the form renders blank, with
				// both check boxes unchecked and the credential boxes disabled.
				smtpconfigurationid = get_smtpsconfigurationid(sqlConnection, ref bRes);
				if (smtpconfigurationid > 0)
				{
					// The id is an int, so formatting it into the SQL text yields a plain number.
					// The column order here fixes the ordinal indexes 0 to 5 used by the reads
					// below.
					sqlquery = String.Format("select [server], [port], [authorisation],[username],[password], [from] from svg_ta_smtpconfigurations where smtpconfigurationid = {0}", smtpconfigurationid);
					SqlDataReader dr;
					using (SqlCommand cmb = new SqlCommand(sqlquery, sqlConnection))
					{
						cmb.CommandType = CommandType.Text;
						dr = cmb.ExecuteReader();
						// Only the first row is used. Each column is tested for DBNull so that a
						// null keeps the default empty string or zero instead of throwing on the
						// typed Get call.
						if (dr.Read())
						{
							if (!dr.IsDBNull(0))
								server = dr.GetString(0);

							if (!dr.IsDBNull(1))
								servport = dr.GetInt32(1);

							if (!dr.IsDBNull(2))
								authorisation = dr.GetInt32(2);

							if (!dr.IsDBNull(3))
								username = dr.GetString(3);

							if (!dr.IsDBNull(4))
							{
								pos = 101;
								// The encrypted value is copied into a buffer of the column's
								// length.
								byte[] clear = new byte[dr.GetBytes(4, 0, null, 0, 0)];
								pos = 102;
								dr.GetBytes(4, 0, clear, 0, clear.Length);
								pos = 103;
								// Decrypts at LocalMachine scope with VGglobal.smtp_entropy, so
								// the blob can only be recovered on this machine with that same
								// entropy. A blob that fails to decrypt throws
								// CryptographicException, which reaches the catch below with pos
								// still at 103.
								clear = ProtectedData.Unprotect(clear, VGglobal.smtp_entropy, DataProtectionScope.LocalMachine);
								pos = 104;
								// The decrypted bytes are decoded as UTF-8, and Trim then strips
								// surrounding whitespace.
								password = Encoding.UTF8.GetString(clear);
								pos = 105;
								password = password.Trim();
							}
							if (!dr.IsDBNull(5))
								from = dr.GetString(5);
						}
					}
					dr.Close();
				}
			}
			pos = 200;
			Label lab701 = new Label();
			// Display texts come from get_tekst by number. The heading text is wrapped in an h1
			// element inside the label.
			lab701.Text = String.Format("<h1>{0}</h1>", get_tekst(247));
			lab701.ID = "701";
			panadmincontenttop.Controls.Add(lab701);

			Literal lit = new Literal();
			lit.Text = "<br /><br />";
			panadmincontenttop.Controls.Add(lit);

			Label lab702 = new Label();
			lab702.Text = get_tekst(248);
			lab702.ID = "lab702";
			panadmincontenttop.Controls.Add(lab702);

			Literal lit2 = new Literal();
			lit2.Text = "<br />";
			panadmincontenttop.Controls.Add(lit2);
			add_breaks(panadmincontenttop, 2);

			Label lab63 = new Label();
			lab63.Text = get_tekst(249);
			lab63.Width = 200;
			lab63.ID = "lab63";
			lab63.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
			panadmincontenttop.Controls.Add(lab63);

			Label lab64 = new Label();
			lab64.Text = get_tekst(250);
			lab64.ID = "lab64";
			lab64.Width = 100;
			lab64.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
			lab64.Style.Add(HtmlTextWriterStyle.MarginLeft, "36px");
			panadmincontenttop.Controls.Add(lab64);

			Literal lit1 = new Literal();
			lit1.Text = "<br />";
			panadmincontenttop.Controls.Add(lit1);

			TextBox mailserver = new TextBox();
			mailserver.ID = "mailserver";
			mailserver.Width = 200;
			mailserver.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
			mailserver.Text = server;
			panadmincontenttop.Controls.Add(mailserver);

			TextBox smtpport = new TextBox();
			smtpport.ID = "smtpport";
			smtpport.Width = 200;
			smtpport.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
			smtpport.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
			// A port of zero or less, including the default when no row was found, shows an empty
			// box rather than 0. A stored 25, for example, shows as 25.
			if(servport>0)
				smtpport.Text = Convert.ToString(servport);
			else
				smtpport.Text = "";
			panadmincontenttop.Controls.Add(smtpport);

			Literal lit22 = new Literal();
			lit22.Text = "<br /><br />";
			panadmincontenttop.Controls.Add(lit22);

			Label lab65 = new Label();
			lab65.Text = get_tekst(251);
			lab65.ID = "lab65";
			lab65.Style.Add(HtmlTextWriterStyle.MarginTop, "20px");
			panadmincontenttop.Controls.Add(lab65);

			Literal lit3 = new Literal();
			lit3.Text = "<br />";
			panadmincontenttop.Controls.Add(lit3);

			TextBox fromaddress = new TextBox();
			fromaddress.ID = "orgadr";
			fromaddress.Width = 200;
			fromaddress.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
			fromaddress.Text = from;
			panadmincontenttop.Controls.Add(fromaddress);

		
			CheckBox chkssl = new CheckBox();
			chkssl.Text = get_tekst(252);
			chkssl.Style.Add(HtmlTextWriterStyle.MarginLeft, "28px");
			chkssl.ID = "usessl";
			// authorisation holds two flags: 1 sets SSL and 2 sets authentication. So 3 checks
			// both this box and the authentication box below, 2 checks only authentication, and 0
			// checks neither.
			if (authorisation == 1 || authorisation == 3)
			{
				chkssl.Checked = true;
			}
			else
			{
				chkssl.Checked = false;
			}
			panadmincontenttop.Controls.Add(chkssl);


			Literal lit23 = new Literal();
			lit23.Text = "<br /><br />";
			panadmincontenttop.Controls.Add(lit23);

			CheckBox chkauth = new CheckBox();
			chkauth.Text = get_tekst(253);
			chkauth.ID ="enableauth";
			chkauth.AutoPostBack = false;
			// A change to this box runs the client-side autchange function with no postback. The
			// server sees the box state only on the next postback.
			chkauth.Attributes.Add("onchange", String.Format("return autchange();"));
			if (authorisation == 2 || authorisation == 3)
			{
				chkauth.Checked = true;
			}
			else
			{
				chkauth.Checked = false;
			}
			panadmincontenttop.Controls.Add(chkauth);

			Literal lit4 = new Literal();
			lit4.Text = "<br /><br>";
			panadmincontenttop.Controls.Add(lit4);

			Label lab66 = new Label();
			lab66.Text = get_tekst(254);
			lab66.ID = "lab66";
			lab66.Width = 150;
			lab66.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
			panadmincontenttop.Controls.Add(lab66);


			TextBox txtusername = new TextBox();
			txtusername.ID = "smtpusername";
			txtusername.Width = 200;
			txtusername.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
			txtusername.Text = username;
			// The user name box starts enabled only when the authentication flag (2 or 3) is set.
			// Browsers do not post the value of a disabled input.
			if (authorisation == 2 || authorisation == 3)
			{
				txtusername.Enabled = true;
			}
			else
			{
				txtusername.Enabled = false;
			}
			panadmincontenttop.Controls.Add(txtusername);

			Literal lit5 = new Literal();
			lit5.Text = "<br />";
			panadmincontenttop.Controls.Add(lit5);


			Label lab67 = new Label();
			lab67.Text = get_tekst(255);
			lab67.ID = "lab67";
			lab67.Width = 150;
			lab67.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
			panadmincontenttop.Controls.Add(lab67);



			TextBox txtpassword = new TextBox();
			txtpassword.ID = "smtppassword";
			txtpassword.Width = 200;
			txtpassword.TextMode = TextBoxMode.Password;
			txtpassword.CssClass = "smtppassword";
			txtpassword.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");

			// The password box follows the same rule as the user name box: it is enabled only for
			// authorisation 2 or 3.
			if (authorisation == 2 || authorisation == 3)
			{
				txtpassword.Enabled = true;
			}
			else
			{
				txtpassword.Enabled = false;
			}

			panadmincontenttop.Controls.Add(txtpassword);

			Literal lit6 = new Literal();
			lit6.Text = "<br />";
			panadmincontenttop.Controls.Add(lit6);

			Button cmd = new Button();
			cmd.Text = get_tekst(256);
			cmd.ID = "savesmtp";
			cmd.Style.Add("float", "right");
			// The button is created dynamically, so Web Forms can raise its Click event on
			// postback only if this control, with this same ID, is recreated before events are
			// processed.
			cmd.Click += new System.EventHandler(Adminsmtptsave_Click1);
			cmd.CssClass = "navbuttons";
			panadmincontenttop.Controls.Add(cmd);


		}
		catch (Exception ex)
		{
			// The message is shown on the page, and then the query text and progress marker are
			// logged. Controls added before the failure remain in the panel, so the form can
			// render partly.
			create_adminerrormessage(ex.Message);
			VGglobal.global_log_to_file("admin", sqlquery, 45, 0);
			VGglobal.global_log_to_file("admin", String.Format("On pos {0} message {1} ", pos, ex.Message), 44);
		}

	}

	/// <summary>
	/// Builds the directory lookup form from the svg_ta_globalsettings rows whose names begin with
	/// ldap, where each setting is a separate name/value row. The save button is wired to
	/// Adminldapsave_Click1.
	/// </summary>
	private void create_admin_ldap(Panel panadmincontenttop)
	{
		String connectionstring;
		String sqlquery = String.Empty; ;
		int servport = 0;
		int authorisation = 0;
		String username = String.Empty;
		String password = String.Empty;
		String search = String.Empty;
		String server = String.Empty;
		bool enablesldap = false;

		// Progress marker for the log. It is 1000 for the query, 1010 per row, 1020 and then 102
		// to 105 and 1030 through the password decryption, and 200 once controls are being built.
		int pos = 100;
		try
		{
			connectionstring = VGglobal.get_registry_generalconnectionstring("admin");
			using (SqlConnection sqlConnection = new SqlConnection(connectionstring))
			{
				sqlConnection.Open();
				pos = 1000;
				// LIKE 'ldap%' matches every setting name that starts with ldap. Matching names
				// that the switch below does not handle are read and ignored.
				sqlquery = String.Format("select [settingname], [settingvalue], [settingbinvalue] from svg_ta_globalsettings where settingname like 'ldap%'");
				using (SqlCommand cmb = new SqlCommand(sqlquery, sqlConnection))
				{
					cmb.CommandType = CommandType.Text;
					SqlDataReader dr = cmb.ExecuteReader();
					if (dr.Read())
					{
						// The first Read is done by the if, so the do-while handles that row
						// before calling Read again. Rows may arrive in any order, and a repeated
						// setting name overwrites the value read earlier.
						do
						{ 
							if (!dr.IsDBNull(0))
							{
								pos = 1010;
								VGglobal.global_log_to_file("admin", String.Format("Before looking to {0}.", dr.GetString(0)), 55, 4);
								switch (dr.GetString(0) )
								{
									case "ldapserver":
										if (!dr.IsDBNull(1))
											server = dr.GetString(1);
										break;
									case "ldapport":
										if (!dr.IsDBNull(1))
											try
											{
												// A non-numeric or out-of-range value makes
												// Convert.ToInt32 throw, and the catch sets the port
												// to 0, which later shows as an empty box. For
												// example, "389" becomes 389, while "abc" becomes 0.
												servport = Convert.ToInt32(dr.GetString(1));
											}
											catch (Exception)
											{
												servport = 0;
											}
										break;
									case "ldapauthorisation":
										if (!dr.IsDBNull(1))
										{
											VGglobal.global_log_to_file("admin", String.Format("Authorisation ldap = {0}", dr.GetString(1)),444, 4);
											try
											{
												// An unparsable authorisation becomes 0, which
												// clears both flags, so the SSL and authentication
												// boxes render unchecked.
												authorisation = Convert.ToInt32(dr.GetString(1));
											}
											catch (Exception)
											{
												authorisation = 0;
											}
										}
										break;
									case "ldapsearchstring":
										if (!dr.IsDBNull(1))
											search = dr.GetString(1);
										break;
									case "ldapusername":
										if (!dr.IsDBNull(1))
											username = dr.GetString(1);
										break;
									case "ldappassword":
										// The password is the only setting read from the binary
										// column settingbinvalue at index 2. Its text column is
										// not consulted.
										if (!dr.IsDBNull(2))
										{

											pos = 1020;
											byte[] clear = new byte[dr.GetBytes(2, 0, null, 0, 0)];
											pos = 102;
											dr.GetBytes(2, 0, clear, 0, clear.Length);
											pos = 103;
											// Decrypts with VGglobal.ldap_entropy at LocalMachine
											// scope. A failure here jumps to the catch before any
											// control has been built, so the whole form is
											// replaced by the error message.
											clear = ProtectedData.Unprotect(clear, VGglobal.ldap_entropy, DataProtectionScope.LocalMachine);
											pos = 104;
											password = Encoding.UTF8.GetString(clear);
											pos = 105;
											password = password.Trim();

											pos = 1030;

										}
										break;
									case "ldapenableldap":
										// Only the exact text "1" enables directory lookup. A null
										// or any other value leaves enablesldap false, and every
										// directory input below then renders disabled.
										if (!dr.IsDBNull(1) && dr.GetString(1) == "1")
											enablesldap = true;
										break;
								}
							}
						}while(dr.Read());
						dr.Close();
					}

				}
				// A box ticked on the client (ldapenablechange enables the fields there) counts too:
				// a check box rebuilt disabled drops its posted tick on the save. When the form was
				// posted with LDAP on, the filter and authentication boxes are read from the post too.
				bool ldapposted = Request.Form["ldapenableldap"] != null;
				if (ldapposted)
					enablesldap = true;
				// The password is never written to the log; a fixed mask is logged in its place.
				VGglobal.global_log_to_file("admin", String.Format("Collecting LDAP  {0} {1} {2} {3} {4}", server,servport, authorisation, username, "********"), 9923, 4);
				pos = 200;
				Label lab701 = new Label();
				lab701.Text = String.Format("<h1>{0}</h1>", get_tekst(327));
				lab701.ID = "701";
				panadmincontenttop.Controls.Add(lab701);

				Literal lit = new Literal();
				lit.Text = "<br /><br />";
				panadmincontenttop.Controls.Add(lit);

				Label lab702 = new Label();
				lab702.Text = get_tekst(340);
				lab702.ID = "lab702";
				panadmincontenttop.Controls.Add(lab702);

				Literal lit2 = new Literal();
				lit2.Text = "<br />";
				panadmincontenttop.Controls.Add(lit2);
				add_breaks(panadmincontenttop, 2);

				CheckBox chkenableldap = new CheckBox();
				chkenableldap.Text = get_tekst(417);
				chkenableldap.ID = "ldapenableldap";
				chkenableldap.AutoPostBack = false;
				chkenableldap.Attributes.Add("onchange", String.Format("return ldapenablechange();"));
				// enablesldap acts as the master switch: the server, port, filter, SSL and
				// authentication controls below are all enabled only when it is true.
				if (enablesldap)
				{
					chkenableldap.Checked = true;
				}
				else
				{
					chkenableldap.Checked = false;
				}
				panadmincontenttop.Controls.Add(chkenableldap);
				add_breaks(panadmincontenttop, 2);

				Label lab63 = new Label();
				lab63.Text = get_tekst(341);
				lab63.Width = 200;
				lab63.ID = "lab63";
				lab63.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
				panadmincontenttop.Controls.Add(lab63);

				Label lab64 = new Label();
				lab64.Text = get_tekst(342);
				lab64.ID = "lab64";
				lab64.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
				lab64.Style.Add(HtmlTextWriterStyle.MarginLeft, "36px");
				panadmincontenttop.Controls.Add(lab64);

				Literal lit1 = new Literal();
				lit1.Text = "<br />";
				panadmincontenttop.Controls.Add(lit1);

				TextBox ldapserver = new TextBox();
				ldapserver.ID = "ldapserver";
				ldapserver.Width = 200;
				ldapserver.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
				ldapserver.Text = server;
				if (enablesldap)
				{
					ldapserver.Enabled = true;
				}
				else
				{
					ldapserver.Enabled = false;
				}
				panadmincontenttop.Controls.Add(ldapserver);


				TextBox ldapport = new TextBox();
				ldapport.ID = "ldapport";
				ldapport.Width = 200;
				ldapport.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
				ldapport.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
				if (servport > 0)
					ldapport.Text = Convert.ToString(servport);
				else
					ldapport.Text = "";
				if (enablesldap)
				{
					ldapport.Enabled = true;
				}
				else
				{
					ldapport.Enabled = false;
				}
				panadmincontenttop.Controls.Add(ldapport);

				add_breaks(panadmincontenttop, 2);
				CheckBox chkanothernode = new CheckBox();
				chkanothernode.Text = get_tekst(424);
				chkanothernode.ID = "ldapanothernode";
				chkanothernode.AutoPostBack = false;
				chkanothernode.Attributes.Add("onchange", String.Format("return ldapnodechange();"));
				// An empty filter or the default filter (searchNumber={0}) counts as not
				// customised. Any other stored filter checks this box.
				if (search != String.Empty && search != "(searchNumber={0})")
				{
					chkanothernode.Checked = true;
				}
				else
				{
					chkanothernode.Checked = false;
				}
				if (ldapposted)
					chkanothernode.Checked = Request.Form["ldapanothernode"] != null;
				if (enablesldap)
				{
					chkanothernode.Enabled = true;
				}
				else
				{
					chkanothernode.Enabled = false;
				}
				panadmincontenttop.Controls.Add(chkanothernode);

				TextBox servicesearch = new TextBox();
				servicesearch.ID = "ldapnode";
				servicesearch.Width = 200;
				servicesearch.Style.Add(HtmlTextWriterStyle.MarginBottom, "0px");
				servicesearch.Style.Add(HtmlTextWriterStyle.MarginLeft, "32px");
				// An empty stored filter shows the default filter text, so this box is never
				// rendered blank.
				if (search != String.Empty )
					servicesearch.Text = search;
				else
					servicesearch.Text = "(searchNumber={0})";
				// The box is editable only when lookup is enabled and a custom filter is stored.
				// With lookup enabled and an empty stored value, it shows the default text,
				// disabled, beside an unchecked box.
				if (enablesldap && search != String.Empty && search != "(searchNumber={0})")
				{
					servicesearch.Enabled = true;
				}
				else
				{
					servicesearch.Enabled = false;
				}
				panadmincontenttop.Controls.Add(servicesearch);

				Literal lit22 = new Literal();
				lit22.Text = "<br />";
				panadmincontenttop.Controls.Add(lit22);

				CheckBox chkssl = new CheckBox();
				chkssl.Text = get_tekst(343);
				chkssl.ID = "ldapusessl";
				if (authorisation == 1 || authorisation == 3)
				{
					chkssl.Checked = true;
				}
				else
				{
					chkssl.Checked = false;
				}
				if (enablesldap)
				{
					chkssl.Enabled = true;
				}
				else
				{
					chkssl.Enabled = false;
				}
				// The SSL box still gets its checked and enabled state from the flags. It is
				// hidden with display:none, so it is rendered into the page but not visible.
				chkssl.Style.Add("display", "none");
				panadmincontenttop.Controls.Add(chkssl);


				Literal lit23 = new Literal();
				lit23.Text = "<br /><br />";
				panadmincontenttop.Controls.Add(lit23);

				CheckBox chkauth = new CheckBox();
				chkauth.Text = get_tekst(344);
				chkauth.ID = "ldapenableauth";
				chkauth.AutoPostBack = false;
				chkauth.Attributes.Add("onchange", String.Format("return ldapautchange();"));
				if (authorisation == 2 || authorisation == 3)
				{
					chkauth.Checked = true;
				}
				else
				{
					chkauth.Checked = false;
				}
				if (ldapposted)
					chkauth.Checked = Request.Form["ldapenableauth"] != null;
				if (enablesldap)
				{
					chkauth.Enabled = true;
				}
				else
				{
					chkauth.Enabled = false;
				}
				panadmincontenttop.Controls.Add(chkauth);

				Literal lit4 = new Literal();
				lit4.Text = "<br /><br>";
				panadmincontenttop.Controls.Add(lit4);

				Label lab66 = new Label();
				lab66.Text = get_tekst(345);
				lab66.ID = "lab66";
				lab66.Width = 150;
				lab66.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
				panadmincontenttop.Controls.Add(lab66);


				TextBox txtusername = new TextBox();
				txtusername.ID = "ldapusername";
				txtusername.Width = 200;
				txtusername.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
				txtusername.Text = username;
				// Both conditions are needed here. For example, authorisation 2 with lookup
				// disabled gives a disabled box, and authorisation 2 with lookup enabled gives an
				// editable one.
				if ((authorisation == 2 || authorisation == 3) && enablesldap)
					txtusername.Enabled = true;
				else
					txtusername.Enabled = false;

				panadmincontenttop.Controls.Add(txtusername);

				Literal lit5 = new Literal();
				lit5.Text = "<br />";
				panadmincontenttop.Controls.Add(lit5);


				Label lab67 = new Label();
				lab67.Text = get_tekst(346);
				lab67.ID = "lab67";
				lab67.Width = 150;
				lab67.Style.Add(HtmlTextWriterStyle.MarginTop, "0px");
				panadmincontenttop.Controls.Add(lab67);



				TextBox txtpassword = new TextBox();
				txtpassword.ID = "ldappassword";
				txtpassword.Width = 200;
				txtpassword.TextMode = TextBoxMode.Password;
				txtpassword.CssClass = "ldappassword";
				txtpassword.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");

				if ((authorisation == 2 || authorisation == 3) && enablesldap)
					txtpassword.Enabled = true;
				else
					txtpassword.Enabled = false;

				txtpassword.Text = password;

				panadmincontenttop.Controls.Add(txtpassword);

				Literal lit6 = new Literal();
				lit6.Text = "<br />";
				panadmincontenttop.Controls.Add(lit6);

				Button cmd = new Button();
				cmd.Text = get_tekst(256);
				cmd.ID = "saveldap";
				cmd.Style.Add("float", "right");
				// As with the SMTP form, the Click event only fires if this button is recreated
				// with the ID saveldap on postback.
				cmd.Click += new System.EventHandler(Adminldapsave_Click1);
				cmd.CssClass = "navbuttons";
				panadmincontenttop.Controls.Add(cmd);
			}
		}
		catch (Exception ex)
		{
			// The catch covers query, parsing, decryption and control-building failures alike. The
			// log entry names this method so it can be told apart from the SMTP form's entry.
			create_adminerrormessage(ex.Message);
			VGglobal.global_log_to_file("admin", sqlquery, 45, 0);
			VGglobal.global_log_to_file("admin", String.Format("Create_admin_ldap  pos {0} message {1} ", pos, ex.Message), 44);
		}

	}
}	
