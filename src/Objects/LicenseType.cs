/*
 * Lists license kinds. With no XmlEnum attributes, XML uses the member names as written.
 */
namespace Belrezo.Licensing.Objects
{
    public enum LicenseType
    {
        Free,
        Paid,
        Trial,
        NotForResale,
        NFR
    }
}
