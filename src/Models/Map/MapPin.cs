/*
 * Custom map pin extended with a list of string tags, starting empty, and a layer name.
 */
using System.Collections.Generic;

using TK.CustomMap;

namespace BririTro.Models.Map
{
    public class MapPin : TKCustomMapPin
    {
        #region Properties

        public List<string> Tags { get; set; } = new List<string>();

        public string LayerName { get; set; }

        #endregion
    }
}
