/*
 * Exception carrying only a message passed to the Exception base.
 */
namespace Zalvetia.Core.LineControl;

public class NoSuchMethodException : Exception
{
    public NoSuchMethodException(string msg) : base(msg)
    {
    }
}
