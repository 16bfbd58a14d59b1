// Stands in for the certificates of vCenter and of the ESXi hosts, made with openssl at first start:
// vCenter's is self-signed (the program asks the user about it); the hosts' are signed by a local CA
// that is added to the current user's Mono trust store, as a managed Windows machine trusts its
// vCenter's CA (the program's disk upload does not ask). The network agent package's code-signing
// certificate is signed by the same CA.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace StandInServer
{
    sealed class Certificates
    {
        // Mono reads only PFX files with the legacy (3DES) encryption; the password guards nothing here.
        private const string Password = "standin";
        private readonly string _dir;
        private bool _caTrusted;

        public Certificates(string dir)
        {
            _dir = dir;
        }

        private string CaPem { get { return Path.Combine(_dir, "ca.pem"); } }
        private string CaKey { get { return Path.Combine(_dir, "ca.key"); } }

        public X509Certificate2 For(string address, bool caSigned)
        {
            var name = Path.Combine(_dir, address);
            var pfx = name + ".pfx";
            if (caSigned)
            {
                EnsureCa();
            }
            if (!File.Exists(pfx) || (caSigned && File.GetLastWriteTimeUtc(pfx) < File.GetLastWriteTimeUtc(CaPem)))
            {
                var san = "subjectAltName=" + (IPAddress.TryParse(address, out _) ? "IP:" : "DNS:") + address;
                if (caSigned)
                {
                    SignByCa(name, address, san + "\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n");
                }
                else
                {
                    Run("openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-keyout", name + ".key", "-out", name + ".pem", "-days", "3650",
                        "-subj", "/CN=" + address, "-addext", san);
                }
                Run("openssl", "pkcs12", "-export", "-legacy", "-in", name + ".pem", "-inkey", name + ".key", "-out", pfx,
                    "-passout", "pass:" + Password);
                Program.Log("Made the certificate of {0} ({1})", address, caSigned ? "signed by the local CA" : "self-signed");
            }
            return new X509Certificate2(pfx, Password);
        }

        /// <summary>
        /// A code-signing certificate of the given subject, name.pem in the state folder, made once and
        /// signed by the local CA, as the maker's is signed by a CA that Windows trusts. Returns its file.
        /// </summary>
        public string CodeSigning(string name, string subject)
        {
            name = Path.Combine(_dir, name);
            lock (this)
            {
                EnsureCa();
                if (!File.Exists(name + ".pem") || File.GetLastWriteTimeUtc(name + ".pem") < File.GetLastWriteTimeUtc(CaPem))
                {
                    SignByCa(name, subject, "basicConstraints=CA:FALSE\nextendedKeyUsage=codeSigning\n");
                    Program.Log("Made the code-signing certificate {0}.pem (signed by the local CA)", name);
                }
            }
            return name + ".pem";
        }

        /// <summary>Makes name.key and name.pem for the subject, signed by the local CA with the given extensions.</summary>
        private void SignByCa(string name, string subject, string extensions)
        {
            Run("openssl", "req", "-new", "-newkey", "rsa:2048", "-nodes", "-keyout", name + ".key", "-out", name + ".csr",
                "-subj", "/CN=" + subject);
            File.WriteAllText(name + ".ext", extensions);
            Run("openssl", "x509", "-req", "-in", name + ".csr", "-CA", CaPem, "-CAkey", CaKey, "-CAcreateserial", "-days", "3650",
                "-extfile", name + ".ext", "-out", name + ".pem");
        }

        private void EnsureCa()
        {
            if (!File.Exists(CaPem))
            {
                // Each CA gets its own name: the trust store files certificates by a hash of the name and
                // keeps one per hash, and every working copy makes its own CA.
                Run("openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-keyout", CaKey, "-out", CaPem, "-days", "3650",
                    "-subj", "/CN=ObleTro stand-in CA " + Guid.NewGuid().ToString("N").Substring(0, 8));
                Program.Log("Made the local CA {0}", CaPem);
            }
            if (!_caTrusted)
            {
                Trust();
                _caTrusted = true;
            }
        }

        /// <summary>
        /// Adds the CA to the user's trust store that Mono's TLS (btls) reads. cert-sync leaves the store
        /// holding exactly the certificates of the bundle it is given, so the bundle also carries those
        /// the user's stores already trust.
        /// </summary>
        private void Trust()
        {
            var ca = new X509Certificate2(CaPem);
            var btlsStore = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
            var trusted = new Dictionary<string, X509Certificate2>();
            foreach (var file in Directory.Exists(btlsStore) ? Directory.GetFiles(btlsStore) : new string[0])
            {
                var certificate = new X509Certificate2(file);
                trusted[certificate.Thumbprint] = certificate;
            }
            if (trusted.ContainsKey(ca.Thumbprint))
            {
                return;
            }
            var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            foreach (var certificate in store.Certificates)
            {
                trusted[certificate.Thumbprint] = certificate;
            }
            store.Close();
            trusted[ca.Thumbprint] = ca;
            var bundle = Path.Combine(_dir, "trust-bundle.pem");
            using (var writer = new StreamWriter(bundle))
            {
                foreach (var certificate in trusted.Values)
                {
                    writer.Write("-----BEGIN CERTIFICATE-----\n{0}\n-----END CERTIFICATE-----\n",
                        Convert.ToBase64String(certificate.RawData, Base64FormattingOptions.InsertLineBreaks));
                }
            }
            Run("cert-sync", "--quiet", "--user", bundle);
            Program.Log("Added the local CA to the trust store of user {0}", Environment.UserName);
        }

        private static void Run(string file, params string[] args)
        {
            var arguments = string.Join(" ", Array.ConvertAll(args, a => a.Contains(" ") ? "\"" + a + "\"" : a));
            var start = new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(file + " " + arguments + " failed: " + error.Result);
                }
            }
        }
    }
}
