/*
 * Map polyline that also records which object it belongs to and a date range; the id defaults to
 * -1 and both dates to DateTime.MinValue.
 */
using System;
using TK.CustomMap;
using TK.CustomMap.Overlays;

namespace BririTro.Models.Map
{
    public class HistoryLine : TKPolyline
    {
        #region Properties

        #region Settings
        public long LocalizableObjectServerId { get; set; } = -1;

        public DateTime FromDate { get; set; } = DateTime.MinValue;

        public DateTime ToDate { get; set; } = DateTime.MinValue;
        #endregion

        #endregion
    }
}
