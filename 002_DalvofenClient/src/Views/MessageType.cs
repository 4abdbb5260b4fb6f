/*
 * Which account flow a message concerns: login, register, password reset.
 */
namespace Dalvofen.Client.Views
{
    public enum MessageType
    {
        Login,
        Register,
        ResetPassword
    }
}
