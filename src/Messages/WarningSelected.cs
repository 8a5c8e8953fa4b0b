/*
 * Message for a selected Warning, keyed "_WarningSelected"; Warning is null after the
 * parameterless constructor.
 */
namespace BririTro.Messages
{
    public class WarningSelected : IMessage
    {
        string IMessage.Key => "_WarningSelected";

        #region Properties

        public Models.Warning Warning { get; private set; }

        #endregion

        public WarningSelected ()
        {
        }

        public WarningSelected(Models.Warning warning)
        {
            Warning = warning;
        }
    }
}
