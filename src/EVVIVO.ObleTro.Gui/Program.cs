/*
 * Entry point of the WinForms wizard. It installs error handlers, then creates the logger, the
 * registry settings storage and the certificate helper, and sets UI culture and time zone. It
 * reads the Security Center address and SSL port from command-line switches and runs WizardForm
 * with them. The static properties hand these startup values to the rest of the program and are
 * unset until Main assigns them. ShowHelp uses the help path built from the chosen language.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.CertificateValidation;
using EVVIVO.ObleTro.Common.Storage;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.MachineConfiguration;

namespace EVVIVO.ObleTro.Gui
{
    static class Program
    {
        const string ScAddrArgument = "/srv:";
        const string ScSslPort= "/ssl:";

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Hooked first so exceptions during the rest of startup on other threads still
                // reach the user.
                AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
                // SystemDefault leaves the choice of TLS version to the operating system.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                // Logger initialization
                Log = new Logger();
                // The logger must exist before LogSystemInfo and the exception handlers, which
                // write to it.
                Log.AttachToGlobalDiagnostics();
                Log.WriteMessage("Log session started.", TraceLevel.Information);
                UserSettingsStorage = new RegistrySettingsStorage("NORVEVEL", "2.0.0.0");
                CertificateHelper = CertificateHelper.Instance;
                LogSystemInfo();
                // Settings are loaded before Language is read from them.
                AppSettings.Load();
                Language = AppSettings.UiLanguage;
                // Set before any form is created so resources load in the chosen language.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Language);
                // A null default proxy means WebRequest connects directly.
                WebRequest.DefaultWebProxy = null;

                // Both calls come before the first window is created;
                // SetCompatibleTextRenderingDefault throws once a window exists.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                var winZoneId = TimeZoneInfo.Local.Id;
                var region = RegionInfo.CurrentRegion.Name;
                // Maps the Windows zone id and region to an Olson id using the WindowsTimeZones
                // resource.
                TzId = TimeZoneConfigure.GetOlsenTzid(winZoneId, region, Resources.WindowsTimeZones);
                var logMsg = string.Format("Timezone settings. WinZoneId: {0}, Region: {1}, Olson TZID set: {2}", winZoneId, region, TzId);
                Log.WriteMessage(logMsg, TraceLevel.Information);

                var scAddressArgument = args.FirstOrDefault(a => a.StartsWith(ScAddrArgument));
                // Replace removes the prefix; a missing switch gives an empty string, not null.
                var scAddress = (scAddressArgument ?? string.Empty).Replace(ScAddrArgument, string.Empty);
                var sslPortArgument = args.FirstOrDefault(a => a.StartsWith(ScSslPort));
                var sslPort = (sslPortArgument ?? string.Empty).Replace(ScSslPort, string.Empty);
                // For language "en-US" this is <exe folder>\help\en-US\context.chm.
                HelpFilePath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "help", Language, "context.chm");
                
                // Missing switches are only warned about; the wizard still starts with empty
                // values.
                Log.WriteMessageIf(scAddressArgument == null, "Daldario Security Center address not specified.", TraceLevel.Warning);
                Log.WriteMessageIf(sslPortArgument == null, "Daldario Security Center SSL port not specified.", TraceLevel.Warning);

                // Covers exceptions on the UI thread, which are not reported through
                // UnhandledException while this handler is attached.
                Application.ThreadException += ApplicationThreadException;
                Application.Run(new WizardForm(scAddress, sslPort));

            }
            catch(Exception e)
            {
                MessageBox.Show(e.ToString(), Messages.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Log is null when the failure happened before the logger was created.
                if (Log != null)
                {
                    Log.WriteException(e, null);
                }
            }
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            var message = unhandledExceptionEventArgs.ExceptionObject.ToString();
            MessageBox.Show(message, Messages.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static bool IsBeta
        {
            get
            {
                return BuildInfo.IsBeta;
            }
        }

        public static Logger Log { get; private set; }

        public static string Language { get; private set; }

        public static string TzId { get; private set; }

        public static ISettingsStorage UserSettingsStorage { get; private set; }

        public static CertificateHelper CertificateHelper { get; private set; }

        private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.ToString(), Messages.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Log is already set here because this handler is attached after the logger is
            // created.
            Log.WriteException(e.Exception, null);
        }

        private static void LogSystemInfo()
        {
            var productInfoProvider = new ProductInfoProvider();
            var consoleInfo = productInfoProvider.GetInstalledSolvenoConsoleInfo();
            var solvenoServerInfo = productInfoProvider.GetInstalledSolvenoServerInfo();
            var norvevelPluginInfo = productInfoProvider.GetInstalledNorvevelPluginInfo();

            var str = new StringBuilder();
            str.AppendLine("OS version: "+Environment.OSVersion.VersionString);
            str.AppendLine("CLR version: "+Environment.Version);
            str.AppendLine("Installed .NET versions: ");
            str.AppendLine(string.Join(Environment.NewLine, DotNetFrameworkVersionProvider.InstalledVersions.Select(s => "   " + s).ToArray()));
            str.AppendLine("Installed UI culture: " + CultureInfo.InstalledUICulture.DisplayName);

            // Casting to object gives both sides of ?? a common type; a null info prints "NO
            // INFO".
            str.AppendLine("SC Server info: " + (solvenoServerInfo ?? (object)"NO INFO"));
            str.AppendLine("SC Console info: " + (consoleInfo ?? (object)"NO INFO"));
            str.AppendLine("NORVEVEL plugin info: " + (norvevelPluginInfo ?? (object)"NO INFO"));

            Log.WriteMessage(str.ToString(), TraceLevel.Debug);
        }

        static string HelpFilePath { get; set; }

        public static void ShowHelp(Control control, int helpId)
        {
            try
            {
                // The help id is passed as a topic id string into the chm at HelpFilePath.
                Help.ShowHelp(control, HelpFilePath, HelpNavigator.TopicId, helpId.ToString());
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the user sees nothing when help cannot open.
                Program.Log.WriteMessage(String.Format("Failed to show help for {0}: {1}", helpId, ex), TraceLevel.Information);
            }
        }
    }
}
