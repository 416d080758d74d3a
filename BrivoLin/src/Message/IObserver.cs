/*
 * Receiver that the messenger calls back with each sent message of type T.
 */
namespace BrivoLin.Message
{
    public interface IObserver<T> : IMessageTarget where T : MessageBase
    {
        void HandleMessage(T msg);
    }
}
