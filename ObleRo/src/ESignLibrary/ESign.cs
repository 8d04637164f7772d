/*
 * Signs tax declaration files with an X.509 certificate from a Windows store. PDFs get an
 * iTextSharp detached CMS signature, Office Open XML packages get a package signature part built
 * by hand, and XML files get a SignedXml enveloped signature. A certificate is found or picked
 * from the store first and then passed to a signer, and each signer catches exceptions and returns
 * false instead. The static currentDateTime gives the signing time to the PDF and Office signers.
 * The XML entry points share LoadXml and SignXml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;

namespace ESignLibrary
{
    /// <summary>
    /// Signs declarations (PDF, Office packages, XML) with a certificate of the current user's
    /// personal store, where a certificate with its private key stands for the token device.
    /// Each signer returns false on failure.
    /// </summary>
    public class ESign
    {
        /// <summary>
        /// Signing time, set by the caller from the TVAN service or the local clock.
        /// </summary>
        public static DateTime currentDateTime = DateTime.Now;

        /// <summary>
        /// Signature method of every signature built here, which needs an RSA key.
        /// </summary>
        private const string RsaSha256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        /// <summary>
        /// Open Packaging Conventions namespaces and relationship types used to build and link the
        /// package signature.
        /// </summary>
        private const string OpcRelationships = "http://schemas.openxmlformats.org/package/2006/relationships";
        private const string OpcOrigin = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin";
        private const string OpcSignature = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature";
        private const string OpcRelationshipTransform = "http://schemas.openxmlformats.org/package/2006/RelationshipTransform";
        private const string OpcDigSig = "http://schemas.openxmlformats.org/package/2006/digital-signature";

        /// <summary>
        /// Number of certificates in the current user's personal store.
        /// </summary>
        public static int NumberOfWindowCertificate()
        {
            // Counts every certificate, including those without a private key, so the result can
            // be larger than the list GetCertificate offers.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                return store.Certificates.Count;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// First certificate of the store matching findValue, or null when none does.
        /// </summary>
        public static X509Certificate2 FindCertificate(StoreLocation location, StoreName name, X509FindType findType, string findValue)
        {
            X509Store store = new X509Store(name, location);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                // validOnly is false, so expired or untrusted certificates match too; with several
                // matches the first in the collection is returned.
                X509Certificate2Collection found = store.Certificates.Find(findType, findValue, false);
                return found.Count > 0 ? found[0] : null;
            }
            finally
            {
                store.Close();
            }
        }

        public static X509Certificate2 GetCertificate(IntPtr owner)
        {
            return GetCertificate(owner, "Danh sách chữ ký số", "Hãy chọn một chữ ký số");
        }

        /// <summary>
        /// The user picks a certificate that has a private key; null when the pick is cancelled.
        /// </summary>
        public static X509Certificate2 GetCertificate(IntPtr owner, string title, string message)
        {
            X509Certificate2Collection certs = new X509Certificate2Collection();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 c in store.Certificates)
            {
                // Only certificates with a private key can sign, so the others are never offered.
                if (c.HasPrivateKey) certs.Add(c);
            }
            store.Close();
            frmDanhSachChuKySo f = new frmDanhSachChuKySo(certs, title, message);
            // With a zero owner, or a handle that is not a WinForms control, FromHandle gives null
            // and the dialog opens without a parent.
            System.Windows.Forms.Control parent = owner == IntPtr.Zero ? null : System.Windows.Forms.Control.FromHandle(owner);
            // Any result other than OK, including closing the window, counts as a cancel.
            if ((parent == null ? f.ShowDialog() : f.ShowDialog(parent)) != System.Windows.Forms.DialogResult.OK)
                return null;
            return f.Certificate;
        }

        /// <summary>
        /// Signs the PDF src and writes the signed file to dst (src and dst may be the same file).
        /// </summary>
        public static bool ETAXSign(X509Certificate2 cert, string src, string dst)
        {
            try
            {
                byte[] signed;
                // Errors from reading, signing or writing all end as false, and dst is not written
                // when signing fails.
                if (!ETAXSign(cert, File.ReadAllBytes(src), out signed)) return false;
                File.WriteAllBytes(dst, signed);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// PDF signature (PKCS#7 detached, SHA-256) timed with currentDateTime. Earlier
        /// signatures stay valid, since the signature is appended as an incremental update.
        /// </summary>
        public static bool ETAXSign(X509Certificate2 cert, byte[] pdf, out byte[] signed)
        {
            signed = null;
            try
            {
                PdfReader reader = new PdfReader(pdf);
                MemoryStream ms = new MemoryStream();
                // The '\0' keeps the source PDF version and the null temp file keeps the work in
                // memory. Passing true appends the signature as an incremental update instead of
                // rewriting the file.
                PdfStamper stamper = PdfStamper.CreateSignature(reader, ms, '\0', null, true);
                PdfSignatureAppearance sap = stamper.SignatureAppearance;
                sap.SignDate = currentDateTime;
                sap.Reason = "Ký điện tử tờ khai thuế";
                // The chain holds only the signing certificate, converted to BouncyCastle form
                // from its DER bytes, so no issuer certificates are embedded.
                Org.BouncyCastle.X509.X509Certificate[] chain = { new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData) };
                // No CRL, OCSP or timestamp clients are passed, so the only time recorded is
                // SignDate from currentDateTime. An estimated size of 0 lets iTextSharp reserve
                // the space itself.
                MakeSignature.SignDetached(sap, new X509Certificate2Signature(cert, "SHA-256"), chain, null, null, null, 0, CryptoStandard.Cms);
                // ms holds the complete signed file here because SignDetached closes the stamper.
                signed = ms.ToArray();
                return true;
            }
            catch
            {
                signed = null;
                return false;
            }
        }

        /// <summary>
        /// Office Open XML package signature (.xlsx, .docx), written into the package in place:
        /// /_xmlsignatures/origin.sigs and a sigN.xml whose manifest holds the digest of every part.
        /// </summary>
        public static bool SignOfficeDocument(string path, X509Certificate2 cert)
        {
            try
            {
                using (Package package = Package.Open(path, FileMode.Open, FileAccess.ReadWrite))
                {
                    // The origin part is shared by all signatures of the package. It is created,
                    // together with its package-level relationship, only when no signature exists
                    // yet.
                    Uri originUri = new Uri("/_xmlsignatures/origin.sigs", UriKind.Relative);
                    PackagePart origin;
                    if (package.PartExists(originUri))
                        origin = package.GetPart(originUri);
                    else
                    {
                        origin = package.CreatePart(originUri, "application/vnd.openxmlformats-package.digital-signature-origin", CompressionOption.NotCompressed);
                        package.CreateRelationship(originUri, TargetMode.Internal, OpcOrigin);
                    }
                    // Finds the first unused number: with sig1.xml and sig2.xml present, n ends at
                    // 3.
                    int n = 1;
                    while (package.PartExists(new Uri("/_xmlsignatures/sig" + n + ".xml", UriKind.Relative))) n++;
                    Uri sigUri = new Uri("/_xmlsignatures/sig" + n + ".xml", UriKind.Relative);

                    XmlDocument doc = new XmlDocument();
                    doc.PreserveWhitespace = true;
                    // The Manifest and its References are created by doc but not appended to it;
                    // they reach the signature through the DataObject below.
                    XmlElement manifest = doc.CreateElement("Manifest", SignedXml.XmlDsigNamespaceUrl);
                    foreach (PackagePart part in package.GetParts())
                    {
                        string name = part.Uri.OriginalString;
                        // Parts under /_xmlsignatures/, including the origin and its
                        // relationships, are left out of the manifest, so earlier signature parts
                        // are not covered by this one.
                        if (name.StartsWith("/_xmlsignatures/", StringComparison.OrdinalIgnoreCase) || part.Uri == originUri) continue;
                        byte[] content;
                        using (Stream s = part.GetStream(FileMode.Open, FileAccess.Read))
                        {
                            MemoryStream m = new MemoryStream();
                            s.CopyTo(m);
                            content = m.ToArray();
                        }
                        XmlElement reference = doc.CreateElement("Reference", SignedXml.XmlDsigNamespaceUrl);
                        // The reference names the part and its content type, as the part name
                        // followed by ?ContentType= and the type.
                        reference.SetAttribute("URI", name + "?ContentType=" + part.ContentType);
                        if (part.ContentType == "application/vnd.openxmlformats-package.relationships+xml")
                        {
                            // Relationship parts are signed through the relationship transform.
                            XmlDocument rels = new XmlDocument();
                            rels.Load(new MemoryStream(content));
                            XmlElement transforms = doc.CreateElement("Transforms", SignedXml.XmlDsigNamespaceUrl);
                            XmlElement relTransform = doc.CreateElement("Transform", SignedXml.XmlDsigNamespaceUrl);
                            relTransform.SetAttribute("Algorithm", OpcRelationshipTransform);
                            // For relationship parts the digest is taken over the transformed
                            // canonical bytes instead of the raw stream. The call also adds the
                            // RelationshipReference elements to relTransform.
                            content = TransformRelationships(rels, relTransform, doc);
                            transforms.AppendChild(relTransform);
                            XmlElement c14n = doc.CreateElement("Transform", SignedXml.XmlDsigNamespaceUrl);
                            c14n.SetAttribute("Algorithm", SignedXml.XmlDsigC14NTransformUrl);
                            transforms.AppendChild(c14n);
                            reference.AppendChild(transforms);
                        }
                        XmlElement digestMethod = doc.CreateElement("DigestMethod", SignedXml.XmlDsigNamespaceUrl);
                        digestMethod.SetAttribute("Algorithm", SignedXml.XmlDsigSHA256Url);
                        reference.AppendChild(digestMethod);
                        XmlElement digestValue = doc.CreateElement("DigestValue", SignedXml.XmlDsigNamespaceUrl);
                        // SHA-256 of the part's bytes, Base64 encoded, matching the DigestMethod
                        // set just above.
                        using (SHA256 sha = SHA256.Create())
                            digestValue.InnerText = Convert.ToBase64String(sha.ComputeHash(content));
                        reference.AppendChild(digestValue);
                        manifest.AppendChild(reference);
                    }

                    XmlElement properties = doc.CreateElement("SignatureProperties", SignedXml.XmlDsigNamespaceUrl);
                    XmlElement property = doc.CreateElement("SignatureProperty", SignedXml.XmlDsigNamespaceUrl);
                    property.SetAttribute("Id", "idSignatureTime");
                    // The property points at the signature through the Id that is set on it
                    // further down.
                    property.SetAttribute("Target", "#idPackageSignature");
                    XmlElement time = doc.CreateElement("mdssi", "SignatureTime", OpcDigSig);
                    XmlElement format = doc.CreateElement("mdssi", "Format", OpcDigSig);
                    format.InnerText = "YYYY-MM-DDThh:mm:ssTZD";
                    XmlElement value = doc.CreateElement("mdssi", "Value", OpcDigSig);
                    // Written in UTC with a literal Z, so a local time seven hours ahead of UTC is
                    // shifted back seven hours before formatting.
                    value.InnerText = currentDateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                    time.AppendChild(format);
                    time.AppendChild(value);
                    property.AppendChild(time);
                    properties.AppendChild(property);

                    DataObject packageObject = new DataObject();
                    packageObject.Id = "idPackageObject";
                    XmlElement holder = doc.CreateElement("holder");
                    holder.AppendChild(manifest);
                    holder.AppendChild(properties);
                    // Data takes the holder's children, so Manifest and SignatureProperties become
                    // direct children of the Object element and the holder itself is not written.
                    packageObject.Data = holder.ChildNodes;

                    SignedXml signedXml = new SignedXml(doc);
                    signedXml.SigningKey = cert.PrivateKey;
                    signedXml.SignedInfo.SignatureMethod = RsaSha256;
                    signedXml.Signature.Id = "idPackageSignature";
                    signedXml.AddObject(packageObject);
                    // The only reference SignedXml digests is this one, to the Object by Id; the
                    // parts themselves are covered through the digests in its Manifest.
                    Reference objectReference = new Reference("#idPackageObject");
                    objectReference.Type = "http://www.w3.org/2000/09/xmldsig#Object";
                    objectReference.DigestMethod = SignedXml.XmlDsigSHA256Url;
                    objectReference.AddTransform(new XmlDsigC14NTransform());
                    signedXml.AddReference(objectReference);
                    KeyInfo keyInfo = new KeyInfo();
                    keyInfo.AddClause(new KeyInfoX509Data(cert));
                    signedXml.KeyInfo = keyInfo;
                    // doc has no content yet, so the #idPackageObject reference is resolved
                    // against the Object that was added to the signature.
                    signedXml.ComputeSignature();
                    // The signature becomes the root of the empty doc, and that is the whole
                    // content of the sigN.xml part.
                    doc.AppendChild(doc.ImportNode(signedXml.GetXml(), true));

                    // The signature part is written before the origin relationship that points to
                    // it; both are saved when the package is disposed at the end of the using
                    // block.
                    PackagePart sigPart = package.CreatePart(sigUri, "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml", CompressionOption.Maximum);
                    using (Stream s = sigPart.GetStream(FileMode.Create, FileAccess.Write))
                        doc.Save(s);
                    origin.CreateRelationship(sigUri, TargetMode.Internal, OpcSignature);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The relationship transform over every relationship of a part: the relationships sorted
        /// by Id, TargetMode made explicit, then canonicalized. The RelationshipReference
        /// elements naming them are added to relTransform.
        /// </summary>
        private static byte[] TransformRelationships(XmlDocument rels, XmlElement relTransform, XmlDocument doc)
        {
            // Ordinal order on Id; when an Id repeats, only the last Relationship with it is kept.
            SortedList<string, XmlElement> sorted = new SortedList<string, XmlElement>(StringComparer.Ordinal);
            // Only Relationship elements in the package relationships namespace are taken; any
            // other element is left out of the digest.
            foreach (XmlElement r in rels.GetElementsByTagName("Relationship", OpcRelationships))
                sorted[r.GetAttribute("Id")] = r;
            XmlDocument result = new XmlDocument();
            XmlElement root = result.CreateElement("Relationships", OpcRelationships);
            result.AppendChild(root);
            foreach (XmlElement r in sorted.Values)
            {
                XmlElement relReference = doc.CreateElement("mdssi", "RelationshipReference", OpcDigSig);
                relReference.SetAttribute("SourceId", r.GetAttribute("Id"));
                relTransform.AppendChild(relReference);
                XmlElement copy = result.CreateElement("Relationship", OpcRelationships);
                copy.SetAttribute("Id", r.GetAttribute("Id"));
                copy.SetAttribute("Target", r.GetAttribute("Target"));
                // A missing TargetMode is written as Internal, its default, so both spellings of a
                // relationship digest the same.
                copy.SetAttribute("TargetMode", r.HasAttribute("TargetMode") ? r.GetAttribute("TargetMode") : "Internal");
                copy.SetAttribute("Type", r.GetAttribute("Type"));
                root.AppendChild(copy);
            }
            // Canonical XML without comments gives the bytes that are hashed; the cast relies on
            // GetOutput returning a MemoryStream when a Stream is requested.
            XmlDsigC14NTransform c14n = new XmlDsigC14NTransform();
            c14n.LoadInput(result);
            MemoryStream output = (MemoryStream)c14n.GetOutput(typeof(Stream));
            return output.ToArray();
        }

        /// <summary>
        /// Enveloped XML signature over the whole document, put under its root element.
        /// </summary>
        public static bool SignXmlDocument(string path, X509Certificate2 cert)
        {
            try
            {
                XmlDocument doc = LoadXml(File.ReadAllBytes(path));
                // This path puts the signature under the root element and includes the
                // certificate.
                if (!SignXml(doc, doc.DocumentElement, cert, true, null)) return false;
                doc.Save(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Enveloped XML signature for the electronic tax forms: the signature is put under the
        /// element tag inside the element parentTag (under the root when both are empty).
        /// includeCertificate puts the certificate in the signature's KeyInfo.
        /// </summary>
        public static bool SignXmlDocument_NTDT(byte[] xml, X509Certificate2 cert, out byte[] signed, string parentTag, string tag, bool includeCertificate)
        {
            signed = null;
            try
            {
                XmlDocument doc = LoadXml(xml);
                XmlElement target = doc.DocumentElement;
                // Once either tag is given the root is no longer used: if no matching element is
                // found, the call returns false.
                if (!string.IsNullOrEmpty(parentTag) || !string.IsNullOrEmpty(tag))
                {
                    target = null;
                    foreach (XmlNode parent in doc.GetElementsByTagName(parentTag))
                    {
                        foreach (XmlNode child in parent.ChildNodes)
                        {
                            // Every matching child is visited and the last one found wins, across
                            // all parentTag elements.
                            if (child.NodeType == XmlNodeType.Element && child.LocalName == tag) target = (XmlElement)child;
                        }
                    }
                    if (target == null) return false;
                }
                if (!SignXml(doc, target, cert, includeCertificate, null)) return false;
                MemoryStream ms = new MemoryStream();
                doc.Save(ms);
                signed = ms.ToArray();
                return true;
            }
            catch
            {
                signed = null;
                return false;
            }
        }

        /// <summary>
        /// Enveloped XML signature for the TVAN registration forms (sendType G12 / G13); the
        /// signature carries the sendType as its Id.
        /// </summary>
        public static bool SignXmlDocumentDKTvan(string path, X509Certificate2 cert, string sendType)
        {
            try
            {
                XmlDocument doc = LoadXml(File.ReadAllBytes(path));
                // sendType becomes the Signature element's Id; an empty sendType leaves the
                // signature without an Id.
                if (!SignXml(doc, doc.DocumentElement, cert, true, sendType)) return false;
                doc.Save(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static XmlDocument LoadXml(byte[] xml)
        {
            XmlDocument doc = new XmlDocument();
            // Whitespace is kept so the content is digested as loaded and the saved file keeps its
            // layout.
            doc.PreserveWhitespace = true;
            doc.Load(new MemoryStream(xml));
            return doc;
        }

        private static bool SignXml(XmlDocument doc, XmlElement target, X509Certificate2 cert, bool includeCertificate, string id)
        {
            // A missing certificate, or one without a private key, gives false instead of an
            // exception.
            if (cert == null || !cert.HasPrivateKey) return false;
            SignedXml signedXml = new SignedXml(doc);
            signedXml.SigningKey = cert.PrivateKey;
            signedXml.SignedInfo.SignatureMethod = RsaSha256;
            if (!string.IsNullOrEmpty(id)) signedXml.Signature.Id = id;
            // The empty URI covers the whole document. The enveloped transform removes the
            // Signature element when the digest is checked, so appending it afterwards under
            // target leaves the digest unchanged.
            Reference reference = new Reference("");
            reference.DigestMethod = SignedXml.XmlDsigSHA256Url;
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            if (includeCertificate)
            {
                KeyInfo keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(cert));
                signedXml.KeyInfo = keyInfo;
            }
            signedXml.ComputeSignature();
            // target may be any element of doc, not only the root; ImportNode brings the signature
            // into doc before it is appended.
            target.AppendChild(doc.ImportNode(signedXml.GetXml(), true));
            return true;
        }
    }
}
