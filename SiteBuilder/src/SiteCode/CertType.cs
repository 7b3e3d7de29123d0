/*
 * Numeric codes stored in tbl_Cert.CertType: 1 for business qualification, 2 for production
 * licence.
 */
namespace SiteBuilder.Web
{
    /// <summary>
    /// 证书类型（tbl_Cert.CertType）
    /// </summary>
    public enum CertType
    {
        经营资质 = 1,
        生产许可 = 2
    }
}
