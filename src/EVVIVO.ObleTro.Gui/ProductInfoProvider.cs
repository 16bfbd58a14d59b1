/*
 * Reads installation details of products through the Windows Installer automation object. The
 * constructor creates one Installer instance that every lookup shares. Each public method passes a
 * fixed list of GUID strings to GetProductInfo, which tries them in order. For each string it asks
 * the installer for products related to it as an upgrade code, then reads the name, version and
 * language of the first product found. A lookup returns null when no code yields a related product
 * or when the installer throws.
 */
using System;
using WindowsInstaller;

namespace EVVIVO.ObleTro.Gui
{
    /// <summary>
    /// Plain holder for three installer property values, stored exactly as the installer returned
    /// them.
    /// </summary>
    public class ProductInfo
    {
        public string productName;
        public string productVersion;
        public string language;

        /// <summary>
        /// Example: name Tool, version 1.2.3 and language L give ProductName="Tool" Version="1.2.3"
        /// lang="L", with two spaces before lang.
        /// </summary>
        public override string ToString()
        {
            return String.Format(
                "ProductName=\"{0}\" Version=\"{1}\"  lang=\"{2}\"",
                productName, productVersion, language);
        }
    }

    public class ProductInfoProvider
    {
        private readonly Installer installer;

        public ProductInfoProvider()
        {
            Type msiIntallerType;
            try { msiIntallerType = Type.GetTypeFromProgID("WindowsInstaller.Installer"); }
            // Without COM activation (Mono) the ProgID resolves to the stand-in class.
            catch (NotImplementedException) { msiIntallerType = typeof(InstallerClass); }
            // The as cast leaves installer null instead of throwing when the created object is not
            // an Installer.
            installer = Activator.CreateInstance(msiIntallerType) as Installer;
        }

        public ProductInfo GetInstalledSolvenoConsoleInfo()
        {
            string[] solvenoProductCode = 
                                      {
                                          "{B7A2D13A-6666-4718-B90B-A0BAF218C87C}"
                                      };
            return GetProductInfo(installer, solvenoProductCode);
        }

        public ProductInfo GetInstalledSolvenoServerInfo()
        {
            string[] solvenoProductCode = 
                                      {
                                          "{83A28D53-EEDD-49E3-AE83-C806EB513388}"
                                      };
            return GetProductInfo(installer, solvenoProductCode);
        }

        public ProductInfo GetInstalledNorvevelPluginInfo()
        {
            string[] norvevelProductCodes = 
                                         {
                                             //OLD NORVEVEL product Entry: {99B86DBB-CDFF-4768-94A5-44A2208F05B6}
                                             "{99B86DBB-CDFF-4768-94A5-44A2208F05B6}",

                                             //Intermediate NORVEVEL product Entry: {1A27D39E-4410-4C38-86CE-ACFB49B8A600} 
                                             //  for bug 420875 NORVEVEL doesn't return complete product version information from vCenter
                                             "{1A27D39E-4410-4C38-86CE-ACFB49B8A600}",

                                             //NEW NORVEVEL product Entry: {89B744A3-85D5-4DD9-AA0E-C6941EAEC18A}
                                             "{89B744A3-85D5-4DD9-AA0E-C6941EAEC18A}"
                                         };
            // The codes are tried top to bottom and the first one with a related installed product
            // wins, so this order decides which entry is reported when several are present.
            return GetProductInfo(installer, norvevelProductCodes);
        }

        private static ProductInfo GetProductInfo(Installer installer, string productCode)
        {
            var info = new ProductInfo();

            info.productName = installer.get_ProductInfo(productCode, "ProductName");
            info.productVersion = installer.get_ProductInfo(productCode, "VersionString");
            info.language = installer.get_ProductInfo(productCode, "Language");

            return info;
        }

        private static ProductInfo GetProductInfoForUpgradeCode(Installer installer, string upgradeCode)
        {
            StringList products;

            try
            {
                // Treats the argument as an upgrade code and asks for the product codes installed
                // under it.
                products = installer.get_RelatedProducts(upgradeCode);

                if (products != null)
                {
                    // Only the first related product is read, because the loop returns on its
                    // first pass; an empty list falls through to null.
                    foreach (string guid in products)
                    {
                        return GetProductInfo(installer, guid);
                    }
                }
            }
            catch (Exception)
            {
                // Старые версии windows, такие как windows6.0-KB942288-v2-x86.msu
                // выкидывает исключение ERROR_UNKNOWN_PRODUCT при вызове RelatedProducts
                // А в более новых версиях Windows такой ошибки не будет.
                // Ничего не делаем, так как найденное исключение ничему не мешает
            }
            return null;
        }

        private static ProductInfo GetProductInfo(Installer installer, string[] productCodeList)
        {
            // Stops at the first non-null result; an empty array returns null.
            foreach (var productCode in productCodeList)
            {
                var info = GetProductInfoForUpgradeCode(installer, productCode);
                if (info != null)
                    return info;
            }

            return null;
        }
    }
}
