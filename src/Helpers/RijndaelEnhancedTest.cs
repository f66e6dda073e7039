/*
 * Declares an empty public class that has no members.
 */
namespace Belrezo.Licensing.Helpers
{
    public class RijndaelEnhancedTest
    {

    }
}
