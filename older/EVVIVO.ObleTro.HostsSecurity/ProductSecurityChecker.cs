using System.Linq;
using VAppProductInfo = VimApi.VAppProductInfo;
using VirtualMachine = EVVIVO.ObleTro.Common.VirtualMachine;

namespace EVVIVO.ObleTro.HostsSecurity
{
    public interface ISecurityChecker
    {
        /// <summary>
        /// Validates whether Virtual Machine is a Security Machine
        /// </summary>
        /// <param name="virtualMachine">Virtual Machine for validation</param>
        /// <returns>True if virtual machine is a Security Machine, false - in all other cases</returns>
        bool IsSecurityMachine(VirtualMachine virtualMachine);
    }

    public class ProductSecurityChecker : ISecurityChecker
    {
        /// <summary>
        /// Matching is case-insensitive only because the checked fields are lowercased; these
        /// keywords must stay lowercase.
        /// </summary>
        private static readonly string[] _keyWords = new[] { "daldario", "virtualization" };

        /// <summary>
        /// Validates whether Virtual Machine is a Security Machine
        /// by searching for specific installed products
        /// </summary>
        /// <param name="virtualMachine">Virtual Machine for validation</param>
        /// <returns>True if virtual machine is a Security Machine, false - in all other cases</returns>
        public bool IsSecurityMachine(VirtualMachine virtualMachine)
        {
            return virtualMachine.InstalledProducts.Any(IsDaldarioProduct);
        }

        public static bool IsSecurityMachineStatic(VirtualMachine vm)
        {
            return vm.InstalledProducts.Any(IsDaldarioProduct);
        }

        public static bool IsDaldarioProduct(VAppProductInfo product)
        {
            // Null fields are treated as empty strings. A product matches when any single field
            // contains every keyword, e.g. a name containing both words; keywords split across
            // name and vendor do not match.
            return new[] { (product.name ?? string.Empty).ToLower(), (product.vendor ?? string.Empty).ToLower(), (product.productUrl ?? string.Empty).ToLower(), (product.vendorUrl ?? string.Empty).ToLower() }.Any(ContainsKeywords);
        }

        private static bool ContainsKeywords(string property)
        {
            return _keyWords.All(property.Contains);
        }
    }
}
