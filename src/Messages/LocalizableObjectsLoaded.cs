/*
 * Message carrying a loaded list of LocalizableObjects under the key "_LocalizableObjectsLoaded";
 * the list reference is stored as passed and stays null with the parameterless constructor.
 */
using System.Collections.Generic;
using BririTro.Models;

namespace BririTro.Messages
{
	public class LocalizableObjectsLoaded : IMessage 
	{
        string IMessage.Key => "_LocalizableObjectsLoaded";

        #region Properties

        public List<Models.LocalizableObject> LocalizableObjects { get; private set;}

        #endregion

		public LocalizableObjectsLoaded ()
		{
		}

        public LocalizableObjectsLoaded(List<Models.LocalizableObject> localizableObjects)
        {
            LocalizableObjects = localizableObjects;
        }
	}
}
