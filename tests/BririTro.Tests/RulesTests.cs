/*
 * Unit-level checks of three helpers: Storage groups kept in the CrossSettings file,
 * HexColorConverter's round trip, and how ToHistoryLinesAsTrack splits a track at midnight.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BririTro.Components;
using BririTro.Converters;
using BririTro.Models;
using Plugin.Settings;
using Xamarin.Forms;
using Xunit;

namespace BririTro.Tests
{
    public class RulesTests
    {
        [Fact]
        public void Storage_keeps_each_supported_type_and_refuses_others()
        {
            // Pointing CrossSettings at a fresh temp path and deleting the file makes storage
            // start empty.
            CrossSettings.FilePath = Path.GetTempFileName();
            File.Delete(CrossSettings.FilePath);
            var group = Storage.GetGroup("Rules");
            var id = Guid.NewGuid();
            var when = new DateTime(2026, 3, 5, 14, 30, 0, DateTimeKind.Utc);
            group.Put("Count", 3);
            group.Put("Big", 5L);
            group.Put("Price", 1.25m);
            group.Put("Id", id);
            group.Put("When", when);
            // Int, long, decimal, Guid and DateTime each read back equal to what was written.
            Assert.Equal((3, 5L, 1.25m, id, when), (group.Get<int>("Count"), group.Get<long>("Big"), group.Get<decimal>("Price"), group.Get<Guid>("Id"), group.Get<DateTime>("When")));
            // Keys are kept per group, so "Other" has no "Count" and returns the fallback.
            Assert.Equal("fallback", Storage.GetGroup("Other").Get("Count", "fallback"));
            // Float and object are not supported types: both Put and Get throw a plain Exception.
            Assert.Throws<Exception>(() => group.Put("Ratio", 1.5f));
            Assert.Throws<Exception>(() => group.Get<object>("Count"));
            File.Delete(CrossSettings.FilePath);
        }

        [Fact]
        public void The_hex_colour_converter_turns_a_colour_back_into_hex_text()
        {
            var converter = new HexColorConverter();
            // Text without an alpha part converts; converting back gives "#FF00C000", with full
            // alpha written out, and that text converts to the same colour.
            var colour = converter.Convert("00C000", typeof(Color), null, CultureInfo.InvariantCulture);
            var text = converter.ConvertBack(colour, typeof(string), null, CultureInfo.InvariantCulture);
            Assert.Equal("#FF00C000", text);
            Assert.Equal(colour, converter.Convert(text, typeof(Color), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void A_track_splits_at_midnight_of_its_last_day()
        {
            // A Session is started so the history can be turned into lines on the app's main
            // thread.
            using var session = new Session();
            var history = new LocalizableObjectHistory { ToDate = new DateTime(2026, 3, 5, 14, 30, 0) };
            // The two positions fall one minute either side of midnight of ToDate's day.
            history.Movements.Add(new LocalizableObjectHistoryEvent
            {
                Positions = new List<LocalizableObjectHistoricalPosition>
                {
                    new LocalizableObjectHistoricalPosition { PositionDate = new DateTime(2026, 3, 4, 23, 59, 0), Latitude = 1 },
                    new LocalizableObjectHistoricalPosition { PositionDate = new DateTime(2026, 3, 5, 0, 0, 0), Latitude = 2 }
                }
            });
            // A movement with no positions adds no line.
            history.Movements.Add(new LocalizableObjectHistoryEvent());
            var lines = session.Main(() => history.ToHistoryLinesAsTrack(Color.Violet, Color.Blue));
            // The result is two lines, with one coordinate each, on either side of that midnight.
            Assert.Equal(new[] { "1", "2" }, lines.Select(l => string.Join(",", l.LineCoordinates.Select(p => p.Latitude))));
        }
    }
}
