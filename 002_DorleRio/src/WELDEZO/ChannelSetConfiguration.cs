/*
 * Holds a named set of channel definitions, keyed by partition index and id, and turns each
 * channel's references to other channels into an expression tree of leaves, constants and operator
 * nodes. A configuration is read from and written to bytes as "###"-separated segments. Each
 * channel is a "***"-separated record whose last field is its tree in bracket notation, which
 * CscTree parses back recursively. build follows each channel's references through getChannelById,
 * so referenced channels are built first and their trees reused as children. Trees are normalized
 * by arrange before they are ordered, and both the ordering and the equality of channels and of
 * whole configurations rest on that tree order. integrate merges another configuration's channels
 * and trees into this one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace WELDEZO
{
    public class ChannelSetConfiguration
    {
        /// <summary>
        /// Keys come from createKey as "part:id", so the same id in two partitions gives two
        /// entries; add keeps the first channel stored for a key.
        /// </summary>
        private Dictionary<string, CscChannel> _channelList = new Dictionary<string, CscChannel>();
        /// <summary>
        /// A blank default keeps the name segment non-empty when toString writes it. The byte
        /// constructor skips empty segments, so without this it would read the first channel as the
        /// name.
        /// </summary>
        private string _userFriendlyName = " ";
        private const string NoName = " ";
        private const bool printBuild = false;
        private const bool printCompare = false;

        /// <summary>
        /// Expression node: either a leaf naming a channel element with its partition index, or a
        /// node with up to two child trees, an operator and an optional constant. Its text form
        /// nests children in square brackets, e.g. "[[{1:A}]&lt;+&gt;[{2:B}]]".
        /// </summary>
        public class CscTree : IComparable
        {
            /// <summary>
            /// First child; after arrange it is the only slot a single-input node uses.
            /// </summary>
            private CscTree _input1;
            private CscTree _input2;
            /// <summary>
            /// Operator text read between '&lt;' and '&gt;'; it is stored as given and compared as
            /// a string.
            /// </summary>
            private string _operator;
            /// <summary>
            /// Id of the channel a leaf stands for; null on combination nodes.
            /// </summary>
            private string _elem;

            /// <summary>
            /// Partition index of the leaf element; stays 0 when the text gave no "n:" prefix.
            /// </summary>
            private int _ixPart;
            private double? _constant;
            /// <summary>
            /// Every setter clears this and arrange sets it. CompareTo arranges a tree lazily while
            /// it is false.
            /// </summary>
            private bool _isArranged;
            /// <summary>
            /// Static depth counter raised and lowered around each recursive comparison, shared by
            /// all trees.
            /// </summary>
            private static int compareLevel = 0;

            public CscTree()
            {
            }

            /// <summary>
            /// Parses the bracket form in one scan, tracking nesting depth, then recurses into the
            /// child substrings. For "[[{1:A}]&lt;+&gt;[{2:B}]]" the first child spans 1..7 and
            /// gives "[{1:A}]". The operator is the text between '&lt;' at 8 and '&gt;' at 10,
            /// which is "+". The second child spans 11..17. Only the first two top-level children
            /// are read; deeper brackets are left to the recursive calls.
            /// </summary>
            public CscTree(string sstring)
            {
                _isArranged = false;

                List<int> lessSignIxList = new List<int>();
                List<int> greaterSignIxList = new List<int>();
                List<int> parenthesOpenIxList = new List<int>();
                List<int> parenthesClosedIxList = new List<int>();
                int operatorStartPos = -1;
                int operatorEndPos = -1;
                int constantStartPos = -1;
                int constantEndPos = -1;
                int inputOneStartPos = -1;
                int inputOneEndPos = -1;
                int inputTwoStartPos = -1;
                int inputTwoEndPos = -1;
                // Starts at -1 so the outermost '[' brings it to 0. Depth 1 then marks a direct
                // child, and depth 0 marks text belonging to this node.
                int level = -1;

                for (int i = 0; i < sstring.Length; i++)
                {
                    if (sstring[i] == '[')
                    {
                        lessSignIxList.Add(i);
                        level++;

                        // The first bracket opened at child depth begins the first input.
                        if (level == 1 && inputOneStartPos == -1)
                        {
                            inputOneStartPos = i;
                        }
                        // A second child is only recognised once the first has closed, so it
                        // begins at the next '[' that reaches depth 1.
                        if (level == 1 && inputOneEndPos != -1 && inputTwoStartPos == -1)
                        {
                            inputTwoStartPos = i;
                        }

                    }
                    if (sstring[i] == ']')
                    {
                        greaterSignIxList.Add(i);
                        level--;
                        // Closing back to depth 0 ends whichever child is still open. The
                        // start-position checks keep the first child's end from being overwritten
                        // when the second child closes.
                        if (level == 0 && inputOneStartPos != -1 && inputOneEndPos == -1)
                        {
                            inputOneEndPos = i;
                        }
                        if (level == 0 && inputTwoStartPos != -1 && inputTwoEndPos == -1)
                        {
                            inputTwoEndPos = i;
                        }
                    }
                    if (sstring[i] == '{')
                    {
                        parenthesOpenIxList.Add(i);
                    }
                    if (sstring[i] == '}')
                    {
                        parenthesClosedIxList.Add(i);
                    }
                    // These marker checks run after the bracket updates for the same character and
                    // only at depth 0. Operators and constants of nested children are therefore
                    // skipped here and picked up when those children are parsed.
                    if (level == 0 && sstring[i] == '<')
                    {
                        operatorStartPos = i;
                    }
                    if (level == 0 && sstring[i] == '>')
                    {
                        operatorEndPos = i;
                    }
                    if (level == 0 && sstring[i] == '(')
                    {
                        constantStartPos = i;
                    }
                    if (level == 0 && sstring[i] == ')')
                    {
                        constantEndPos = i;
                    }
                }

                // Each child substring keeps its own outer brackets, so the recursive call sees
                // the same shape at its top level.
                if (inputOneStartPos != -1)
                {
                    _input1 = new CscTree(sstring.Substring(inputOneStartPos, inputOneEndPos - inputOneStartPos + 1));
                }
                if (inputTwoStartPos != -1)
                {
                    _input2 = new CscTree(sstring.Substring(inputTwoStartPos, inputTwoEndPos - inputTwoStartPos + 1));
                }

                if (operatorStartPos != -1)
                {
                    _operator = sstring.Substring(operatorStartPos + 1, operatorEndPos - (operatorStartPos + 1));
                }

                // With a constant present, a leaf element is read only when a "{...}" element is
                // written. ToString writes a constant leaf as "[{ix:id}(n)]".
                if (constantStartPos != -1)
                {
                    // double.Parse follows the current culture, as does the double ToString used
                    // when writing. Text written and read under the same culture therefore
                    // round-trips.
                    string nr = sstring.Substring(constantStartPos + 1, constantEndPos - (constantStartPos + 1));
                    _constant = double.Parse(nr);
                }
                // A leaf needs a '{'. The element slice uses the first brace pair in the string,
                // which on a node without inputs or operator is its own.
                if (constantStartPos == -1 || parenthesOpenIxList.Count > 0)
                {
                    if (_input1 == null && _input2 == null && _operator == null)
                    {
                        string elementString = sstring.Substring(parenthesOpenIxList[0] + 1, parenthesClosedIxList[0] - (parenthesOpenIxList[0] + 1));

                        // check for colon to see part number
                        if (elementString.Contains(":"))
                        {
                            // "3:T7" gives part 3 and element "T7". Without a colon, as in "{T7}",
                            // only the element is set and the part stays 0.
                            string[] split1 = elementString.Split(':');
                            _elem = split1[1];
                            _ixPart = int.Parse(split1[0]);
                        }
                        else
                        {
                            _elem = elementString;
                        }
                    }
                }
            }

            /// <summary>
            /// Writes the bracket form the constructor reads, in the order element, first child,
            /// operator, constant, second child. A leaf always gets the "{part:id}" form with a
            /// colon, and a node holding only a constant becomes "[(5)]".
            /// </summary>
            public override string ToString()
            {
                string sstring;
                sstring= "[";

                if (_elem != null)
                {
                    sstring = sstring + "{" + _ixPart + ":" + _elem + "}";
                }
                if (_input1 != null)
                {
                    sstring = sstring + _input1.ToString();
                }
                if (_operator != null)
                {
                    sstring = sstring + "<" + _operator + ">";
                }
                if (_constant != null)
                {
                    sstring = sstring + "(" + _constant.ToString() + ")";
                }
                if (_input2 != null)
                {
                    sstring = sstring + _input2.ToString();
                }
                sstring = sstring + "]";
                return sstring;
            }

            public CscTree getInput01()
            {
                return _input1;
            }

            /// <summary>
            /// Each setter clears the arranged flag so the next comparison normalizes the tree
            /// again.
            /// </summary>
            public void setInput01(CscTree t1)
            {
                _input1 = t1;
                _isArranged = false;
            }

            public CscTree getInput02()
            {
                return _input2;
            }

            public void setInput02(CscTree t2)
            {
                _input2 = t2;
                _isArranged = false;
            }

            public string getOperator()
            {
                return _operator;
            }

            public void setOperator(string ooperator)
            {
                _operator = ooperator;
                _isArranged = false;
            }

            public double? getConstant()
            {
                return _constant;
            }

            public void setConstant(double? constant)
            {
                _constant = constant;
                _isArranged = false;
            }

            public string getElement()
            {
                return _elem;
            }

            public void setElement(string id)
            {
                _elem = id;
                _isArranged = false;
            }

            public int getIxPart()
            {
                return _ixPart;
            }

            public void setIxPart(int ixPart)
            {
                _ixPart = ixPart;
                _isArranged = false;
            }

            /// <summary>
            /// Equality means CompareTo returns 0, so this arranges both trees in place and ignores
            /// the arranged flag itself.
            /// </summary>
            public override bool Equals(Object other)
            {
                if (other == null)
                {
                    return false;
                }

                if (other == this)
                {
                    return true;
                }

                if (!(other is CscTree))
                {
                    return false;
                }

                return this.CompareTo((CscTree)other) == 0;
            }

            /// <summary>
            /// A null or non-tree argument sorts below this tree.
            /// </summary>
            public int CompareTo(Object other)
            {
                if (other == null)
                {
                    return 1;
                }

                if (!(other is CscTree))
                {
                    return 1;
                }

                return this.CompareTo((CscTree)other);
            }

            /// <summary>
            /// Orders trees structurally after arranging both, which can move children in place.
            /// Precedence is: having a first input, having a second input, the first subtrees, the
            /// second subtrees, the constant, the partition index, the element id, and last the
            /// operator. A leaf "[{1:A}]" sorts before "[[{1:A}]&lt;+&gt;[{2:B}]]" because it has
            /// no first input. "[{1:A}]" sorts before "[{2:A}]" on the part index, before ids are
            /// looked at.
            /// </summary>
            public int CompareTo(CscTree other)
            {
                if (!_isArranged)
                {
                    arrange();
                }
                if (!other._isArranged)
                {
                    other.arrange();
                }


                if (_input1 != null && other._input1 == null)
                {
                    return 1;
                }
                if (_input1 == null && other._input1 != null)
                {
                    return -1;
                }

                // Two nodes that both have a first input are split here by whether they have a
                // second, before any subtree is compared.
                if (_input1 != null && other._input1 != null && _input2 != null && other._input2 == null)
                {
                    return 1;
                }
                if (_input1 != null && other._input1 != null && _input2 == null && other._input2 != null)
                {
                    return -1;
                }

                int comp = 0;
                if (_input1 != null && other._input1 != null)
                {
                    compareLevel++;
                    // Subtrees compare recursively with the same rules; the first difference found
                    // decides the whole result.
                    comp = _input1.CompareTo(other._input1);
                    compareLevel--;
                    if (comp != 0)
                    {
                        return comp;
                    }
                }

                if (_input2 != null && other._input2 == null)
                {
                    return 1;
                }
                if (_input2 == null && other._input2 != null)
                {
                    return -1;
                }

                int comp2 = 0;
                if (_input2 != null && other._input2 != null)
                {
                    compareLevel++;
                    comp2 = _input2.CompareTo(other._input2);
                    compareLevel--;
                    if (comp2 != 0)
                    {
                        return comp2;
                    }
                }

                int comp3 = 0;

                // A node with a constant sorts above one without; two constants compare
                // numerically.
                if (_constant != null && other._constant == null)
                {
                    return 1;
                }

                if (_constant == null && other._constant != null)
                {
                    return -1;
                }

                if (_constant != null && other._constant != null)
                {
                    // The nullable argument boxes to a plain double, which
                    // double.CompareTo(object) accepts.
                    comp3 = _constant.Value.CompareTo(other._constant);
                    if (comp3 != 0)
                    {
                        return comp3;
                    }
                }

                if (_ixPart > other._ixPart)
                {
                    return 1;
                }
                if (_ixPart < other._ixPart)
                {
                    return -1;
                }

                // if ixParts are not equal (because one is zero) there is an WELDEZO.xml defect
                Trace.Assert(_ixPart == other._ixPart);

                int comp4 = 0;

                if (_elem != null && other._elem == null)
                {
                    return 1;
                }

                if (_elem == null && other._elem != null)
                {
                    return -1;
                }

                if (_elem != null && other._elem != null)
                {
                    // string.CompareTo compares element ids by the current culture, not ordinally.
                    comp4 = _elem.CompareTo(other._elem);
                    if (comp4 != 0)
                    {
                        return comp4;
                    }
                }

                int comp5 = 0;

                // The operator text decides only when everything else ties.
                if (_operator != null && other._operator == null)
                {
                    return 1;
                }

                if (_operator == null && other._operator != null)
                {
                    return -1;
                }

                if (_operator != null && other._operator != null)
                {
                    comp5 = _operator.CompareTo(other._operator);
                    if (comp5 != 0)
                    {
                        return comp5;
                    }
                }

                return 0;
            }

            /// <summary>
            /// Normalizes in place and recursively: a node holding only a second input has it moved
            /// to the first slot. After arranging, a missing first input means no inputs at all,
            /// and CompareTo relies on this to compare single-input nodes by their first slot.
            /// </summary>
            internal void arrange()
            {
                if (_input1 == null && _input2 != null)
                {
                    _input1 = _input2;
                    _input2 = null;
                }

                if (_input1 != null)
                {
                    _input1.arrange();
                }

                if (_input2 != null)
                {
                    _input2.arrange();
                }

                _isArranged = true;
            }

            /// <summary>
            /// Turns a leaf into a combination node when the other tree has inputs. The element and
            /// part are dropped, and the other's children and operator are taken over, the children
            /// by reference so both trees share them. The constant is kept. Nothing happens when
            /// this tree is already a combination or the other tree has no inputs.
            /// </summary>
            public void integrate(CscTree other)
            {
                if (_elem != null)
                {
                    if (other._input1 != null || other._input2 != null)
                    {
                        _elem = null;
                        _ixPart = 0;
                        _input1 = other._input1;
                        _input2 = other._input2;
                        _operator = other._operator;
                        _isArranged = false;
                        return;
                    }
                }
            }

            /// <summary>
            /// Combines every field and hashes the children through their own GetHashCode, so the
            /// hash covers the whole subtree.
            /// </summary>
            public override int GetHashCode()
            {
                int hashCode = 1400266046;
                hashCode = hashCode * -1521134295 + EqualityComparer<CscTree>.Default.GetHashCode(_input1);
                hashCode = hashCode * -1521134295 + EqualityComparer<CscTree>.Default.GetHashCode(_input2);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_operator);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_elem);
                hashCode = hashCode * -1521134295 + _ixPart.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(_constant);
                hashCode = hashCode * -1521134295 + _isArranged.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Configuration entry for one channel. It holds the channel's identity (partition index
        /// and id), description and data type, plus the ids and partition indexes of up to two
        /// referenced channels with an operator and a constant, and the tree built from them.
        /// </summary>
        public class CscChannel : IComparable

        {
            private string _id;
            private int _ixPart;
            private string _description;
            private CscTree _tree;

            /// <summary>
            /// Operator, references and constant describe how this channel combines others; build
            /// turns them into _tree.
            /// </summary>
            private string _operator;
            private string _ref01;
            private string _ref02;
            /// <summary>
            /// Partition indexes that go with _ref01 and _ref02 when the referenced channels are
            /// looked up by key.
            /// </summary>
            private int _ixRef01;
            private int _ixRef02;
            private double? _constant;
            
            public string Description {
                get { 
                    return _description; 
                }
                    
            }

            /// <summary>
            /// The is... predicates here and the filtered lists of the configuration all read this
            /// data type.
            /// </summary>
            private Channel.DataType _dataType = new Channel.DataType();

            /// <summary>
            /// Copies identity, description and data type from the live channel. References stay
            /// null, so this constructor alone describes a leaf.
            /// </summary>
            public CscChannel(Channel channel)
            {
                _dataType.type= Channel.DataType.Type.None;

                _ixPart = channel.getIxPartition();
                _id = channel.getId();
                _description = channel.getDescription();
                _dataType = channel.getDataType();
            }

            public CscChannel(Channel channel, int ixPart1, string inId1, int ixPart2, string inId2, string ooperator, double? constant) : this(channel)
            {
                _ref01 = inId1;
                _ref02 = inId2;
                _ixRef01 = ixPart1;
                _ixRef02 = ixPart2;
                _operator = ooperator;
                _constant = constant;

                // A supplied constant marks the channel as constant, whatever data type the
                // channel reported.
                if (_constant != null)
                {
                    _dataType.type = Channel.DataType.Type.Constant;
                }
            }

            /// <summary>
            /// Parses one channel record as written by getStringRepresentation. The text starts
            /// with the separator, so field 0 is empty.
            /// "***3:T7***desc***&lt;type&gt;***1.5***[{3:T7}(1.5)]***" yields part 3, id "T7",
            /// description "desc", the data type parsed from field 3, constant 1.5 and the tree
            /// from field 5. References and operator are not in this form and stay null.
            /// </summary>
            public CscChannel(string stringRepresentation)
            {
                string[] split = stringRepresentation.Split(new string[] { "***" }, StringSplitOptions.None);

                // old version
                if (split[1].Contains(":"))
                {
                    string[] subsplit = split[1].Split(':');
                    // An empty prefix such as ":T7" leaves the part at 0.
                    if (subsplit[0].Length > 0)
                    {
                        _ixPart = int.Parse(subsplit[0]);
                    }

                    _id = subsplit[1];
                }
                else
                {
                    _id = split[1];
                }

                _description= split[2];
                _dataType.type = Channel.DataType.parse(split[3]);

                // The writer puts a single space when there is no constant, so a blank field
                // leaves the constant null.
                if (split[4].Trim().Length > 0)
                {
                    _constant = double.Parse(split[4]);
                }

                _tree = new CscTree(split[5]);
            }

            /// <summary>
            /// Field order must match the string constructor: leading separator, part:id,
            /// description, data type, constant or a space, tree or a space, trailing separator.
            /// The constant may appear again inside the tree text.
            /// </summary>
            public string getStringRepresentation()
            {
                string sstring = "***" + getIxPart() + ":" + getId() + "***" + getDescription() + "***" + _dataType.ToString() + "***" + (_constant != null ? _constant.ToString() : " ") + "***" + (_tree != null ? _tree.ToString() : " ") + "***";

                return sstring;
            }

            /// <summary>
            /// Refreshes only the data type and constant from the live channel; identity,
            /// references and tree stay as they are.
            /// </summary>
            public void fillFrom(Channel channel)
            {
                _dataType = channel.getDataType();
                _constant = channel.getConstantValue();
            }

            public void arrange()
            {
                if (_tree != null)
                {
                    _tree.arrange();
                }
            }

            public bool isNumber()
            {
                return _dataType.isNumber();
            }

            /// <summary>
            /// Produces the same key the configuration uses for its dictionary.
            /// </summary>
            public string createKey()
            {
                return ChannelSetConfiguration.createKey(_ixPart, _id);
            }

            /// <summary>
            /// Channels with trees are equal when their trees are equal, whatever their ids,
            /// descriptions or references. Only tree-less channels fall back to comparing id, part,
            /// operator and references.
            /// </summary>
            public override bool Equals(Object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (!(obj is CscChannel))
                {
                    return false;
                }

                CscChannel otherChannel = (CscChannel)obj;

                // Data types must match by == before trees or ids are looked at.
                if (!(_dataType == otherChannel._dataType))
                {
                    return false;
                }

                if (_tree == null && otherChannel._tree != null)
                {
                    return false;
                }
                if (_tree != null && otherChannel._tree == null)
                {
                    return false;
                }
                if (_tree != null && otherChannel._tree != null)
                {
                    return _tree.Equals(otherChannel._tree);
                }

                if (_tree == null && otherChannel._tree == null)
                {
                    if (!string.Equals(_id, otherChannel._id))
                    {
                        return false;
                    }
                    if (_ixPart != otherChannel._ixPart)
                    {
                        return false;
                    }
                    if (!string.Equals(_operator, otherChannel._operator))
                    {
                        return false;
                    }
                    if (!string.Equals(_ref01, otherChannel._ref01))
                    {
                        return false;
                    }
                    if (!string.Equals(_ref02, otherChannel._ref02))
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }

            public void setDataType(Channel.DataType.Type dataType)
            {
                _dataType.type = dataType;
            }

            public bool hasSamples()
            {
                return _dataType.hasSamples();
            }

            public bool isStatistics()
            {
                return _dataType.isStatistics();
            }

            public bool isString()
            {
                return _dataType.isString();
            }

            public bool isConstant()
            {
                return _dataType.isConstant();
            }

            public double? getConstant()
            {
                return _constant;
            }

            public void setConstant(double constant)
            {
                _constant = constant;
            }

            public bool isImage()
            {
                return _dataType.isImage();
            }

            
            public string getId()
            {
                return _id;
            }

            public string getDescription()
            {
                return _description;
            }

            public override string ToString()
            {
                return _ixPart + ":" + _id + ": " + _description;
            }

            /// <summary>
            /// Fixed-width one-line dump: part and id, the description right-aligned in 40 columns,
            /// the data type, then references and operator with blanks for empty values, their part
            /// indexes, and the tree text.
            /// </summary>
            public string toLongString()
            {
                return string.Format("{0,2}:{1,-10} | {2,40} | {3,5} ||| {4,10} | {5,10} | {6,10} | {7,2} | {8,2} ||| {9}", getIxPart(), getId(), getDescription(), _dataType,
                    ((!string.IsNullOrEmpty(_ref01)) ? _ref01 : " "),
                    ((!string.IsNullOrEmpty(_ref02)) ? _ref02 : " "),
                    ((!string.IsNullOrEmpty(_operator)) ? _operator : " "), _ixRef01, _ixRef02, _tree);
            }

            /// <summary>
            /// Anything that is not a channel, including null, sorts below this one.
            /// </summary>
            public int CompareTo(Object o)
            {
                if (o is CscChannel)
                {
                    return this.CompareTo((CscChannel)o);
                }
                
                return -1;
            }

            /// <summary>
            /// Channels are ordered by tree only. Tree-less channels come first and compare equal
            /// to each other; channels with trees follow CscTree.CompareTo, which arranges the
            /// trees.
            /// </summary>
            public int CompareTo(CscChannel o)
            {
                if (_tree == null && o._tree != null)
                {
                    return -1;
                }
                else if (_tree != null && o._tree == null)
                {
                    return 1;
                }
                else if (_tree == null && o._tree == null)
                {
                    return 0;
                }
                else
                {
                    return _tree.CompareTo(o._tree);
                }
            }

            public CscTree getTree()
            {
                return _tree;
            }

            public void setTree(CscTree tree)
            {
                _tree = tree;
            }

            public string Operator { 
                get {
                    return _operator;
                }
            }
            public string getOperator()
            {
                return _operator;
            }

            public string Input01 {
                get {
                    return _ref01;
                }
            }
            public string getRef01Id()
            {
                return _ref01;
            }

            public string Input02 {
                get {
                    return _ref02;
                } 
            }

            public string getRef02Id()
            {
                return _ref02;
            }

            public void setRef01Id(string oobject)
            {
                _ref01 = oobject;
            }

            public void setRef02Id(string oobject)
            {
                _ref02 = oobject;
            }

            public int IxInput01 {
                get {
                    return _ixRef01;
                }
            }

            public int getIxRef01()
            {
                return _ixRef01;
            }

            public void setIxRef01(int _ixRef01)
            {
                this._ixRef01 = _ixRef01;
            }

            public int IxInput02 {
                get {
                    return _ixRef02;
                } 
            }

            public int getIxRef02()
            {
                return _ixRef02;
            }

            public void setIxRef02(int _ixRef02)
            {
                this._ixRef02 = _ixRef02;
            }

            public int getIxPart()
            {
                return _ixPart;
            }

            public void setIxPart(int ixPart)
            {
                _ixPart = ixPart;
            }

            public void setOperator(string oobject)
            {
                _operator = oobject;
            }

            /// <summary>
            /// newTree and the treeFill methods build a tree step by step from this channel's own
            /// fields. Every treeFill call dereferences _tree, so newTree or setTree must come
            /// first.
            /// </summary>
            public void newTree()
            {
                _tree = new CscTree();
            }

            public void treeFillElement()
            {
                _tree.setElement(_id);
                _tree.setIxPart(_ixPart);
            }

            public void treeFillOperator()
            {
                _tree.setOperator(_operator);
            }

            public void treeFillConstant()
            {
                _tree.setConstant(_constant);
            }

            /// <summary>
            /// Leaf carrying both element and constant, written as "[{part:id}(n)]".
            /// </summary>
            public void treeFillAsConstant()
            {
                treeFillElement();
                treeFillConstant();
            }

            public void treeFillInput01(CscTree tree)
            {
                _tree.setInput01(tree);
            }

            public void treeFillInput02(CscTree tree)
            {
                _tree.setInput02(tree);           
            }

            /// <summary>
            /// Builds the tree once and caches it in _tree; later calls return the cached tree even
            /// if references were edited since. Referenced channels are looked up by part and id in
            /// the given configuration and built recursively. Each must exist there, otherwise
            /// getChannelById yields null and the call fails.
            /// </summary>
            public CscTree build(ChannelSetConfiguration channelSetConfiguration)
            {
                if (_tree != null)
                {
                    return _tree;
                }
                
                if (_tree == null)
                {
                    // The tree is stored before the inputs are built. A reference chain that leads
                    // back to this channel therefore receives this unfinished tree instead of
                    // recursing again.
                    _tree = new CscTree();
                }

                // a channel is either a leaf or a combination of two inputs
                // if not a combination a leaf is assumed
                if (_operator == null && _ref01 == null && _ref02 == null && _constant == null)
                {
                    // A channel with no references, operator or constant becomes a leaf with
                    // element and part. A constant-typed channel without references skips this and
                    // gets only its constant below, giving "[(5)]" for constant 5.
                    _tree.setElement(_id);
                    _tree.setIxPart(_ixPart);
                }

                // a channel is either a leaf or a combination of two inputs
                // if a combination all three values have to be transferred (constant may be null)
                if (isConstant())
                {
                    // The constant enters the tree only when the data type says constant, not
                    // merely because _constant has a value.
                    _tree.setConstant(_constant);
                }

                if (_operator != null)
                {
                    _tree.setOperator(_operator);
                }

                if (_ref01 != null)
                {
                    // The referenced channel's tree object is shared as a child, not copied.
                    CscTree CscTreeForOneInput 
                        = channelSetConfiguration.getChannelById(_ixRef01, _ref01).build(channelSetConfiguration);
                    _tree.setInput01(CscTreeForOneInput);
                }

                if (_ref02 != null)
                {
                    CscTree CscTreeForOtherInput 
                        = channelSetConfiguration.getChannelById(_ixRef02, _ref02).build(channelSetConfiguration);
                    _tree.setInput02(CscTreeForOtherInput);
                }

                return _tree;
            }

            /// <summary>
            /// Merges another definition of the same channel into this one. The data type is always
            /// taken from the other channel. A tree, references, operator and constant are filled
            /// in where this channel lacks them. The final arrange needs a tree, so at least one of
            /// the two channels must have one.
            /// </summary>
            public void integrate(CscChannel other)
            {
                _dataType = other._dataType;

                if (_tree == null && other._tree != null)
                {
                    _tree = other._tree;
                }

                // Only when both trees exist and differ: a leaf tree here takes over the other's
                // inputs and operator, and a combination tree here is left as it is.
                if (getTree() != null && other.getTree() != null && !getTree().Equals(other.getTree()))
                {
                    _tree.arrange();
                    other.arrange();
                    _tree.integrate(other._tree);
                }

                // Differing references throw a plain Exception. The data type and tree have
                // already been changed above by then.
                if (other._ref01 !=null && _ref01 != null && !other._ref01.Equals(_ref01))
                {
                    throw new Exception();
                }

                // A missing reference is taken together with its partition index so the pair stays
                // consistent for getChannelById.
                if (other._ref01 != null && _ref01 == null)
                {
                    _ref01 = other._ref01;
                    _ixRef01 = other._ixRef01;
                }

                if (other._ref02 != null && _ref02 != null && !other._ref02.Equals(_ref02))
                {
                    throw new Exception();
                }

                if (other._ref02 != null && _ref02 == null)
                {
                    _ref02 = other._ref02;
                    _ixRef02 = other._ixRef02;
                }


                // Operators and constants follow the same rule as references: a conflict throws,
                // and a value missing here is adopted.
                if (other._operator != null && _operator != null && !other._operator.Equals(_operator))
                {
                    throw new Exception();
                }
                if (other._operator != null && _operator == null)
                {
                    _operator = other._operator;
                }

                if (other._constant != null && _constant != null && !other._constant.Equals(_constant))
                {
                    throw new Exception();
                }
                // Adopting a constant also switches the data type to constant, which build checks
                // before writing the constant into the tree.
                if (other._constant != null && _constant == null)
                {
                    _constant = other._constant;
                    _dataType.type = Channel.DataType.Type.Constant;
                }


                _tree.arrange();
            }

            /// <summary>
            /// Hashes every field and then the public properties, which return the same fields
            /// again.
            /// </summary>
            public override int GetHashCode()
            {
                int hashCode = -1763332341;
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_id);
                hashCode = hashCode * -1521134295 + _ixPart.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_description);
                hashCode = hashCode * -1521134295 + EqualityComparer<CscTree>.Default.GetHashCode(_tree);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_operator);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_ref01);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_ref02);
                hashCode = hashCode * -1521134295 + _ixRef01.GetHashCode();
                hashCode = hashCode * -1521134295 + _ixRef02.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(_constant);
                hashCode = hashCode * -1521134295 + EqualityComparer<Channel.DataType>.Default.GetHashCode(_dataType);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Operator);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Input01);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Input02);
                hashCode = hashCode * -1521134295 + IxInput01.GetHashCode();
                hashCode = hashCode * -1521134295 + IxInput02.GetHashCode();
                return hashCode;
            }
        }

        public ChannelSetConfiguration()
        {
        }

        /// <summary>
        /// Decodes with Encoding.Default and splits on "###". Empty segments, such as those before
        /// the first and after the last separator, are skipped. The first non-empty segment is the
        /// name and each later one becomes a channel. For "###Set###***0:X***...***###" the pieces
        /// are "", "Set", the channel text and "". Channels whose key repeats are dropped by add
        /// with a trace message.
        /// </summary>
        public ChannelSetConfiguration(byte[] bytes)
        {
            string[] scl = (Encoding.Default.GetString(bytes)).Split(new string[] { "###" }, StringSplitOptions.None);
            int listPos = 0;
            for (int i = 0; i < scl.Length; i++)
            {
                string sstring = scl[i];
                if (sstring.Length > 0)
                {
                    if (listPos == 0)
                    {
                        _userFriendlyName = sstring;
                    }
                    else
                    {
                          add(new CscChannel(sstring));
                    }

                    listPos++;
                }
            }
        }

        /// <summary>
        /// The byte data is read first; a non-empty name given here then replaces the stored one.
        /// </summary>
        public ChannelSetConfiguration(String userFriendlyName, byte[] bytes) : this(bytes)
        {
            if (userFriendlyName != null && userFriendlyName.Length > 0)
            {
                _userFriendlyName = userFriendlyName;
            }
        }

        /// <summary>
        /// Writes the format the byte constructor reads: separator, name, separator, then each
        /// channel followed by a separator. A channel whose text cannot be produced is logged and
        /// left out, so the output can hold fewer channels than the dictionary.
        /// </summary>
        public string toString()
        {
            string list = "###";
            list = list + _userFriendlyName + "###";
            foreach (var ccl in _channelList.Values )
            {
                 try
                {
                    list = list + ccl.getStringRepresentation() + "###";
                }
                catch(Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            }
            return list;
        }

        /// <summary>
        /// Same layout as toString, with a newline after each separator.
        /// </summary>
        public string toStringMultiLine()
        {
            string list = "###";
            list = list + _userFriendlyName + "###" + "\n";
            foreach (var ccl in _channelList.Values)
            {
                try
                {
                    list = list + ccl.getStringRepresentation() + "###" + "\n";
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            }
            return list;
        }

        /// <summary>
        /// Uses Encoding.Default like the byte constructor, so bytes read back under the same
        /// default encoding give the same text.
        /// </summary>
        public byte[] getBytes()
        {
            return Encoding.Default.GetBytes(toString());
        }

        public bool existsId(int ixPart, string id)
        {
            return _channelList.ContainsKey(createKey(ixPart, id));
        }

        /// <summary>
        /// Part 2 and id "T1" give "2:T1".
        /// </summary>
        private static string createKey(int ixPart, string id)
        {
            return string.Format("{0}:{1}", ixPart, id);
        }

        /// <summary>
        /// The returned list is new, but it holds the stored channel objects, so changes to them
        /// reach the configuration.
        /// </summary>
        public List<CscChannel> getAllChannelSetsList()
        {
            List<CscChannel> sclList = new List<CscChannel>();

            sclList.AddRange(_channelList.Values);

            return sclList;
        }

        /// <summary>
        /// Arranges each channel's tree in place, then sorts with CscChannel.CompareTo: tree-less
        /// channels first, the rest in tree order.
        /// </summary>
        public List<CscChannel> getArrangedChannelSetsList()
        {
            List<CscChannel> sclList = new List<CscChannel>();

            foreach (var ccl in _channelList.Values)
            {
                ccl.arrange();
                sclList.Add(ccl);
            }

            sclList.Sort();

            return sclList;
        }

        /// <summary>
        /// These list methods filter the dictionary by the channel's data-type predicates. Order
        /// follows dictionary enumeration, and the lists hold the stored channel objects.
        /// </summary>
        public List<CscChannel> getNumberAndStringChannelSetsList()
        {
            List<CscChannel> sclList = new List<CscChannel>();

            foreach (var ccl in _channelList.Values)
            {
                if (ccl.isNumber() || ccl.isString())
                {
                    sclList.Add(ccl);
                }
            }

            return sclList;
        }

        public List<CscChannel> getOnlyNumberChannelSetsList()
        {
            List<CscChannel> sclList = new List<CscChannel>();

            foreach (var ccl in _channelList.Values)
            {
                if (ccl.isNumber())
                {
                    sclList.Add(ccl);
                }
            }

            return sclList;
        }

        public List<CscChannel> getStatisticsChannelSetsList()
        {
            List<CscChannel> sclList = new List<CscChannel>();

            foreach (var ccl in _channelList.Values)
            {
                if (ccl.isStatistics())
                {
                    sclList.Add(ccl);
                }
            }

            return sclList;
        }

        public List<CscChannel> getSamplesChannelSetsList()
        {
            List<CscChannel> sclList = new List<CscChannel>();

            foreach (var ccl in _channelList.Values)
            {
                if (ccl.hasSamples())
                {
                    sclList.Add(ccl);
                }
            }

            return sclList;
        }

        public List<CscChannel> getImageChannelSetsList()
        {
            List<CscChannel> sclList = new List<CscChannel>();

            foreach (var ccl in _channelList.Values)
            {
                if (ccl.isImage())
                {
                    sclList.Add(ccl);
                }
            }

            return sclList;
        }

        /// <summary>
        /// Adds a leaf definition with no references, operator or constant.
        /// </summary>
        public void add(Channel channel)
        {
            add(channel, 0, null, 0, null, null, null);
        }

        public void add(Channel channel, int ixPart1, string inId1, int ixPart2, string inId2, string ooperator, double? constant)
        {
            add(new CscChannel(channel, ixPart1, inId1, ixPart2, inId2, ooperator, constant));
        }

        /// <summary>
        /// A duplicate key is logged and ignored, so the first channel added for a part and id
        /// stays.
        /// </summary>
        public void add(CscChannel configChannel)
        {
            if (existsId(configChannel.getIxPart(), configChannel.getId()))
            {
                Trace.WriteLine(string.Format("ChannelSetConfig.add( ) : Channel {0} with id {1} {2} exists already", configChannel.getDescription(), configChannel.getIxPart(), configChannel.getId()));
                return;
            }

            _channelList.Add(configChannel.createKey(), configChannel);
        }

        /// <summary>
        /// Unknown keys are ignored.
        /// </summary>
        public void setDataType(int ixPart, string channelId, Channel.DataType.Type dataType)
        {
            string key = createKey(ixPart, channelId);

            if (_channelList.ContainsKey(key))
            {
                _channelList[key].setDataType(dataType);
            }
        }

        /// <summary>
        /// Unknown keys give false.
        /// </summary>
        public bool isString(int ixPartition, string channelId)
        {
            string key = createKey(ixPartition, channelId);

            if (_channelList.ContainsKey(key))
            {
                return _channelList[key].isString();
            }
            return false;
        }

        /// <summary>
        /// The same reference gives true at once; null and other types give false.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == this)
            {
                return true;
            }
            if (!(o is ChannelSetConfiguration))
            {
                return false;
            }

            return equals((ChannelSetConfiguration)o);
        }

        /// <summary>
        /// Counts must match; then both lists are sorted by tree order, which arranges the trees,
        /// and compared pairwise with CscChannel.Equals. Keys and the name take no part, so
        /// channels are paired by position after sorting, not by id.
        /// </summary>
        public bool equals(ChannelSetConfiguration other)
        {
            List<CscChannel> thisCscList = new List<CscChannel>();
            List<CscChannel> otherCscList = new List<CscChannel>();

            thisCscList.AddRange(_channelList.Values);
            otherCscList.AddRange(other._channelList.Values);

            if (thisCscList.Count != otherCscList.Count)
            {
                return false;
            }

            thisCscList.Sort();
            otherCscList.Sort();

            for (int i = 0; i < thisCscList.Count; i++)
            {
                CscChannel tmp1 = thisCscList[i];
                CscChannel tmp2 = otherCscList[i];

                if (!tmp1.Equals(tmp2))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rewrites reference ids from oldID to newID in every channel. Dictionary keys, the
        /// channels' own ids, reference part indexes and trees are not touched, and build keeps any
        /// cached tree.
        /// </summary>
        internal void changePreliminaryIdToFinalId(string oldID, string newID)
        {
            foreach (var tmp in _channelList.Values)
            {
                if (string.Equals(tmp.getRef01Id(), oldID))
                {
                    tmp.setRef01Id(newID);
                }

                if (string.Equals(tmp.getRef02Id(), oldID))
                {
                    tmp.setRef02Id(newID);
                }
            }
        }

        /// <summary>
        /// True when every channel of the other configuration exists here under the same part and
        /// id and is equal to it; extra channels here do not matter. An empty other configuration
        /// counts as included; null does not.
        /// </summary>
        public bool includes(ChannelSetConfiguration other)
        {
            if (other == null)
            {
                return false;
            }

            foreach (var other_ccl in other._channelList.Values)
            {
                ChannelSetConfiguration.CscChannel this_ccl = getChannelById(other_ccl.getIxPart(), other_ccl.getId());

                if (this_ccl == null)
                {
                    return false;
                }

                if (!other_ccl.Equals(this_ccl))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null when no channel has this part and id.
        /// </summary>
        public CscChannel getChannelById(int ixPart, string id)
        {
            if (_channelList.ContainsKey(createKey(ixPart, id)))
            {
                return _channelList[createKey(ixPart, id)];
            }
            return null;
        }

        /// <summary>
        /// The channel must already be in the configuration, since the lookup result is
        /// dereferenced directly.
        /// </summary>
        public void copyChannelToConfigChannel(Channel channel)
        {
            getChannelById(channel.getIxPartition(), channel.getId()).fillFrom(channel);
        }

        /// <summary>
        /// Builds every channel's tree. Order does not matter, because build recurses into
        /// referenced channels and returns cached trees, so setTree only stores what build already
        /// cached.
        /// </summary>
        public void build(string userFriendlyName)
        {
            if (userFriendlyName != null && userFriendlyName.Length > 0)
            {
                _userFriendlyName = userFriendlyName;
            }

            foreach (var ccl in _channelList.Values)
            {
                ccl.setTree(ccl.build(this));
            }
        }

        /// <summary>
        /// Adds channels missing here, arranging them and sharing the other's objects. It then
        /// merges each incoming channel into the one stored under its key, and finally builds
        /// trees, taking the other's name when it is non-empty.
        /// </summary>
        public void integrate(ChannelSetConfiguration other)
        {
            foreach (var ccl in other._channelList.Values)
            {
                string id = ccl.getId();
                int ixPart = ccl.getIxPart();

                if (!existsId(ixPart, id))
                {
                    ccl.arrange();
                    _channelList.Add(ccl.createKey(), ccl);
                }

                // A channel added just above is merged with itself, which leaves it unchanged but
                // still requires it to have a tree.
                getChannelById(ixPart, id).integrate(ccl);
            }

            build(other._userFriendlyName);
        }

        public string getUserFriendlyName()
        {
            return _userFriendlyName;
        }

        
        public override int GetHashCode()
        {
            int hashCode = -93370554;
            hashCode = hashCode * -1521134295 + EqualityComparer<Dictionary<string, CscChannel>>.Default.GetHashCode(_channelList);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_userFriendlyName);
            return hashCode;
        }
    }
}
