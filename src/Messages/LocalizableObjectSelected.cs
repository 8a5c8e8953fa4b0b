/*
 * Message for a selected LocalizableObject, keyed "_LocalizableObjectSelected"; the setter is
 * private, so only the constructor sets it, and the parameterless one leaves it null.
 */
namespace BririTro.Messages
{
    public class LocalizableObjectSelected : IMessage
    {
        string IMessage.Key => "_LocalizableObjectSelected";

        #region Properties

        public Models.LocalizableObject LocalizableObject { get; private set; }

        #endregion

        public LocalizableObjectSelected()
        {
        }

        public LocalizableObjectSelected(Models.LocalizableObject localizableObject)
        {
            LocalizableObject = localizableObject;
        }
    }
}
