/*
 * Empty marker interface shared by the three typing text difference structs.
 */
namespace Interfaces
{
    public interface ITypingTextDifference
    {
    }
}
