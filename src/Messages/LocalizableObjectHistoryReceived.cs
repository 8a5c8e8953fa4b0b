/*
 * Message carrying a received LocalizableObjectHistory under the key
 * "_LocalizableObjectHistoryReceived"; History stays null when built with the parameterless
 * constructor.
 */
namespace BririTro.Messages
{
    public class LocalizableObjectHistoryReceived : IMessage
    {
        string IMessage.Key => "_LocalizableObjectHistoryReceived";

        #region Properties

        public Models.LocalizableObjectHistory History { get; private set; }

        #endregion

        public LocalizableObjectHistoryReceived ()
        {
        }

        public LocalizableObjectHistoryReceived(Models.LocalizableObjectHistory history)
        {
            History = history;
        }
    }
}
