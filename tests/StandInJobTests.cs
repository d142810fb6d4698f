/*
 * Three xUnit tests check the library's logging, a transaction's key-value store and its time-zone
 * lookups, each against the running configuration and database. Each test first calls a Web helper
 * so that HttpContext.Current holds a fresh request with an InProc session before any library call
 * is made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Xunit;
using Zaltevan.Evolution.EvolutionLibrary;

namespace EvolutionLibrary.Tests
{
    public class TracesTests
    {
        [Fact]
        public void Info_WritesTheLineToTheLogFile_AndASmallLogBytesRollsItOver()
        {
            Web.Request();
            string log = Path.GetFullPath(Path.Combine("logs", "tests.log"));
            // A new Guid per run ensures that a line left by an earlier run cannot satisfy the
            // assertion below.
            string marker = "marker " + Guid.NewGuid();

            Traces.Info(marker);
            Assert.Contains(File.ReadAllLines(log), l => l.Contains("INFO") && l.EndsWith(marker));

            // Sixty 100-character lines add over 6000 characters, more than the 4000 the live file
            // may keep, so at least one rollover to ".1" must happen, while ".3" must still be
            // absent.
            for (int i = 0; i < 60; i++)
                Traces.Debug(new string('x', 100));
            Assert.True(File.Exists(log + ".1"));
            Assert.False(File.Exists(log + ".3"));
            Assert.InRange(new FileInfo(log).Length, 1, 4000);
        }
    }

    public class KeyValueCollectionTests
    {
        [Fact]
        public void SetGetAndCollection_KeepTheTransactionsKeyValues()
        {
            // The contact query string supplies the ids that EvoAPI.Init reads to set up the
            // transaction.
            Web.Request(Web.Contact);
            EvoAPI.Init(HttpContext.Current.Request.QueryString);
            var kv = EvoAPI.Transaction.KeyValueCollection;

            Assert.True(kv.SetValue("Pedido.Id", "77"));
            Assert.True(kv.SetValue("Pedido.Importe", "19.90"));
            Assert.True(kv.SetValue("Otro", "x"));

            Assert.True(kv.GetValue("Pedido.Id", out string value));
            Assert.Equal("77", value);
            // Only keys starting with "Pedido." come back, so "Otro" is left out; keys are sorted
            // because dictionary order is unspecified.
            Assert.True(kv.GetCollection("Pedido.", out Dictionary<string, string> pedido));
            Assert.Equal(new[] { "Pedido.Id", "Pedido.Importe" }, pedido.Keys.OrderBy(k => k));
            Assert.False(kv.GetValue("NoExiste", out _));
        }
    }

    public class TimeZoneTests
    {
        [Fact]
        public void TZFactory_ReadsShiftsByIdAndOlsonName_AndTheCustomersZone()
        {
            Web.Request();
            Assert.Equal("Europe/Madrid", TZ_Factory.GetTZ(2).OlsonName);
            Assert.Equal(3, TZ_Factory.GetTZ("Atlantic/Canary").Id.Value());
            Assert.Equal(4, TZ_Factory.GetTzShiftList().Count);

            // Zone class ES offers shifts 2 and 3; the forced id joins its list.
            Assert.Null(TZ_Factory.GetCustomTZ("ES", 4));
            Assert.Equal(60, TZ_Factory.GetCustomTZ("ES", "Europe/Madrid").UtcOffsetMinutes);
            Assert.Equal(new long[] { 2, 3, 4 }, TZ_Factory.GetCustomTZShiftList("ES", 4).Select(s => s.Id.Value()));

            // Gestion.Init runs on a new contact request, after which the customer's zone must
            // resolve to shift 2.
            Web.Init();
            Assert.Equal("Europe/Madrid", Gestion.Cliente.TimeZone.OlsonName);
            Assert.Equal(2, EvoAPI.Customer.TimeZone.Id.Value());
        }
    }
}
