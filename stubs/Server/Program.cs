// Replacement of the tracking server's API that the app's DataFetcher calls. Every answer is
// computed from the data file (--data, else data.json beside the server); its times are minutes
// before the server started.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Server
{
    public class User
    {
        public string Domain { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public long Id { get; set; }
        public string DisplayName { get; set; }
        public bool IsAdmin { get; set; }
    }

    public class Vehicle
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Plate { get; set; }
        public string Driver { get; set; }
        public string Description { get; set; }
        public string StatusName { get; set; }
        public string StatusColor { get; set; }
        public List<long> Users { get; set; }
    }

    public class Position
    {
        public long Vehicle { get; set; }
        public double MinutesAgo { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public short Speed { get; set; }
        public short Direction { get; set; }
        public string Address { get; set; }
        public double? Temperature { get; set; }
    }

    public class Alert
    {
        public long Vehicle { get; set; }
        public double MinutesAgo { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public bool WorkingOn { get; set; }
    }

    public class TrackingData
    {
        public List<User> Users { get; set; }
        public List<Vehicle> Vehicles { get; set; }
        public List<Position> Positions { get; set; }
        public List<Alert> Alerts { get; set; }
    }

    public static class TrackingServer
    {
        /// <summary>
        /// A longer time than this between two positions counts as a stop.
        /// </summary>
        static readonly TimeSpan GAP = TimeSpan.FromMinutes(20);

        public static void Main(string[] args) => Create(args).Run();

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            var data = JsonSerializer.Deserialize<TrackingData>(File.ReadAllText(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
            var start = DateTime.UtcNow;
            DateTime TimeOf(double minutesAgo) => start.AddMinutes(-minutesAgo);

            var api = app.MapGroup("/{version}/API");

            api.MapPost("/Authenticate", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (string.IsNullOrEmpty(request.Query["DeviceIdentifier"]))
                    return Refuse("DeviceIdentifier is required");
                var user = data.Users.FirstOrDefault(u => string.Equals(u.Domain, request.Query["WAYDomain"], StringComparison.OrdinalIgnoreCase)
                    && string.Equals(u.UserName, form["userName"], StringComparison.OrdinalIgnoreCase) && u.Password == form["password"]);
                if (user == null)
                    return Refuse("Wrong domain, user name or password");
                return Answer(new { UserId = user.Id, user.UserName, user.DisplayName, user.IsAdmin, AccessToken = Guid.NewGuid().ToString("N"), ExpiresAt = DateTime.UtcNow.AddDays(1) });
            });

            api.MapGet("/GetLocalizableObjects", (HttpRequest request) =>
            {
                var user = FindUser(data, request, out var reason);
                if (user == null)
                    return Refuse(reason);
                return Answer(VehiclesOf(data, user).Select(v =>
                {
                    var last = LastPosition(data, v.Id);
                    return new
                    {
                        ServerId = v.Id, v.Name, v.Description, v.StatusName, v.StatusColor, v.Driver, v.Plate,
                        LastEvent = last == null ? null : new
                        {
                            EventDate = TimeOf(last.MinutesAgo), PositionDate = TimeOf(last.MinutesAgo),
                            last.Latitude, last.Longitude, last.Direction, last.Speed, last.Address, last.Temperature
                        }
                    };
                }).ToList());
            });

            api.MapGet("/GetWarnings", (HttpRequest request) =>
            {
                var user = FindUser(data, request, out var reason);
                if (user == null)
                    return Refuse(reason);
                var vehicles = VehiclesOf(data, user).ToList();
                return Answer(data.Alerts.Select((a, index) => (Alert: a, ServerId: index + 1L)).SelectMany(a => vehicles.Where(v => v.Id == a.Alert.Vehicle).Select(v =>
                {
                    var last = LastPosition(data, v.Id);
                    return new
                    {
                        a.ServerId, DeviceId = v.Id, DeviceName = v.Name, EventDate = TimeOf(a.Alert.MinutesAgo), a.Alert.Description,
                        a.Alert.WorkingOn, a.Alert.Color, Latitude = last?.Latitude ?? 0, Longitude = last?.Longitude ?? 0
                    };
                })).ToList());
            });

            api.MapPost("/GetLocalizableObjectHistory", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var user = FindUser(data, request, out var reason);
                if (user == null)
                    return Refuse(reason);
                var vehicle = VehiclesOf(data, user).FirstOrDefault(v => v.Id.ToString(CultureInfo.InvariantCulture) == form["idObject"]);
                if (vehicle == null)
                    return Refuse("Unknown vehicle");
                var fromDate = ParseDate(form["fromDate"]);
                var toDate = ParseDate(form["toDate"]);
                var points = data.Positions.Where(p => p.Vehicle == vehicle.Id)
                    .Select(p => (Position: p, Date: TimeOf(p.MinutesAgo)))
                    .Where(p => p.Date >= fromDate && p.Date <= toDate).OrderBy(p => p.Date).ToList();

                // A stop, consecutive positions at one place or a gap in time after a position, starts a
                // new movement at the stop's position, with the stop's length and address as its StopData.
                // The positions before the first stop make a movement with no StopData.
                var movements = new List<object>();
                var current = new List<object>();
                object stopData = null;
                for (int i = 0; i < points.Count; i++)
                {
                    int last = i;
                    while (last + 1 < points.Count && points[last + 1].Position.Latitude == points[i].Position.Latitude && points[last + 1].Position.Longitude == points[i].Position.Longitude)
                        last++;
                    bool gap = last + 1 < points.Count && points[last + 1].Date - points[last].Date > GAP;
                    if (last > i || gap)
                    {
                        if (current.Count > 0)
                            movements.Add(new { Positions = current, StopData = stopData });
                        var stopEnd = gap ? points[last + 1].Date : points[last].Date;
                        current = new List<object>();
                        stopData = new { StopTime = (long)(stopEnd - points[i].Date).TotalSeconds, points[i].Position.Address };
                    }
                    for (int j = i; j <= last; j++)
                        current.Add(new { points[j].Date, Lat = points[j].Position.Latitude, Lon = points[j].Position.Longitude });
                    i = last;
                }
                if (current.Count > 0)
                    movements.Add(new { Positions = current, StopData = stopData });

                return Answer(new { ObjectId = vehicle.Id, FromDate = fromDate, ToDate = toDate, Movements = movements });
            });

            return app;
        }

        static IResult Answer(object content) => Results.Json(new { Success = true, Reason = "", Content = content });

        static IResult Refuse(string reason) => Results.Json(new { Success = false, Reason = reason, Content = (object)null });

        /// <summary>
        /// Dates come as the client writes them with the invariant culture, in UTC.
        /// </summary>
        static DateTime ParseDate(string value) => DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

        static User FindUser(TrackingData data, HttpRequest request, out string reason)
        {
            reason = "Unknown user";
            if (string.IsNullOrEmpty(request.Query["DeviceIdentifier"]))
            {
                reason = "DeviceIdentifier is required";
                return null;
            }
            return data.Users.FirstOrDefault(u => string.Equals(u.Domain, request.Query["WAYDomain"], StringComparison.OrdinalIgnoreCase)
                && u.Id.ToString(CultureInfo.InvariantCulture) == request.Query["UserId"]);
        }

        static Position LastPosition(TrackingData data, long vehicleId) => data.Positions.Where(p => p.Vehicle == vehicleId).OrderBy(p => p.MinutesAgo).FirstOrDefault();

        static IEnumerable<Vehicle> VehiclesOf(TrackingData data, User user) => data.Vehicles.Where(v => v.Users.Contains(user.Id));
    }
}
