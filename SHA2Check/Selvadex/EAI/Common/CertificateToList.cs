/*
 * Wraps a certificate for the list box. ToString shows the subject simple name, the issuer simple
 * name (the true flag selects the issuer) and the expiry as day.month.year without leading zeros.
 */
using System.Security.Cryptography.X509Certificates;

namespace Selvadex.EAI.Common
{
    /// <summary>
    /// Položka seznamu certifikátů. ToString() je řádek, který seznam vykresluje.
    /// </summary>
    public class CertificateToList
    {
        public CertificateToList(X509Certificate2 certificate)
        {
            Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; }

        public override string ToString()
        {
            return $"{Certificate.GetNameInfo(X509NameType.SimpleName, false)} (vydal: {Certificate.GetNameInfo(X509NameType.SimpleName, true)}, platný do: {Certificate.NotAfter:d.M.yyyy})";
        }
    }
}
