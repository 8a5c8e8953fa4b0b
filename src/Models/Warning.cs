/*
 * Plain data for one warning: its server id, the device id and name, event date, description, a
 * WorkingOn flag, a colour string and coordinates.
 */
using System;

namespace BririTro.Models
{
    public class Warning
    {
        public long ServerId { get; set; }

        public long DeviceId { get; set; }

        public string DeviceName { get; set; }

        public DateTime EventDate { get; set; }

        public string Description { get; set; }

        public bool WorkingOn { get; set; }

        public string Color { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
