/*
 * Holds a record struct with an integer id and four string columns, plus a drop-down list whose
 * selection is never taken from posted form data.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;

public partial class adminvg : System.Web.UI.Page
{
    /// <summary>
    /// One record: recordid with four string column values.
    /// </summary>
    public struct datacolsel
    {
        public int recordid;
        public string column1;
        public string column2;
        public string column3;
        public string column4;

    }
}

public class myDropdown : DropDownList
{
    protected override bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
    {
        // Skips the base call, so the posted selection is not applied and no change event is
        // raised; the selection stays as restored from view state.
        return false;
    }
}
