namespace BrivoLin.Message
{
    /// <summary>
    /// Marks a type that Messenger can hold as an observer or provider.
    /// </summary>
    public interface IMessageTarget
    {
    }
}
