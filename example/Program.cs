// The start: plays the host's part on the console. It loads a data file, logs a user in, reads
// typed commands from standard input and, after each one, prints the open window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing.Example
{
	public static class Program
	{
		private const string m_HELP = @"Commands:
  open <moniker> [args]          open an applet (args: numbers, true, false, null or text; ""12"" is text)
  set <control> <value>          type a value (a check box takes true/false)
  click <control>                click a button or link, or raise a box's popup
  select|unselect <grid> <keys>  select or unselect grid rows by key
  add <grid> col=value ...       add a row to an editable grid
  edit <grid> <key> col=value .. edit a row
  delete <grid> <key>            delete a row
  popup <grid> <key|new> <col>   start editing a row and raise a column's popup
  answer <button>                answer the message box (Yes, No, Cancel, OK)
  close                          close the top window
  todo <moniker>                 open a to-do list; action <command> runs one of its commands
  task <moniker> [file]          open a scheduled task's configuration (stored XML in a file)
  condition                      ask the open task for its condition
  show | help | quit";

		public static int Main(string[] p_arrArgs)
		{
			// The culture is fixed so that dates and numbers read and printed through the current
			// culture (Binder.ConvertTo parses typed dates with it, and Text prints short dates)
			// behave the same on every machine, month first.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
			string sFolder = AppDomain.CurrentDomain.BaseDirectory;
			// The first argument is the data file, by default Data.xml beside the program; the
			// second is the user ID to log in as, with a built-in default.
			string sData = p_arrArgs.Length > 0 ? p_arrArgs[0] : Path.Combine(sFolder, "Data.xml");
			string sUser = p_arrArgs.Length > 1 ? p_arrArgs[1] : "JSMITH";
			Host objHost = new Host(sData, sUser, sFolder);
			Console.WriteLine("Logged in as " + objHost.User.Employee.Name + ". Type help for the commands.");
			string sLine;
			// The loop ends at end of input or at quit, and Main then always returns 0, even when
			// some commands failed.
			while ((sLine = Console.ReadLine()) != null)
			{
				// Words are split on spaces only, so a value with spaces is kept only where Run
				// reads it from the rest of the line (set, action).
				string[] arrWords = sLine.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				// Blank lines and lines starting with # are skipped without an echo, so a script
				// fed on standard input can carry its own remarks.
				if (arrWords.Length == 0 || arrWords[0].StartsWith("#")) continue;
				Console.WriteLine("> " + sLine.Trim());
				if (arrWords[0] == "quit") break;
				// Any exception, such as a missing argument or an unknown control, is printed as
				// one error line and the loop goes on; Print is skipped in that case.
				try
				{
					Run(objHost, arrWords[0], arrWords.Skip(1).ToArray(), sLine.Trim());
				}
				catch (Exception objException)
				{
					Console.WriteLine("error: " + objException.Message);
				}
			}
			return 0;
		}

		private static void Run(Host p_objHost, string p_sCommand, string[] p_arrArgs, string p_sLine)
		{
			// The line without its command word; for "set Note paid in full" this is "Note paid in
			// full", and set then cuts off the control name to get "paid in full".
			string sRest = p_sLine.Substring(p_sCommand.Length).Trim();
			switch (p_sCommand)
			{
				case "open": p_objHost.Open(Moniker(p_arrArgs[0]), p_arrArgs.Skip(1).Select(Argument).ToArray()); break;
				case "set": p_objHost.SetValue(p_arrArgs[0], sRest.Substring(p_arrArgs[0].Length).Trim()); break;
				case "click": p_objHost.Click(p_arrArgs[0]); break;
				case "select": p_objHost.Select(p_arrArgs[0], true, p_arrArgs.Skip(1).ToArray()); break;
				case "unselect": p_objHost.Select(p_arrArgs[0], false, p_arrArgs.Skip(1).ToArray()); break;
				case "add": p_objHost.ChangeRow(p_arrArgs[0], "add", null, Pairs(p_arrArgs.Skip(1))); break;
				case "edit": p_objHost.ChangeRow(p_arrArgs[0], "edit", p_arrArgs[1], Pairs(p_arrArgs.Skip(2))); break;
				case "delete": p_objHost.ChangeRow(p_arrArgs[0], "delete", p_arrArgs[1], new Dictionary<string, string>()); break;
				// The word "new" stands for a null key, which means a row not yet in the grid.
				case "popup": p_objHost.CellPopup(p_arrArgs[0], p_arrArgs[1] == "new" ? null : p_arrArgs[1], p_arrArgs[2]); break;
				case "answer": p_objHost.Answer(p_arrArgs[0]); break;
				case "close": p_objHost.Close(); break;
				case "todo": p_objHost.OpenToDoList(Moniker(p_arrArgs[0])); break;
				case "action": p_objHost.ToDoAction(sRest); break;
				// Without a file the task opens with an empty configuration string.
				case "task": p_objHost.OpenTask(Moniker(p_arrArgs[0]), p_arrArgs.Length > 1 ? File.ReadAllText(p_arrArgs[1]) : ""); break;
				case "condition":
					string sConfig;
					// The configuration is printed only when the call succeeds.
					if (p_objHost.TaskCondition(out sConfig).IsSuccess) Console.WriteLine("condition:" + Environment.NewLine + sConfig);
					break;
				// help and unknown commands return before Print, so the window is not shown again;
				// show does nothing itself and only reaches Print.
				case "help": Console.WriteLine(m_HELP); return;
				case "show": break;
				default: Console.WriteLine("Unknown command; type help."); return;
			}
			Print(p_objHost);
		}

		/// <summary>
		/// A name with no dot gets the billing namespace in front, so PaymentArrangement becomes
		/// Welririx.Billing.PaymentArrangement; a name with a dot is used as it stands.
		/// </summary>
		private static string Moniker(string p_sName)
		{
			return p_sName.Contains(".") ? p_sName : "Welririx.Billing." + p_sName;
		}

		/// <summary>
		/// The checks run in order: quoted text first, so "12" in quotes stays the text 12, then a
		/// whole number (12 gives int 12, but 12.5 stays text), then true or false, then null. The
		/// length check keeps a lone quote mark from being cut to a negative length.
		/// </summary>
		private static object Argument(string p_sText)
		{
			int iValue;
			if (p_sText.Length > 1 && p_sText.StartsWith("\"") && p_sText.EndsWith("\"")) return p_sText.Substring(1, p_sText.Length - 2);
			if (Int32.TryParse(p_sText, out iValue)) return iValue;
			if (p_sText == "true" || p_sText == "false") return p_sText == "true";
			return p_sText == "null" ? null : p_sText;
		}

		private static Dictionary<string, string> Pairs(IEnumerable<string> p_lstWords)
		{
			// Each word is split at its first =, so a value may hold further = signs; a word
			// without = gives an empty value. A repeated column name makes ToDictionary throw,
			// which Main reports as an error.
			return p_lstWords.Select(w => w.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
		}

		private static string Text(object p_objValue)
		{
			// A grid value is shown by its ID and the first cell of each selected row.
			if (p_objValue is Welririx.UI.Web.Controls.GridState) return "grid " + ((Welririx.UI.Web.Controls.GridState)p_objValue).ID + " with rows " + String.Join(",", ((Welririx.UI.Web.Controls.GridState)p_objValue).SelectedRows.Cast<Welririx.UI.Web.Controls.GridState.GridRow>().Select(r => Converter.CastToString(r.Cells[0].Value)).ToArray()) + " selected";
			// DateTime.MinValue, which Binder.ConvertTo gives for an empty or unreadable date, is
			// shown as empty.
			if (p_objValue is DateTime) return (DateTime)p_objValue == DateTime.MinValue ? "" : ((DateTime)p_objValue).ToShortDateString();
			// Decimals and doubles get two places, so 12.5 prints as 12.50.
			if (p_objValue is decimal || p_objValue is double) return String.Format("{0:0.00}", p_objValue);
			return Converter.CastToString(p_objValue);
		}

		/// <summary>
		/// Prints the open window, the message box, what a closed window returned and any error.
		/// </summary>
		private static void Print(Host p_objHost)
		{
			Window objWindow = p_objHost.Top;
			if (objWindow != null)
			{
				// With more than one window open, the header also names the window just beneath
				// the top one, the one before last in Windows.
				Console.WriteLine("== " + objWindow.Title + " == (" + objWindow.Applet.GetType().Name + (p_objHost.Windows.Count > 1 ? ", over " + p_objHost.Windows[p_objHost.Windows.Count - 2].Title : "") + ")");
				// Only controls that hold a value, text templates and buttons are listed.
				foreach (Control objControl in objWindow.Controls.Where(c => Window.HasValue(c) || c is TextTemplate || c is Welririx.UI.Web.Controls.Button))
				{
					PrintControl(objWindow, objControl);
				}
				foreach (KeyValuePair<string, string> objMessage in objWindow.ValidationMessages)
				{
					Console.WriteLine("  ! " + objMessage.Key + ": " + objMessage.Value);
				}
			}
			else
			{
				Console.WriteLine("(no window open)");
			}
			// Actions are listed only while the top window's applet is a to-do list and the host
			// has commands for it.
			if (p_objHost.ToDoCommands != null && objWindow != null && objWindow.Applet is IToDoList)
			{
				Console.WriteLine("  actions: " + String.Join(", ", p_objHost.ToDoCommands.Select(c => c.Text + " (" + c.Handler + ")").ToArray()));
			}
			if (p_objHost.Box != null)
			{
				Console.WriteLine("[message] " + p_objHost.Box.Title + (String.IsNullOrEmpty(p_objHost.Box.Title) ? "" : ": ") + p_objHost.Box.Text
					+ "  [" + String.Join("/", p_objHost.Box.Buttons) + ", default " + p_objHost.Box.DefaultButton + "]");
			}
			if (p_objHost.Returned != null)
			{
				Console.WriteLine("returned from " + p_objHost.ReturnedFrom + ": " + (p_objHost.Returned.Length == 0 ? "(nothing)" : String.Join(", ", p_objHost.Returned.Select(Text).ToArray())));
				// Cleared after printing so that a closed window's values are shown just once.
				p_objHost.Returned = null;
			}
			// Only a failed result is printed.
			if (p_objHost.LastResult != null && !p_objHost.LastResult.IsSuccess)
			{
				Console.WriteLine("result: " + p_objHost.LastResult);
			}
		}

		private static void PrintControl(Window p_objWindow, Control p_objControl)
		{
			// Disabled is only checked on web controls; hidden applies to any control.
			string sState = (p_objControl is System.Web.UI.WebControls.WebControl && !((System.Web.UI.WebControls.WebControl)p_objControl).Enabled ? " [disabled]" : "") + (!p_objControl.Visible ? " [hidden]" : "");
			string sName = Window.DecoratedName(p_objControl);
			if (p_objControl is Welririx.UI.Web.Controls.Button)
			{
				Console.WriteLine("  [" + sName + "] " + ((Welririx.UI.Web.Controls.Button)p_objControl).Text + sState);
			}
			else if (p_objControl is TextTemplate)
			{
				// The template's placeholders are filled with the texts of the labels found by
				// Window.Walk, in walk order, so {0} takes the first label.
				Console.WriteLine("  * " + String.Format(((TextTemplate)p_objControl).Format, Window.Walk(p_objControl).OfType<Welririx.UI.Web.Controls.Label>().Select(l => (object)l.Text).ToArray()) + sState);
			}
			else if (p_objControl is Grid)
			{
				GridState objState = ((Grid)p_objControl).State;
				Console.WriteLine("  " + sName + " (grid)" + sState + ": " + String.Join(" | ", objState.Data.Table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName).ToArray()));
				foreach (System.Data.DataRowView drRow in objState.Data)
				{
					string sKey = objState.KeyOf(drRow.Row);
					// Foreground keys have the form "rowkey|column"; for row 7 the key 7|Amount
					// prints as red: Amount. The prefix includes the bar, so row 17 does not match
					// row 7.
					Console.WriteLine("    " + (objState.RowIsSelected(sKey) ? "[x] " : "[ ] ") + String.Join(" | ", drRow.Row.ItemArray.Select(v => Text(v)).ToArray())
						+ (objState.Foregrounds.Keys.Any(k => k.StartsWith(sKey + "|")) ? "  (red: " + String.Join(",", objState.Foregrounds.Keys.Where(k => k.StartsWith(sKey + "|")).Select(k => k.Substring(sKey.Length + 1)).ToArray()) + ")" : ""));
				}
			}
			else if (!(p_objControl.Parent is TextTemplate))
			{
				DropDownBox objDropDown = p_objControl as DropDownBox;
				// A drop-down lists the values of its items, not their texts.
				string sOptions = objDropDown == null ? "" : " (options: " + String.Join(", ", objDropDown.Items.Select(i => i.Value).ToArray()) + ")";
				EditBox objEditBox = p_objControl as EditBox;
				string sLabel = objEditBox == null || String.IsNullOrEmpty(objEditBox.LabelText) ? "" : " (" + objEditBox.LabelText + ")";
				Console.WriteLine("  " + sName + sLabel + " = " + Text(p_objWindow.ValueOf(p_objControl)) + sState + sOptions);
			}
		}
	}
}
