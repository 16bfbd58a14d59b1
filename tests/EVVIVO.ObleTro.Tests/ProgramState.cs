/*
 * Sets the static properties of Program through reflection, once per process under a lock, so
 * tests that build the wizard find the logger, settings storage, certificate helper, language and
 * time zone in place. Find looks a control up by name among all of a parent's descendants and
 * fails the test when none matches. Test parallelization is turned off for the assembly because
 * these properties, like the environment variable and inventory files other tests change, are
 * shared by the whole process.
 */
using System.Windows.Forms;
using EVVIVO.ObleTro.Common.CertificateValidation;
using EVVIVO.ObleTro.Common.Storage;
using EVVIVO.ObleTro.Gui;
using EVVIVO.ObleTro.Gui.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EVVIVO.ObleTro.Tests
{
    /// <summary>
    /// Sets the process-wide state that Program.Main sets before it opens the wizard.
    /// </summary>
    internal static class ProgramState
    {
        /// <summary>
        /// Guards the check and the setting of _initialized, so two callers cannot both run the
        /// setup.
        /// </summary>
        private static readonly object Lock = new object();
        private static bool _initialized;

        public static void Init()
        {
            lock (Lock)
            {
                // Init is idempotent: every later call returns here and keeps the objects the
                // first call made.
                if (_initialized)
                {
                    return;
                }
                Set("Log", new Logger());
                // Settings of their own, so that a certificate a user installed does not answer the tests' prompts.
                Set("UserSettingsStorage", new RegistrySettingsStorage("NORVEVEL", "tests"));
                Set("CertificateHelper", CertificateHelper.Instance);
                Set("Language", "en-US");
                // The Olson zone is worked out from the machine's Windows zone id and region name,
                // using the resource table the GUI ships.
                Set("TzId", EVVIVO.ObleTro.MachineConfiguration.TimeZoneConfigure.GetOlsenTzid(System.TimeZoneInfo.Local.Id,
                    System.Globalization.RegionInfo.CurrentRegion.Name, EVVIVO.ObleTro.Gui.Properties.Resources.WindowsTimeZones));
                // Set last, so an exception in any Set above leaves the flag false and the next
                // call tries again.
                _initialized = true;
            }
        }

        private static void Set(string property, object value)
        {
            // The property must be public, since GetProperty without flags finds only public ones;
            // the null target makes it a static set.
            typeof(Program).GetProperty(property).SetValue(null, value);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // The true argument searches nested containers too; when several controls share the
            // name, the first found wins.
            var found = parent.Controls.Find(name, true);
            Assert.True(found.Length > 0, name + " is not on " + parent.GetType().Name);
            // A match of another type throws InvalidCastException here rather than failing the
            // assertion.
            return (T)found[0];
        }
    }
}
