/*
 * Exception carrying a numeric error code and message; the message is not passed to the base
 * Exception, so ToString prints both fields, the default Message and no stack trace.
 */
using System;

namespace Google.Play.Games.Service.MibeRa
{
public class GdsException : Exception
{
    public GdsException(int errorCode, string errorMessage)
    {
        ErrorCode = errorCode;
        ErrorMessage = errorMessage;
    }

    public int ErrorCode { get; init; }
    public string ErrorMessage { get; init; }

    public override string ToString()
    {
        return $"GdsException: error code: {ErrorCode} - error message {ErrorMessage} - {Message}";
    }
}
}
