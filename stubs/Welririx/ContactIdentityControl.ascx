<%@ Control language="c#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<%-- Stand-in view of the contact identity control: a contact's identity key or last name. --%>
<wx:EditBox id="ebContactIdentity" runat="server" LabelText="Identity key or last name" />
