/*
 * Tests ChannelSetConfiguration.CscTree: parsing an operator and two indexed inputs and writing
 * the text back unchanged, and CompareTo giving opposite signs from both sides for an element-only
 * and an operator-only tree.
 */
using WELDEZO;
using Xunit;

namespace NormeZo.Tests
{
    public class ChannelSetConfigurationTests
    {
        [Fact]
        public void CscTreeParsesOperatorAndBothInputsAndWritesThemBack()
        {
            var tree = new ChannelSetConfiguration.CscTree("[[{0:A}]<+>[{1:B}]]");

            Assert.Equal("+", tree.getOperator());
            Assert.Equal("A", tree.getInput01().getElement());
            Assert.Equal(1, tree.getInput02().getIxPart());
            Assert.Equal("B", tree.getInput02().getElement());
            // The round trip must reproduce the input text exactly.
            Assert.Equal("[[{0:A}]<+>[{1:B}]]", tree.ToString());
        }

        [Fact]
        public void CscTreeOrderIsTheSameFromBothSidesWhenOnlyOneTreeHasAnElement()
        {
            var leaf = new ChannelSetConfiguration.CscTree();
            leaf.setElement("A");
            var operatorOnly = new ChannelSetConfiguration.CscTree();
            operatorOnly.setOperator("+");

            Assert.Equal(1, leaf.CompareTo(operatorOnly));
            Assert.Equal(-1, operatorOnly.CompareTo(leaf));
        }
    }
}
