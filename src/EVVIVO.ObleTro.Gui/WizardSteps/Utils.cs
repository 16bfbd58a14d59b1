using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Diagnostics;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.VCenterCommunication;
using VimApi;
using EVVIVO.ObleTro.Gui.Properties;
using System.Xml;
using System.Security;
using System.Collections;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
	class Utils
	{
		private const int IpBytesCount = 4;

		public static bool CheckIp(string ip)
		{
			// Requires exactly four dot-separated parts, because IPAddress.TryParse also accepts
			// short forms such as "10.1" and plain integers.
			if (ip.Split('.').Length != IpBytesCount)
			{
				return false;
			}

			IPAddress address;
			// Only IPv4 addresses pass.
			return IPAddress.TryParse(ip, out address) && address != null && address.AddressFamily == AddressFamily.InterNetwork;
		}

		public static bool CheckSubnetMask(string mask)
		{
			if (mask == null)
			{
				throw new ArgumentNullException("mask");
			}
			if (!CheckIp(mask))
			{
				return false;
			}
			byte[] byteIp = IPAddress.Parse(mask).GetAddressBytes();
			// Packs the four bytes big-endian into one 32-bit value, with the first octet in the
			// top bits.
			uint maskBits = (uint)byteIp[0] << 24 | (uint)byteIp[1] << 16 | (uint)byteIp[2] << 8 | (uint)byteIp[3];
			while ((maskBits & 0x80000000) != 0)
			{
				maskBits <<= 1;
			}
			return (maskBits == 0);
		}

		public static bool CheckPort(string portStr)
		{
			ushort portValue;
			// Accepts a TCP port, 1 to 65535; 0, empty, negative or non-numeric text fails.
			return ushort.TryParse(portStr, out portValue) && portValue != 0;
		}

		/// <summary>
		/// Check grid rows for selection.
		/// </summary>
		/// <param name="gridView"></param>
		/// <returns>True if grid has selected row which not a current cell.</returns>
		public static bool HasSelectedRowsAfterClick(DataGridView gridView)
		{
			DataGridViewCell currentCell = gridView.CurrentCell;
			if ((bool)currentCell.Value) // if current cell value is true, return when row is selected
			{
				return true;
			}

			// Checks column 0 of the other editable rows; read-only rows, as set by DisableRow,
			// are skipped.
			foreach (DataGridViewRow row in gridView.Rows)
			{
				if (row.ReadOnly)
				{
					continue;
				}
				if (row.Cells[0] != currentCell)
				{
					if ((bool)row.Cells[0].Value) // if cell is not current, we can now safely check for checked state. 
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks that sets of textboxes have values in them.
		/// </summary>
		/// <param name="textBoxes">Textboxes to check.</param>
		/// <param name="doSetFocusOnEmptyControl">Whether to set focus to empty control.</param>
		/// <returns>true - textboxes are valid, otherwise - false</returns>
		public static bool CheckForTextBoxesFilled(IEnumerable<TextBox> textBoxes, bool doSetFocusOnEmptyControl = true)
		{
			// No boxes to check counts as filled.
			if (textBoxes == null || textBoxes.Count() == 0)
			{
				return true;
			}

			// Whitespace-only text counts as filled, and only the first empty box gets focus.
			TextBox emptyUserTextBox = textBoxes.FirstOrDefault(input => string.IsNullOrEmpty(input.Text));
			if (emptyUserTextBox != null)
			{
				if (doSetFocusOnEmptyControl)
				{
					emptyUserTextBox.Focus();
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Extracts http server address, login and password.
		/// </summary>
		/// <param name="addressInput"></param>
		/// <param name="loginInput"></param>
		/// <param name="passwordInput"></param>
		/// <param name="address">Extracted address.</param>
		/// <param name="login">Extracted login.</param>
		/// <param name="password">Extracted password.</param>
		/// <param name="errorText">Error message in case of error.</param>
		/// <param name="doSetFocusOnWrongControl">Whether to set focus on wrong control.</param>
		/// <returns>True - ok, False - error occured.</returns>
		public static bool ExtractHttpsServerCreds(
			TextBox addressInput,
			TextBox loginInput,
			TextBox passwordInput,
			ref Uri address,
			ref string login,
			ref string password,
			ref string errorText,
			bool doSetFocusOnWrongControl = true)
		{
			if (!CheckForTextBoxesFilled(new[] { addressInput, loginInput, passwordInput }, doSetFocusOnWrongControl))
			{
				errorText = Messages.MustSpecifyValue;
				return false;
			}
			// address is assigned only if parsing succeeds; login and password are assigned only
			// when everything passes.
			try
			{
				address = AddressToHttpsUri(addressInput.Text);
			}
			catch (Exception ex)
			{
				if (doSetFocusOnWrongControl)
				{
					addressInput.Focus();
				}
				errorText = ExceptionLocalizer.Localize(ex);
				return false;
			}

			login = loginInput.Text;
			password = passwordInput.Text;
			return true;
		}

		public static void DisableRow(DataGridView gridView, int rowIndex)
		{
			gridView.Rows[rowIndex].ReadOnly = true;
			gridView.Rows[rowIndex].DefaultCellStyle = new DataGridViewCellStyle { ForeColor = System.Drawing.Color.DarkGray };
		}

		public static bool IsNullOrWhitespace(string s)
		{
			// Whitespace-only strings count as empty.
			return String.IsNullOrEmpty((s == null) ? null : s.Trim());
		}

		public static Uri AddressToHttpsUri(string address)
		{
			return AddressToHttpsUriBuilder(address).Uri;
		}

		public static UriBuilder AddressToHttpsUriBuilder(string address)
		{
			if (!Regex.IsMatch(address, @"^https?://", RegexOptions.IgnoreCase))
				// Add scheme only if scheme is missing
				address = "https://" + address;

			return new UriBuilder(address); // must throw exceptions on invalid address
		}

		public static string CreateSdkUrl(string address)
		{
			UriBuilder builder = AddressToHttpsUriBuilder(address);
			builder.Path = "/sdk";
			return builder.Uri.ToString();
		}

		public static Uri CreateSdkUrl(Uri address)
		{
			var builder = new UriBuilder(address) { Path = "/sdk" };
			return builder.Uri;
		}

		public static string GetFaultType(SoapException err)
		{
			string type = null;

			// Returns null unless the fault is a server fault whose detail's first element carries
			// an xsi:type attribute.
			if (err.Code != null && err.Code.Name == "ServerFaultCode" && err.Detail != null
				 && err.Detail.FirstChild != null)
			{
				XmlAttribute attr = err.Detail.FirstChild.Attributes["xsi:type"];
				if (attr != null)
				{
					type = attr.Value;
				}
			}
			return type;
		}

		/// <summary>
		/// Проверяет привилегии на vcenter.
		/// </summary>
		/// <param name="errmsg">Если не хватает прав - записывает сообщение в этот параметр.</param>
		public static void CheckVCenterPriveleges(EVVIVO.ObleTro.Common.PrivilegeCheckResult result, ref List<string> warnings, ref string errmsg)
		{
			// A missing result is reported as an internal error rather than as a privilege
			// problem.
			if (result == null)
			{
				Program.Log.WriteMessage("Can`t check privileges for SVM, result is null", Logging.TraceLevel.Warning);
				errmsg = EVVIVO.ObleTro.Gui.Properties.Messages.InstallerInternalError;
				return;
			}
			// Missing privileges set an error. Extra privileges only add a warning, and only when
			// nothing is missing; otherwise errmsg is left unchanged.
			if (!result.IsMinimal)
			{
				Program.Log.WriteMessage("Missed privileges for SVM: " + string.Join(", ", result.Missing), Logging.TraceLevel.Warning);
				errmsg = EVVIVO.ObleTro.Gui.Properties.Messages.NotEnoughPrivilegesForSvm;
			}
			else if(!result.IsExact)
			{
				Program.Log.WriteMessage("Excessive privileges for SVM: " + string.Join(", ", result.Excessive), Logging.TraceLevel.Warning);
				warnings.Add(EVVIVO.ObleTro.Gui.Properties.Messages.ExcessivePrivilegesForSvm);
			}
		}

		public static void OpenURL(string url)
		{
			try
			{
				// Starts through the shell, so the URL opens in its default handler; a failure is
				// only logged.
				ProcessStartInfo startInfo = new ProcessStartInfo(url);
				using (Process process = new Process { StartInfo = startInfo})
				{
					process.Start();
				}
			}
			catch (Exception ex)
			{
				Program.Log.WriteException(ex, "Failed to open url: " + url);
			}
		}
	}
}
