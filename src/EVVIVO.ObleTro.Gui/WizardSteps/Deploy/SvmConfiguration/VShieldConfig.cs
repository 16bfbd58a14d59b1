/*
 * Fixed vendor, title and network constants, plus an instance holding the IP, login and password
 * of one configuration.
 */
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration
{
    public class VShieldConfig
    {
        public const string Altitude = "7498071167106809856";
        public const string VendorId = "Daldario";
        public const string VendorTitle = "Daldario Lab";
        public const string VendorDescription = "Daldario Lab";
        /// <summary>
        /// Read from resources on each access, so they follow the current UI culture.
        /// </summary>
        public static string SolutionTitle { get { return Resources.SolutionTitle; } }
        public static string SolutionDescription { get { return Resources.SolutionDescription; } }
        /// <summary>
        /// 169.254.x.x is the link-local address range.
        /// </summary>
        public const string LocationIP = "169.254.1.60";
        public const int LocationPort = 48651;
        public const string EsxKernelIP = "169.254.1.1";
        
        public string IP { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }
    }
}
