/*
 * Fields for the server controls declared in adminvg.aspx. hiddenrecordsubid is declared in
 * adminvg.doublepanel.cs and therefore not repeated here.
 */
public partial class adminvg
{
    protected global::System.Web.UI.HtmlControls.HtmlLink cssStyle;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl bodyid;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.UpdatePanel UpdatePanel1;
    protected global::System.Web.UI.WebControls.ImageButton warningsign;
    protected global::System.Web.UI.WebControls.ImageButton englishflag;
    protected global::System.Web.UI.WebControls.ImageButton germanflag;
    protected global::System.Web.UI.WebControls.ImageButton logoff;
    protected global::System.Web.UI.Timer Timer1;
    protected global::System.Web.UI.WebControls.TextBox HiddenFieldfunction;
    protected global::System.Web.UI.WebControls.TextBox hiddenrecordid;
    protected global::System.Web.UI.WebControls.TextBox hiddendeleterecordid;
    protected global::System.Web.UI.WebControls.TextBox hiddendelete;
    protected global::System.Web.UI.WebControls.TextBox Hiddenblock;
    protected global::System.Web.UI.WebControls.TextBox HiddenCheckfunction;
    protected global::System.Web.UI.WebControls.TextBox HiddenAdminSort0;
    protected global::System.Web.UI.WebControls.TextBox HiddenDoubleSort0;
    protected global::System.Web.UI.WebControls.TextBox HiddenDoubleSort1;
    protected global::System.Web.UI.WebControls.Button CancelRef;
}
