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
        private static DataTable table(string name, params string[] columns)
        {
            var t = new DataTable(name);
            foreach (var c in columns) t.Columns.Add(c);
            return t;
        }

        [Fact]
        public void ConnectionInstrumentKeepsEveryChannelGroupIncludingTheLast()
        {
            // BgcScreen's constructor reads a Jet file; the tables are set directly instead.
            var screen = (BgcScreen)FormatterServices.GetUninitializedObject(typeof(BgcScreen));
            var ci = table("ConnectionInstrument", "ControlID", "TargetApplication", "InputInstruments");
            // Two channel groups, for controls 7 and 8; the expected indices 0 and 1 show that the
            // group just before the closing >> must be kept too.
            ci.Rows.Add("9", "NormeZo", "<<0 7 1 1 8 1>>");
            var bars = table("Bargraph", "ControlID", "ChannelNumber", "ChannelDescription");
            bars.Rows.Add("7", "1", "EMG");
            bars.Rows.Add("8", "2", "HR");
            const BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(BgcScreen).GetField("_connectionInstrument", field).SetValue(screen, new WeldezoDbTable("ConnectionInstrument", null, ci));
            typeof(BgcScreen).GetField("_barGraph", field).SetValue(screen, new WeldezoDbTable("Bargraph", null, bars));
            typeof(BgcScreen).GetProperty("InstrumentInfoList").SetValue(screen, new List<InstrumentInfo>
            {
                new InstrumentInfo(7, "Bar 7", InstrumentInfo.EInstrumentType.BarGraph),
                new InstrumentInfo(8, "Bar 8", InstrumentInfo.EInstrumentType.BarGraph)
            });
            // Starts empty, so every entry asserted below comes from the fill method.
            typeof(BgcScreen).GetProperty("ChannelInfoList").SetValue(screen, new List<CiChannelInfo>());

            MethodInfo fill = typeof(BgcScreen).GetMethod("fillInstrumentInfoListWithConnectionInstrumentProperties", field);
            // The parameter type is taken by reflection, so the test never names it;
            // GetElementType strips the array or by-ref marker to get the type to create.
            object diagram = System.Activator.CreateInstance(fill.GetParameters()[0].ParameterType.GetElementType());
            fill.Invoke(screen, new[] { diagram });

            Assert.Equal(new[] { 0, 1 }, screen.ChannelInfoList.ConvertAll(c => c.CiChannelIndex));
        }
    }
}
