using System;
namespace BririTro.Models
{
	/// <summary>
	/// A tracked object as the server returns it. A ServerId of -1 means it has not been assigned
	/// by the server yet.
	/// </summary>
	public class LocalizableObject
	{
        #region public
        /// <summary>
        /// Id devuelto por el servidor
        /// </summary>
        public long ServerId { get; set; }

        /// <summary>
        /// Nombre del objeto tal como se configuró en el GPSWOX
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Descripción del objeto tal como se configuró en el GPSWOX
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Nombre del estado actual del objeto
        /// </summary>
        public string StatusName { get; set; }

        /// <summary>
        /// Color del estado del dispositivo representado en hexadecimal
        /// </summary>
        public string StatusColor { get; set; }

        /// <summary>
        /// Identificador del Conductor del vehículo
        /// </summary>
        public string Driver { get; set; }

        /// <summary>
        /// Placa del Vehículo o Móvil
        /// </summary>
        public string Plate { get; set; }

        /// <summary>
        /// Último evento registrado del objeto que se esta consultando
        /// </summary>
        public Event LastEvent { get; set; }

        #endregion

        #region Constructor
        public LocalizableObject()
        {
            ServerId = -1;
            Name = "";
            Description = "";
            StatusName = "";
            // Stored without the leading '#', so anything that parses it as hex has to accept that
            // form.
            StatusColor = "000000"; // #000000
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            // Returns an empty string instead of null, so list and picker displays never show
            // "null".
            return Name ?? "";
        }
        #endregion

        #region Event

        /// <summary>
        /// The last reported position and its readings for the object.
        /// </summary>
        public class Event
        {
            #region Public

            /// <summary>
            /// Latitud en la que se registró la última posición del objeto descrito
            /// </summary>
            public double Latitude { get; set; }

            /// <summary>
            /// Longitud en la que se registró la última posición del objeto descrito
            /// </summary>
            public double Longitude { get; set; }

            /// <summary>
            /// Fecha de la última posición registrada en el GPSWOX, el servidor actualiza
            /// este campo cuando se registran nuevas posiciones para un objeto en la plataforma.
            /// </summary>
            public DateTime EventDate { get; set; }

            /// <summary>
            /// Fecha y hora enviada por el dispositivo GPS cuando reportó su posición
            /// </summary>
            public DateTime PositionDate { get; set; }

            /// <summary>
            /// Orientación del vehículo en grados medidos en sentido de las agujas del reloj con
            /// respecto al Norte. 
            ///  - 0    N 
            ///  - 45   NE 
            ///  - 90   E
            ///  - 135  SE
            ///  - 180  S 
            ///  - 225  SO
            ///  - 270  O
            ///  - 315  NO
            /// </summary>
            public short Direction { get; set; }

            /// <summary>
            /// Velocidad del vehículo reportada por el Dispositivo GPS
            /// </summary>
            public short Speed { get; set; }

            /// <summary>
            /// Dirección física de la última posición reportada por el dispositivo que se esta 
            /// rastreando junto con el objeto.
            /// </summary>
            public string Address { get; set; }

            /// <summary>
            /// Temperatura leída por el dispositivo GPS.
            /// </summary>
            public double? Temperature { get; set; }

            /// <summary>
            /// A coordinate that is exactly 0 on either axis counts as no fix. A real point on the
            /// equator or the prime meridian is therefore treated as invalid too.
            /// </summary>
            public bool IsValidLocation
            {
                get
                {
                    return Latitude != 0.0 && Longitude != 0.0;
                }
            }

            #endregion

            #region Constructor
            public Event()
            {
                Latitude = 0;
                Longitude = 0;
                // Both dates start at the local current time, so an event that was never filled in
                // looks fresh rather than old.
                EventDate = DateTime.Now;
                PositionDate = DateTime.Now;
                Direction = 0;
                Speed = 0;
                Address = "";
            }
            #endregion
        }
        #endregion
    }
}
