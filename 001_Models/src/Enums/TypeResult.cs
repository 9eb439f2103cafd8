/*
 * Typing results; default(TypeResult) is Correct, not None, since None is declared last as 3.
 */
namespace Enums
{
    public enum TypeResult
    {
        Correct,
        Incorrect,
        Finished,
        None,
    }
}
