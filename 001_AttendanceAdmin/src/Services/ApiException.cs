/*
 * Exception that carries a numeric status and a string code along with its message.
 */
namespace AttendanceAdmin.Services;

public class ApiException : Exception
{
    public int Status { get; }
    public string Code { get; }

    public ApiException(int status, string code, string message) : base(message)
    {
        Status = status;
        Code = code;
    }
}
