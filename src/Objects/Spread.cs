/*
 * Declares a public class with no members, fields or behavior.
 */
namespace Ixvera.Dorronex.Sheela.Lib.Objects
{
    public class Spread
    {
    }
}
