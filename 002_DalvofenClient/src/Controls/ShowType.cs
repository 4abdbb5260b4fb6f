/*
 * Selects message box indicator style: success, error or loading.
 */
namespace Dalvofen.Client.Controls
{
    public enum ShowType
    {
        Success,
        Error,
        Loading,

    }
}
