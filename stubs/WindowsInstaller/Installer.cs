// Stand-in for the Windows Installer automation types (msi.dll COM interop, namespace WindowsInstaller),
// holding only what ProductInfoProvider calls. There is no Windows Installer database on this machine,
// so no product is installed: RelatedProducts answers an empty list and ProductInfo knows no product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WindowsInstaller
{
    public interface Installer
    {
        string get_ProductInfo(string product, string attribute);

        StringList get_RelatedProducts(string upgradeCode);
    }

    public interface StringList : IEnumerable
    {
        int Count { get; }
    }

    /// <summary>
    /// The class that the ProgID "WindowsInstaller.Installer" stands for where COM activation is missing.
    /// </summary>
    [ProgId("WindowsInstaller.Installer")]
    public class InstallerClass : Installer
    {
        public string get_ProductInfo(string product, string attribute)
        {
            // ERROR_UNKNOWN_PRODUCT: no product is registered on this machine.
            throw new ArgumentException("Unknown product: " + product, "product");
        }

        public StringList get_RelatedProducts(string upgradeCode)
        {
            return new ProductCodeList(new List<string>());
        }

        private sealed class ProductCodeList : StringList
        {
            private readonly List<string> _codes;

            public ProductCodeList(List<string> codes)
            {
                _codes = codes;
            }

            public int Count
            {
                get { return _codes.Count; }
            }

            public IEnumerator GetEnumerator()
            {
                return _codes.GetEnumerator();
            }
        }
    }
}
