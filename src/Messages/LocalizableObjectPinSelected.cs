/*
 * Message for a LocalizableObject whose map pin was selected, keyed
 * "_LocalizableObjectPinSelected"; the object is null when the parameterless constructor is used.
 */
namespace BririTro.Messages
{
    public class LocalizableObjectPinSelected : IMessage
    {
        string IMessage.Key => "_LocalizableObjectPinSelected";

        #region Properties

        public Models.LocalizableObject LocalizableObject { get; private set; }

        #endregion

        public LocalizableObjectPinSelected ()
        {
        }

        public LocalizableObjectPinSelected(Models.LocalizableObject localizableObject)
        {
            LocalizableObject = localizableObject;
        }
    }
}
