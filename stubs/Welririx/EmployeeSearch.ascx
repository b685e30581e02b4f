<%@ Control language="c#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<%-- Stand-in view of the employee search. --%>
<wx:Grid id="gdEmployee" runat="server" KeyColumn="gcEmployeeID" />
<wx:Button id="btnEmployeeSelect" runat="server" Text="Select" OnClick="OnSearchSelect" />
<wx:Button id="btnEmployeeCancel" runat="server" Text="Cancel" OnClick="OnSearchCancel" />
