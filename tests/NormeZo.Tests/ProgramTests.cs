/*
 * Checks that Program's conversion methods and unit labels follow the static UnitSystem setting.
 * Under Metric, values pass through unchanged with metric labels; under Anglo, inch and pound
 * factors apply. In both systems each Reconvert method undoes its Convert method. UnitSystem is
 * shared static state, so the test restores Metric in its finally block and sits in the "Program"
 * collection, which runs it serially with the other tests that read it.
 */
using Xunit;

namespace NormeZo.Tests
{
    [Collection("Program")]
    public class ProgramTests
    {
        [Fact]
        public void UnitConversionsMetricAndAngloWithTheirInverses()
        {
            try
            {
                Program.UnitSystem = Program.UnitSystemType.Metric;
                Assert.Equal(new[] { 254.0, 80.0, 170.0, 12.5, 6.0 }, new[] { Program.ConvertMillimeter(254), Program.ConvertKilogramm(80),
                    Program.ConvertHeight(170), Program.ConvertCentimeterPerSec2InchPerSec(12.5), Program.ConvertSquareCentimeter2SquareInch(6) });
                Assert.Equal("mm kg cm cm² cm/s", string.Join(" ", Program.LengthUnit, Program.WeightUnit, Program.HeightUnit, Program.AreaUnit, Program.VelocityUnit));

                Program.UnitSystem = Program.UnitSystemType.Anglo;
                // Under Anglo, 254 mm gives 10, a division by 25.4; 80 kg giving 176.3696 implies
                // 2.20462 lb per kg.
                Assert.Equal(10, Program.ConvertMillimeter(254), 9);
                Assert.Equal(176.3696, Program.ConvertKilogramm(80), 4);
                Assert.Equal(10, Program.ConvertHeight(25.4), 9);
                Assert.Equal(1, Program.ConvertCentimeterPerSec2InchPerSec(2.54), 9);
                Assert.Equal(1, Program.ConvertSquareCentimeter2SquareInch(6.4516), 9);
                Assert.Equal("in lb in in² in/s", string.Join(" ", Program.LengthUnit, Program.WeightUnit, Program.HeightUnit, Program.AreaUnit, Program.VelocityUnit));

                // The inverses take the shown value back to what is stored.
                foreach (Program.UnitSystemType system in new[] { Program.UnitSystemType.Metric, Program.UnitSystemType.Anglo })
                {
                    Program.UnitSystem = system;
                    Assert.Equal(72.5, Program.ReconvertKilogramm(Program.ConvertKilogramm(72.5)), 9);
                    Assert.Equal(181.3, Program.ReconvertHeight(Program.ConvertHeight(181.3)), 9);
                }
            }
            finally
            {
                Program.UnitSystem = Program.UnitSystemType.Metric;
            }
        }
    }
}
