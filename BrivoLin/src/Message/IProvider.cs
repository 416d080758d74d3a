/*
 * Target that answers the messenger's TryRequest by turning a TIn into a TOut.
 */
namespace BrivoLin.Message
{
    public interface IProvider<out TOut, in TIn> : IMessageTarget
    {
        TOut Provide(TIn o);
    }
}
