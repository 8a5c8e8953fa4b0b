using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using BririTro.Components;
using Xunit;

namespace BririTro.Tests
{
    public class ServerTests
    {
        [Fact]
        public void The_server_refuses_wrong_domains_unseen_vehicles_and_missing_devices()
        {
            using var session = new Session();
            var url = $"{session.ServerUrl}/V4/";
            Assert.False(DataFetcher.Authenticate(url, "anna", "anna-pass", "south").Result.Success);
            Assert.Equal("Unknown user", new DataFetcher("4", "device", url, "south", 1).GetWarnings().Result.Reason);
            Assert.Equal("DeviceIdentifier is required", new DataFetcher("4", null, url, "north", 1).GetLocalizableObjects().Result.Reason);
            var fetcher = new DataFetcher("4", "device", url, "north", 1);
            Assert.Equal("Unknown vehicle", fetcher.GetLocalizableObjectHistory(url, 201, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow).Result.Reason);
            Assert.Equal(new[] { "Valve 3", "Truck 7" }, fetcher.GetWarnings().Result.Content.Select(w => w.DeviceName));
        }

        [Fact]
        public void History_is_cut_into_movements_at_each_stop_and_gap()
        {
            var data = JsonSerializer.Deserialize<Server.TrackingData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            data.Positions = new[] { (60, 1.0), (55, 2.0), (50, 3.0), (20, 4.0), (18, 5.0), (10, 5.0), (5, 6.0) }
                .Select(p => new Server.Position { Vehicle = 101, MinutesAgo = p.Item1, Latitude = p.Item2, Longitude = p.Item2, Address = $"Place {p.Item2}" }).ToList();
            var dataFile = Path.GetTempFileName();
            File.WriteAllText(dataFile, JsonSerializer.Serialize(data));
            using var session = new Session(dataFile);
            var url = $"{session.ServerUrl}/V4/";
            var to = DateTime.UtcNow;
            var history = new DataFetcher("4", "device", url, "north", 1).GetLocalizableObjectHistory(url, 101, to.AddMinutes(-58), to).Result.Content;
            Assert.Equal(101, history.LocalizableObjectServerId);
            Assert.Equal(to.AddMinutes(-58), history.FromDate, TimeSpan.FromSeconds(1));
            Assert.Equal(new[] { "2,3", "4,5", "5,6" }, history.Movements.Select(m => string.Join(",", m.Positions.Select(p => p.Latitude))));
            Assert.Equal(new long?[] { 1800, 480, null }, history.Movements.Select(m => m.StopData?.StopTime));
            Assert.Equal("Place 3", history.Movements[0].StopData.Address);
            File.Delete(dataFile);
        }
    }
}
