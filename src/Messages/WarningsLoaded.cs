/*
 * Message carrying a loaded list of Warning objects under the key "_WarningsLoaded"; the
 * parameterless constructor leaves the list null.
 */
using System.Collections.Generic;
using BririTro.Models;

namespace BririTro.Messages
{
    public class WarningsLoaded : IMessage
    {
        string IMessage.Key => "_WarningsLoaded";

        #region Properties

        public List<Warning> Warnings { get; private set; }

        #endregion

        public WarningsLoaded ()
        {
        }

        public WarningsLoaded(List<Warning> warnings)
        {
            Warnings = warnings;
        }
    }
}
