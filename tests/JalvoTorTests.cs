/*
 * Checks that JalvoTor, once initialized for the QA telemetry server, turns one insert and one
 * update statistic into events named by kind, in that order. The test expects the Action enum
 * value as text with its underscore turned into a space, and every event flushed after FlushQueue.
 */
using System.Linq;
using JalvoTor;
using MagiTelemetry.Lib;
using Xunit;

namespace BelviLix.Tests
{
    public class JalvoTorTests
    {
        [Fact]
        public void InsertAndUpdateStatisticsReachTheTelemetryClientWithTheActionByName()
        {
            IJalvoTor stats = new JalvoTor.JalvoTor();
            stats.Initialize(TelemetryServer.QA);
            // Only the events added after this count are checked, so events recorded earlier in
            // the same process do not affect the assertions.
            int before = MagiTelemetryClient.Events.Count;

            stats.AddInsertStats(new PluginStats { PluginName = "Shunt", ProductCode = "P1", Action = Action.Insert });
            stats.AddUpdateStats(new PluginStats { PluginName = "Shunt", ProductCode = "P1", Action = Action.Replace_update });
            stats.FlushQueue();

            var sent = MagiTelemetryClient.Events.Skip(before).ToList();
            Assert.Equal(Server.QA, MagiTelemetryClient.Server);
            Assert.Equal(new[] { "BELVILIXPLUGIN_INSERT_PRODUCT", "BELVILIXPLUGIN_UPDATE_PRODUCT" }, sent.Select(e => e.Name));
            Assert.Equal("Insert", sent[0].Data["Action"]);
            Assert.Equal("Replace update", sent[1].Data["Action"]);
            Assert.Equal("P1", sent[1].Data["ProductCode"]);
            Assert.All(sent, e => Assert.True(e.Flushed));
        }
    }
}
