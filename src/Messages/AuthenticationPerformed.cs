/*
 * Message published after authentication with the resulting AuthenticationToken; its IMessage.Key
 * is "_AuthenticationPerformed", and the parameterless constructor leaves the token null.
 */
namespace BririTro.Messages
{
    public class AuthenticationPerformed : IMessage 
	{
        string IMessage.Key => "_AuthenticationPerformed";

        #region Properties

        public Models.AuthenticationToken AuthenticationToken { get; private set;}

        #endregion

        public AuthenticationPerformed()
        {
        }

        public AuthenticationPerformed(Models.AuthenticationToken authenticationToken)
        {
            AuthenticationToken = authenticationToken;
        }
    }
}
