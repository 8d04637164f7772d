// STAND-IN for the digital signature part of Microsoft Office's shared library (Microsoft.Office.Core),
// which comes with Excel and is not on this machine; only what BrileRa.clsExcelInterop calls.
// Add picks the signing certificate as Excel's dialog would: the first certificate of the current
// user's "My" store that is valid now and has its private key (none: Add returns null). Commit saves
// the workbook and signs the saved file's bytes (RSA, SHA-256); the signature is held here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Microsoft.Office.Core
{
    public class Signature
    {
        internal X509Certificate2 certificate;
        internal byte[] value;
    }

    public class SignatureSet
    {
        private readonly Microsoft.Office.Interop.Excel.Workbook workbook;
        internal readonly List<Signature> signatures = new List<Signature>();

        internal SignatureSet(Microsoft.Office.Interop.Excel.Workbook wb) { workbook = wb; }

        public bool ShowSignaturesPane { get; set; }

        public Signature Add()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    if (cert.HasPrivateKey && cert.NotBefore <= DateTime.Now && DateTime.Now <= cert.NotAfter)
                    {
                        Signature sig = new Signature { certificate = cert };
                        signatures.Add(sig);
                        return sig;
                    }
                }
                return null;
            }
            finally
            {
                store.Close();
            }
        }

        public void Commit()
        {
            workbook.Save();
            byte[] content = File.ReadAllBytes(workbook.fullName);
            foreach (Signature sig in signatures)
            {
                if (sig.value != null) continue;
                using (RSA key = sig.certificate.GetRSAPrivateKey())
                    sig.value = key.SignData(content, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }
    }
}
