using System.Linq;
using EVVIVO.ObleTro.Common;
using VimApi;

namespace EVVIVO.ObleTro.HostsSecurity
{
	public class ProductSecurityChecker
	{
		/// <summary>
		/// Every keyword must occur; names are lower-cased before matching, so these must stay
		/// lower case.
		/// </summary>
		private static readonly string[] EpSecKeywords = new[] {"daldario", "virtualization" };

		private static readonly string[] LightAgentKeywords = new[] { "norvevel", "lightagent" };

		private static readonly string[] NetExtSecKeywords = new [] {"daldario", "network" };

		private static readonly string[] BetaExtSecKeywords = new[] {"beta"};

		public static bool IsEpSecAppliance(VirtualMachine virtualMachine)
		{
			return virtualMachine.InstalledProducts.Any(IsEpSecProductInfo);
		}

		public static bool IsNetExtAppliance(VirtualMachine virtualMachine)
		{
			return virtualMachine.InstalledProducts.Any(IsNetExtProductInfo);
		}

		public static bool IsNetExtProductInfo(VAppProductInfo product)
		{
			// A product without a name (optional) is checked as an empty one.
			return ContainsNetExtKeywords((product.name ?? string.Empty).ToLower());
		}

		public static bool IsEpSecProductInfo(VAppProductInfo product)
		{
			string name = (product.name ?? string.Empty).ToLower();
			string info = (product.fullVersion ?? string.Empty).ToLower();
			// A name carrying both keyword sets counts as network protection, not endpoint, and a
			// light agent (checked in fullVersion) is never an endpoint-protection appliance. A
			// missing name or fullVersion (both optional) is checked as an empty one.
			return (ContainsEpSecKeywords(name) && !ContainsNetExtKeywords(name)) && !(ContainsLightAgentKeywords(info));
		}

		public static bool IsBetaProductInfo(VAppProductInfo product)
		{
			var info = (product.fullVersion ?? string.Empty).ToLower();
			return ContainsBetaKeywords(info);
		}

		private static bool ContainsEpSecKeywords(string property)
		{
			return EpSecKeywords.All(property.Contains);
		}

		private static bool ContainsLightAgentKeywords(string property)
		{
			return LightAgentKeywords.All(property.Contains);
		}

		private static bool ContainsNetExtKeywords(string property)
		{
			return NetExtSecKeywords.All(property.Contains);
		}

		private static bool ContainsBetaKeywords(string property)
		{
			return BetaExtSecKeywords.All(property.Contains);
		}
	}
}
