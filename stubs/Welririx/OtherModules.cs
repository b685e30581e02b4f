// Stand-in for screens of other Welririx modules that src opens: the contact identity control
// (Welririx.Resources), the service request type lookup (Welririx.CRM), the account information
// viewer and the employee search (Welririx.Billing). Each shows its records in a small view.
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Resources
{
	public class ContactIdentityControlApplet : VisualApplet
	{
	}
}
