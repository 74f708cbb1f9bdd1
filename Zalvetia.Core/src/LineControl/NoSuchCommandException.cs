/*
 * Thrown by LcpImp.ToByte and FromByte when no handler exists for a command code.
 */
namespace Zalvetia.Core.LineControl;

public class NoSuchCommandException : Exception
{
    public NoSuchCommandException(string msg) : base(msg)
    {
    }
}
