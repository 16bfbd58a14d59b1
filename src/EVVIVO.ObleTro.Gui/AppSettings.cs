/*
 * Reads the application's appSettings section into static, read-only properties: the UI language,
 * three wait timeouts, the rollback flag and the list of supported host versions. Load must run
 * before any property is read, since until then the properties hold their type defaults (null,
 * TimeSpan.Zero, false). Timeouts and the rollback flag fall back to built-in defaults when their
 * keys are absent, and the version list becomes an empty array.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using EVVIVO.ObleTro.Common.ErrorHandling;


namespace EVVIVO.ObleTro.Gui
{
    static class AppSettings
    {
        private const string LanguageKey = "UiLanguage";
        private const string WaitPolicyTimeoutKey = "WaitPolicyTimeoutMinutes";
        private const string WaitStartupTimeoutKey = "WaitStartupTimeoutMinutes";
        private const string WaitBasesUpdateTimeoutKey = "WaitBasesUpdateTimeoutMinutes";
        private const string RollbackOnErrorKey = "RollbackOnError";
        private const string SupportedHostVersionsKey = "SupportedHostVersions";

        /// <summary>
        /// Defaults used only when the matching key is missing from the config: 2, 2 and 5 minutes.
        /// </summary>
        private static readonly TimeSpan DefaultWaitPolicyTimeout = TimeSpan.FromMinutes(2);
        private static readonly TimeSpan DefaultWaitStartupTimeout = TimeSpan.FromMinutes(2);
        private static readonly TimeSpan DefaultWaitBasesUpdateTimeout = TimeSpan.FromMinutes(5);

        public static void Load()
        {
            UiLanguage = ConfigurationManager.AppSettings[LanguageKey];
            Invariant.IsValidString(UiLanguage, LanguageKey);
            String timeoutMinutesStr = ConfigurationManager.AppSettings[WaitPolicyTimeoutKey];
            // A missing key falls back to the default, but a present value that is not a number
            // makes Double.Parse throw. The dot separates decimals in every culture, e.g. "1.5"
            // gives 90 seconds.
            WaitPolicyTimeout = (timeoutMinutesStr == null ? DefaultWaitPolicyTimeout : TimeSpan.FromMinutes(Double.Parse(timeoutMinutesStr, CultureInfo.InvariantCulture)));
            // A present value must give a positive timeout, so "0" or "-1" is passed to this check
            // as a failing condition.
            Invariant.IsTrue(WaitPolicyTimeout.TotalMinutes > 0, "Invalid WaitPolicyTimeoutMinutes value: " + WaitPolicyTimeout);
            timeoutMinutesStr = ConfigurationManager.AppSettings[WaitStartupTimeoutKey];
            WaitStartupTimeout = (timeoutMinutesStr == null ? DefaultWaitStartupTimeout : TimeSpan.FromMinutes(Double.Parse(timeoutMinutesStr, CultureInfo.InvariantCulture)));
            Invariant.IsTrue(WaitStartupTimeout.TotalMinutes > 0, "Invalid WaitStartupTimeout value: " + WaitStartupTimeout);
            timeoutMinutesStr = ConfigurationManager.AppSettings[WaitBasesUpdateTimeoutKey];
            WaitBasesUpdateTimeout = (timeoutMinutesStr == null ? DefaultWaitBasesUpdateTimeout : TimeSpan.FromMinutes(Double.Parse(timeoutMinutesStr, CultureInfo.InvariantCulture)));
            Invariant.IsTrue(WaitBasesUpdateTimeout.TotalMinutes > 0, "Invalid WaitBasesUpdateTimeout value: " + WaitBasesUpdateTimeout);
            bool rollbackOnError;
            // Boolean.TryParse accepts "true" or "false" in any letter case and ignores
            // surrounding white space. A missing key, or text such as "yes", fails to parse and
            // lands in the else branch.
            if (Boolean.TryParse(ConfigurationManager.AppSettings[RollbackOnErrorKey], out rollbackOnError))
            {
                RollbackOnError = rollbackOnError;
            }
            else
            {
                // Rollback is enabled unless the config explicitly turns it off.
                RollbackOnError = true;
            }
            String supportedHostVersionsStr = ConfigurationManager.AppSettings[SupportedHostVersionsKey];
            if (String.IsNullOrWhiteSpace(supportedHostVersionsStr))
            {
                // A blank or missing value yields an empty array rather than null, so callers can
                // iterate it without a null check.
                SupportedHostVersions = new String[0];
            }
            else
            {
                String[] strs = supportedHostVersionsStr.Split(',');
                // Each entry is trimmed but empty entries are kept, so " 6.0, 6.5" becomes ["6.0",
                // "6.5"] and "6.0,,6.5" becomes ["6.0", "", "6.5"].
                SupportedHostVersions = strs.Select(s => s.Trim()).ToArray();
            }
        }

        public static string UiLanguage { get; private set; }

        public static TimeSpan WaitPolicyTimeout { get; private set; }

        public static TimeSpan WaitStartupTimeout { get; private set; }

        public static TimeSpan WaitBasesUpdateTimeout { get; private set; }

        public static Boolean RollbackOnError { get; private set; }

        public static String[] SupportedHostVersions { get; private set; }
    }
}
