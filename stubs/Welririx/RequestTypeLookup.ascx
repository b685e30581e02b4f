<%@ Control language="c#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<%-- Stand-in view of the service request type lookup. --%>
<wx:Grid id="gdRequestType" runat="server" KeyColumn="gcRequestType" />
<wx:Button id="btnRequestTypeSelect" runat="server" Text="Select" OnClick="OnRequestTypeSelect" />
<wx:Button id="btnRequestTypeCancel" runat="server" Text="Cancel" OnClick="OnSearchCancel" />
