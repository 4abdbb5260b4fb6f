/*
 * Carries the result of a connection attempt: whether opening succeeded, plus a ConnectedState
 * value, both set through the constructor.
 */
namespace Dalvofen.Core.Models
{
    public class ConnectMessage
    {
        public ConnectMessage(bool openSuccess, ConnectedState connectedFailedState)
        {
            OpenSuccess = openSuccess;
            ConnectedFailedState = connectedFailedState;
        }

        public bool OpenSuccess { get; set; }
        public ConnectedState ConnectedFailedState { get; set; }
    }
}
