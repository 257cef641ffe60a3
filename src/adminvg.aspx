<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="adminvg.aspx.cs" Inherits="adminvg" %>

<!DOCTYPE html>

<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>Swyx VisualGroups</title>
    <link id="cssStyle" runat="server" rel="stylesheet" type="text/css" />
    <script src="scripts/adminvg.js" type="text/javascript"></script>
</head>
<body id="bodyid" runat="server">
    <form id="form1" runat="server">
 
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
            <div class="firstbar">
    <img src="images\SwyxPlus VisualGroups  Schriftzug 1000x148 weiss.png" class="imagelogo"/>
        <div class="flagdiv">
             <asp:ImageButton ID="warningsign" runat="server" AlternateText="!" class="warningflag" ImageUrl="images/warning.png" OnClientClick="return warningclient();" OnKeyPress="IgnoreEnterKey();" OnClick="Warning_Click" />
     <asp:ImageButton ID="englishflag" runat="server" AlternateText="English" class="englishflag" ImageUrl="images/english_unselected.png" OnKeyPress="IgnoreEnterKey();" OnClick="English_Click" />
         <asp:ImageButton ID="germanflag" runat="server" AlternateText="German" class="germanflag" ImageUrl="images/german_unselected.png" OnKeyPress="IgnoreEnterKey();" OnClick="German_Click" />
            <asp:ImageButton ID="logoff" runat="server" AlternateText="Logoff" class="logoff" ImageUrl="images/sign-out.png" OnKeyPress="IgnoreEnterKey();" OnClick="Logoff_Click" />
             </div>
    </div>

            <asp:Timer ID="Timer1" runat="server" Interval="5000" OnTick="UpdateTimer_Tick" />
            
             <asp:TextBox ID="HiddenFieldfunction" runat="server" Style="display:none;" AutoPostBack="false" />
          
              <asp:TextBox ID="hiddenrecordid" runat="server" Style="display:none;" AutoPostBack="false" />

             <asp:TextBox ID="hiddendeleterecordid" runat="server" Style="display:none;" AutoPostBack="false" />

            <asp:TextBox ID="hiddenrecordsubid" runat="server" Style="display:none;" AutoPostBack="false" />

            <asp:TextBox ID="hiddendelete" runat="server" Style="display:none;" AutoPostBack="false" />
            
             <asp:TextBox ID="Hiddenblock" runat="server" AutoPostBack="true" Style="display:none;" OnTextChanged="onblock" />
            
             <asp:TextBox ID="HiddenCheckfunction" runat="server" Style="display:none;" AutoPostBack="true" OnTextChanged="loginfunc" />
  
             <asp:TextBox ID="HiddenAdminSort0" runat="server" Style="display:none;" AutoPostBack="false" />
   
             <asp:TextBox ID="HiddenDoubleSort0" runat="server" Style="display:none;" AutoPostBack="false" />
   
             <asp:TextBox ID="HiddenDoubleSort1" runat="server" Style="display:none;" AutoPostBack="false" />

             <asp:Button ID="CancelRef" runat="server" Style="display:none;" OnClick="CancelRef_Click" />
            
            </ContentTemplate>
        </asp:UpdatePanel>
        
    
    </form>
</body>
</html>
