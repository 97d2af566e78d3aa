/*
 * Tests how BgcScreen turns a connection instrument's InputInstruments text into channel entries
 * without running its constructor. screenWith makes an uninitialised screen and sets its private
 * connection-instrument and bar-graph tables, instrument list and empty channel list by
 * reflection. It then invokes the private fill method directly. Bar-graph controls take their
 * channels from the Bargraph table; a multi-line instrument takes its channel from its own
 * InstrumentInfo.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;
using DorleRio;
using Xunit;

namespace NormeZo.Tests
{
    public class BgcScreenTests
    {
        /// <summary>
        /// Columns are untyped, so every cell holds a string such as "9" or "7".
        /// </summary>
        private static DataTable table(string name, params string[] columns)
        {
            var t = new DataTable(name);
            foreach (var c in columns) t.Columns.Add(c);
            return t;
        }

        /// <summary>The screen as its constructor leaves it, from a connection instrument and the instruments the screen holds.</summary>
        private static BgcScreen screenWith(string inputInstruments, List<InstrumentInfo> instruments)
        {
            // BgcScreen's constructor reads a Jet file; the tables are set directly instead.
            var screen = (BgcScreen)FormatterServices.GetUninitializedObject(typeof(BgcScreen));
            var ci = table("ConnectionInstrument", "ControlID", "TargetApplication", "InputInstruments");
            ci.Rows.Add("9", "NormeZo", inputInstruments);
            // Controls 7 and 8 map to channels 1 (EMG) and 2 (HR).
            var bars = table("Bargraph", "ControlID", "ChannelNumber", "ChannelDescription");
            bars.Rows.Add("7", "1", "EMG");
            bars.Rows.Add("8", "2", "HR");
            const BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(BgcScreen).GetField("_connectionInstrument", field).SetValue(screen, new WeldezoDbTable("ConnectionInstrument", null, ci));
            typeof(BgcScreen).GetField("_barGraph", field).SetValue(screen, new WeldezoDbTable("Bargraph", null, bars));
            typeof(BgcScreen).GetProperty("InstrumentInfoList").SetValue(screen, instruments);
            typeof(BgcScreen).GetProperty("ChannelInfoList").SetValue(screen, new List<CiChannelInfo>());

            // The method's first parameter is a by-ref or array type; GetElementType yields the
            // type whose default instance is passed in.
            MethodInfo fill = typeof(BgcScreen).GetMethod("fillInstrumentInfoListWithConnectionInstrumentProperties", field);
            object diagram = System.Activator.CreateInstance(fill.GetParameters()[0].ParameterType.GetElementType());
            fill.Invoke(screen, new[] { diagram });
            return screen;
        }

        [Fact]
        public void ConnectionInstrumentKeepsEveryChannelGroupIncludingTheLast()
        {
            BgcScreen screen = screenWith("<<0 7 1 1 8 1>>", new List<InstrumentInfo>
            {
                new InstrumentInfo(7, "Bar 7", InstrumentInfo.EInstrumentType.BarGraph),
                new InstrumentInfo(8, "Bar 8", InstrumentInfo.EInstrumentType.BarGraph)
            });

            // Both instruments named in the text must give a channel, indexes 0 and 1, so the
            // group at the end of the text is not lost.
            Assert.Equal(new[] { 0, 1 }, screen.ChannelInfoList.ConvertAll(c => c.CiChannelIndex));
        }

        [Fact]
        public void ConnectionInstrumentTakesTheChannelOfAMultiLineInstrumentFromTheScreensInstruments()
        {
            BgcScreen screen = screenWith("<<0 7 1 1 5 1>>", new List<InstrumentInfo>
            {
                new InstrumentInfo(7, "Bar 7", InstrumentInfo.EInstrumentType.BarGraph),
                new InstrumentInfo(5, "Multi 5", InstrumentInfo.EInstrumentType.MultiLine) { ChannelNumber = 3, ChannelDescription = "Resp" }
            });

            // Control 7 takes channel 1 from the table. Control 5 has no Bargraph row, so channel
            // 3 and "Resp" must come from its InstrumentInfo.
            Assert.Equal(new[] { 1, 3 }, screen.ChannelInfoList.ConvertAll(c => c.ChannelNumber));
            Assert.Equal("Resp", screen.ChannelInfoList[1].ChannelDescription);
        }
    }
}
