/*
 * Exception whose default message reports a wrong cloud account or password.
 */
namespace Zalvetia.Core.exception;

public class CloudAccountPwdException : Exception
{
    public CloudAccountPwdException(string message = "云端账号或密码不正确") : base(message)
    {
    }
}
