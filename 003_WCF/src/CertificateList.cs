/*
 * Declares CertificateList, a public class that has no members.
 */
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace WCF;

public class CertificateList
{
}
