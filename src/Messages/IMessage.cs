namespace BririTro.Messages
{
    /// <summary>
    /// A message sent through MessagingCenterEx. The Key is the MessagingCenter message name, so
    /// it must be unique among messages.
    /// </summary>
    public interface IMessage
    {
        string Key { get; }
    }
}
