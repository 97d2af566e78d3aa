/*
 * Unit tests for ChannelSet. The first builds a set the way a channel-set file is read: two
 * sampled channels, a channel computed from both through an operator, and a constant. It then
 * checks lookups by description and by id, and the formula trees. The second checks the order of
 * the channels and what happens when an id is added twice.
 */
using System.Text.RegularExpressions;
using WELDEZO;
using Xunit;

namespace NormeZo.Tests
{
    public class ChannelSetTests
    {
        /// <summary>The channels of a channel-set file as BgcChannelConfiguration adds them.</summary>
        private static ChannelSet readChannelSet()
        {
            var set = new ChannelSet();
            var samples = new Channel.DataType(Channel.DataType.Type.Samples);
            set.Add(new Channel("0", "4022A", "HEG ratio", "", 128, samples) { CustomizedID = "1" }, 0, null, 0, null, null, null);
            set.Add(new Channel("0", "1005B", "BVP", "", 128, samples) { CustomizedID = "2" }, 0, null, 0, null, null, null);
            // The inputs are named by partition 0 and id, so they must match the two channels
            // added above; the tree asserted below shows them as {0:4022A} and {0:1005B}.
            set.Add(new Channel("0", "101", "HEG minus BVP", "", 128, samples) { CustomizedID = "101" }, 0, "4022A", 0, "1005B", "7:2", null);
            set.Add(new Channel("0", "3", "Gain", "2.5", 0, new Channel.DataType(Channel.DataType.Type.Constant)), 0, null, 0, null, null, 2.5);
            set.postProcessChannelSetAfterRead("Set 1");
            return set;
        }

        [Fact]
        public void ChannelSetFileBuildsFormulaTreesAndFindsChannelsByDescriptionAndId()
        {
            ChannelSet set = readChannelSet();

            Assert.Equal("1005B", set.getChannelByDescription("BVP").getId());
            Assert.Null(set.getChannelByDescription("EMG"));
            Assert.Equal("HEG minus BVP", set.getChannelById(0, "101").getDescription());
            Assert.Null(set.getChannelById(-1, "101"));
            ChannelSetConfiguration.CscChannel virtualChannel = set.getConfiguration().getChannelById(0, "101");
            Assert.Equal("7:2", virtualChannel.Operator);
            Assert.Equal("4022A", virtualChannel.Input01);
            Assert.Equal("[[{0:4022A}]<7:2>[{0:1005B}]]", virtualChannel.getTree().ToString());
            Assert.True(set.getConfiguration().getChannelById(0, "3").isConstant());
            // The input-data module sorts a screen's channels by the sensor code in the tree (022 = HEG).
            Assert.Matches(new Regex(@"\[\{.\:.022.\}\]"), set.getConfiguration().getChannelById(0, "4022A").getTree().ToString());
            // In [{0:4022A}] the pattern's dots take 0, 4 and A around 022. In [{0:1005B}] the
            // same places hold 005, so the pattern must not match.
            Assert.DoesNotMatch(new Regex(@"\[\{.\:.022.\}\]"), set.getConfiguration().getChannelById(0, "1005B").getTree().ToString());
        }

        [Fact]
        public void ChannelsStaySortedByPartitionAndIdAndARepeatedIdIsMergedNotAdded()
        {
            var set = new ChannelSet();
            set.Add("Mean", "C", "uV", "SMP");
            set.Add("Max", "A", "uV", "SMP");
            set.Add(new Channel("1", "B", "Other part", "", 1, new Channel.DataType(Channel.DataType.Type.Samples)));
            set.Add("Mean again", "C", "uV", "SMP");

            Assert.Equal(3, set.getNbChannels());
            // B is in partition "1" and comes last even though its id sorts between A and C, so
            // partition is sorted before id.
            Assert.Equal(new[] { "A", "C", "B" }, new[] { set.getChannel(0).getId(), set.getChannel(1).getId(), set.getChannel(2).getId() });
            // The repeated id C keeps its first description; "Mean again" neither replaces it nor
            // adds a fourth channel.
            Assert.Equal("Mean", set.getChannelById(-1, "C").getDescription());
        }
    }
}
