// Stand-in for the Welririx web controls (Welririx.UI.Web.Controls): plain System.Web controls
// that hold a value, a Bind path and the names of the applet methods they raise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Controls
{
	#region Pages
	/// <summary>
	/// A window's page; commands sent to it act on the window that shows it.
	/// </summary>
	public class Page : System.Web.UI.Page
	{
		/// <summary>
		/// The window that shows this page, set by the host.
		/// </summary>
		public Window Window { get; set; }

		public Result AddCommand(Command p_objCommand)
		{
			return p_objCommand.Execute(Window);
		}
	}

	public class InfoViewerPage : Page
	{
	}
	#endregion

	#region Value controls
	/// <summary>
	/// A control with a value that can be bound to a component property and required.
	/// </summary>
	public abstract class BoundControl : WebControl
	{
		public string Bind { get; set; }
		public bool Required { get; set; }
		public string ValidationMessage { get; set; }

		/// <summary>
		/// The control's value, typed by the kind of control.
		/// </summary>
		public abstract object Value { get; set; }

		/// <summary>
		/// Sets the value from text a user typed.
		/// </summary>
		public virtual void SetText(string p_sText)
		{
			Value = p_sText;
		}
	}

	public class EditBox : BoundControl
	{
		public enum TextFormats
		{
			General,
			MaskedEdit,
			Date,
			Currency
		}

		private object m_Value = "";
		private TextFormats m_Format = TextFormats.General;

		public string LabelText { get; set; }

		public TextFormats Format
		{
			get { return m_Format; }
			set { m_Format = value; m_Value = ToValue(Converter.CastToString(m_Value), value); }
		}

		public string Text
		{
			get { return Converter.CastToString(Value); }
			set { SetText(value); }
		}

		public override object Value
		{
			get { return m_Value; }
			set { m_Value = (value is string) ? ToValue((string)value, m_Format) : (value ?? (m_Format == TextFormats.Date ? (object)NullDefault.DateTimeDefault : "")); }
		}

		public override void SetText(string p_sText)
		{
			m_Value = ToValue(p_sText, m_Format);
		}

		/// <summary>
		/// Types text by format: Date gives a DateTime (NullDefault.DateTimeDefault when empty),
		/// Currency a decimal, others the text.
		/// </summary>
		public static object ToValue(string p_sText, TextFormats p_eFormat)
		{
			p_sText = p_sText ?? "";
			if (p_eFormat == TextFormats.Date)
			{
				DateTime dtValue;
				return DateTime.TryParse(p_sText, CultureInfo.CurrentCulture, DateTimeStyles.None, out dtValue) ? dtValue : NullDefault.DateTimeDefault;
			}
			if (p_eFormat == TextFormats.Currency)
			{
				return Converter.ConvertToDecimal(p_sText.Replace(NumberFormatInfo.CurrentInfo.CurrencySymbol, ""));
			}
			return p_sText;
		}
	}

	public class CheckBox : BoundControl
	{
		public bool Checked { get; set; }

		public override object Value
		{
			get { return Checked; }
			set { Checked = Convert.ToBoolean(value); }
		}

		public override void SetText(string p_sText)
		{
			Checked = p_sText != null && (p_sText.Equals("true", StringComparison.OrdinalIgnoreCase) || p_sText == "1" || p_sText.Equals("on", StringComparison.OrdinalIgnoreCase));
		}
	}

	/// <summary>
	/// A check box that unchecks the others of its group when checked.
	/// </summary>
	public class RadioButton : CheckBox
	{
		public string GroupName { get; set; }
	}

	public class DropDownItem : Control
	{
		public DropDownItem()
		{
		}

		public DropDownItem(string p_sText, string p_sValue, string p_sToolTip)
		{
			Text = p_sText;
			Value = p_sValue;
		}

		public string Text { get; set; }
		public string Value { get; set; }
	}

	public class DropDownBox : BoundControl
	{
		private readonly List<DropDownItem> m_Items = new List<DropDownItem>();

		public List<DropDownItem> Items
		{
			get { return m_Items; }
		}

		private string m_SelectedValue;

		/// <summary>
		/// The selected option's value; with none selected, the first option's, as ASP.NET's
		/// drop-down list gives.
		/// </summary>
		public string SelectedValue
		{
			get { return m_SelectedValue ?? (m_Items.Count > 0 ? m_Items[0].Value : ""); }
			set { m_SelectedValue = value; }
		}

		public override object Value
		{
			get { return SelectedValue; }
			set { SelectedValue = Converter.CastToString(value); }
		}
	}
	#endregion

	#region Plain controls
	public class Label : WebControl
	{
		public string Text { get; set; }
	}

	public class Button : WebControl
	{
		public string Text { get; set; }
	}

	public class NavigationBar : WebControl
	{
	}

	public class GroupArea : WebControl
	{
		public string Caption { get; set; }
	}

	public class ColorGroupArea : GroupArea
	{
	}

	/// <summary>
	/// Hosts a user control; the controls inside take its ID as a prefix of their names.
	/// </summary>
	public class UserControlContainer : WebControl
	{
		public string Bind { get; set; }
		public string Moniker { get; set; }
	}

	public class SearchGridLayout : WebControl
	{
	}

	/// <summary>
	/// A line of text made from the texts of the labels it holds.
	/// </summary>
	public class TextTemplate : WebControl
	{
		public string Format { get; set; }
	}

	public enum DataType
	{
		Entity,
		CodeValue,
		DateTime,
		Currency,
		Flag,
		PaymentArrangementStatus
	}

	public enum GridColumnSortMethod
	{
		None,
		NotSortable
	}

	public class MenuCommand
	{
		public MenuCommand(string p_sText, string p_sHandler)
		{
			Text = p_sText;
			Handler = p_sHandler;
		}

		public string Text { get; private set; }
		public string Handler { get; private set; }
	}

	public class MenuCommandCollection : List<MenuCommand>
	{
	}

	/// <summary>
	/// Adds text templates and labels to a parent control at run time.
	/// </summary>
	public class DynamicGUI
	{
		private readonly Control m_Root;
		private Control m_Parent;

		public DynamicGUI(Control p_objParent)
		{
			m_Root = p_objParent;
			m_Parent = p_objParent;
		}

		public Result AddTextTemplate(string p_sID, string p_sFormat, int p_iWidth, bool p_bVisible)
		{
			TextTemplate objTemplate = new TextTemplate();
			objTemplate.ID = p_sID;
			objTemplate.Format = p_sFormat;
			objTemplate.Width = Unit.Pixel(p_iWidth);
			objTemplate.Visible = p_bVisible;
			m_Parent.Controls.Add(objTemplate);
			return Result.Success;
		}

		public void SetParent(string p_sID)
		{
			m_Parent = (m_Root.ID == p_sID) ? m_Root : (Window.Find(m_Root, p_sID) ?? m_Root);
		}

		public Result AddLabel(string p_sID, string p_sText)
		{
			return AddLabel(p_sID, p_sText, "", true);
		}

		/// <summary>
		/// Adds a label that raises p_sOnClick when clicked; the flag is a display option of the
		/// real control that this stand-in does not draw (a link label is shown and clickable).
		/// </summary>
		public Result AddLabel(string p_sID, string p_sText, string p_sOnClick, bool p_bOption)
		{
			Label objLabel = new Label();
			objLabel.ID = p_sID;
			objLabel.Text = p_sText;
			if (!String.IsNullOrEmpty(p_sOnClick))
			{
				objLabel.Attributes["OnClick"] = p_sOnClick;
			}
			m_Parent.Controls.Add(objLabel);
			return Result.Success;
		}
	}
	#endregion
}
