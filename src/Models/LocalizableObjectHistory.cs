/*
 * Data model for an object's position history over a date range and its conversion into map
 * polylines. A history holds movement events, each with an optional list of timestamped positions
 * and stop data; the JSON names Date, Lat, Lon and ObjectId map onto the position and id
 * properties. ToHistoryLines draws every position as one line, while ToHistoryLinesAsTrack splits
 * the positions into two lines at midnight of ToDate's day. Both copy the object's server id onto
 * each line.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BririTro.Models.Map;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
namespace BririTro.Models
{
    public class LocalizableObjectHistoricalStopData
    {
        public long StopTime { get; set; }
        public string Address { get; set; }
    }

    public class LocalizableObjectHistoricalPosition
    {
        /// <summary>
        /// Fecha registrada por el equipo que capturó la posición
        /// </summary>
        [JsonProperty("Date")]
        public DateTime PositionDate { get; set; }

        /// <summary>
        /// Latitud registrada por el equipo que capturó la posición
        /// </summary>
        [JsonProperty("Lat")]
        public double Latitude { get; set; }

        /// <summary>
        /// Longitud registrada por el equipo que capturó la posición
        /// </summary>
        [JsonProperty("Lon")]
        public double Longitude { get; set; }
    }

    public class LocalizableObjectHistoryEvent
    {
        public List<LocalizableObjectHistoricalPosition> Positions { get; set; }
        public LocalizableObjectHistoricalStopData StopData { get; set; }
    }

    public class LocalizableObjectHistory
    {
        /// <summary>
        /// Id del objeto que se quiere rastrear
        /// </summary>
        [JsonProperty("ObjectId")]
        public long LocalizableObjectServerId { get; set; } = -1;

        /// <summary>
        /// Fecha mas antigua del rango de fechas que se quiere consultar
        /// </summary>
        public DateTime FromDate { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Fecha mas reciente del rango de fechas que se quiere consultar
        /// </summary>
        public DateTime ToDate { get; set; } = DateTime.MinValue;


        /// <summary>
        /// Get-only and created empty, so the list is filled in place and never replaced.
        /// </summary>
        public List<LocalizableObjectHistoryEvent> Movements { get; } = new List<LocalizableObjectHistoryEvent>();

        public List<HistoryLine> ToHistoryLinesAsTrack(Color yesterdayColor, Color todayColor)
        {
            // Line width is taken from PlatformSwitcher with 5 given for iOS and 10 for Android;
            // both lines get the same width.
            HistoryLine yesterdayTrack = new HistoryLine ()
            {
                Color = yesterdayColor,
                LineWidth = PlatformSwitcher.On<int> (Device.iOS, 5).On (Device.Android, 10).Value,
                LocalizableObjectServerId = LocalizableObjectServerId
            };

            HistoryLine todayTrack = new HistoryLine ()
            {
                Color = todayColor,
                LineWidth = PlatformSwitcher.On<int> (Device.iOS, 5).On (Device.Android, 10).Value,
                LocalizableObjectServerId = LocalizableObjectServerId
            };

            // Positions stamped before midnight at the start of ToDate's day go to the first line,
            // the rest to the second: with ToDate at 15:30, a position at 23:59 the previous day
            // is in the first line and one at 00:00 in the second. Every earlier day lands in the
            // first line too.
            DateTime todayStart = ToDate.Date;

            foreach (LocalizableObjectHistoryEvent movementEvent in Movements) {
                // Events without positions are skipped, and stop data is not drawn.
                if (movementEvent.Positions != null) {
                    foreach (LocalizableObjectHistoricalPosition position in movementEvent.Positions) {
                        (position.PositionDate < todayStart ? yesterdayTrack : todayTrack).LineCoordinates.Add (new Position (position.Latitude, position.Longitude));
                    }
                }

            }

            // Both lines are returned in fixed order, earlier first, even when one has no
            // coordinates.
            var historyLines = new List<HistoryLine>();
            historyLines.Add(yesterdayTrack);
            historyLines.Add(todayTrack);

            return historyLines;
        }

        public List<HistoryLine> ToHistoryLines(Color lineColor)
        {
            HistoryLine newHistoryLine = new HistoryLine()
            {
                Color = lineColor,
                LineWidth = PlatformSwitcher.On<int>(Device.iOS, 5).On(Device.Android, 10).Value,
                LocalizableObjectServerId = LocalizableObjectServerId
            };

            foreach (LocalizableObjectHistoryEvent movementEvent in Movements)
            {
                if (movementEvent.Positions != null) {
                    foreach (LocalizableObjectHistoricalPosition position in movementEvent.Positions)
                    {
                        newHistoryLine.LineCoordinates.Add(new Position(position.Latitude, position.Longitude));
                    }
                }

            }

            var historyLines = new List<HistoryLine>();
            historyLines.Add(newHistoryLine);

            return historyLines;
        }
    }
}
