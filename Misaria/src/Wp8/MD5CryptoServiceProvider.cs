/*
 * Declares an MD5 subclass in Wp8 that adds no members.
 */
namespace Wp8 { 
    public class MD5CryptoServiceProvider : MD5
    {
    }
}
