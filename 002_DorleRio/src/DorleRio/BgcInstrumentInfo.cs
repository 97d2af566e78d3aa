/*
 * Describes an on-screen instrument by id, name and type, and can attach the channel it displays
 * from a ChannelSet. ChannelNumber starts at -1, meaning no channel. fillWithChannelSet matches it
 * against the channels' customized ids and, on a match, stores both the channel and its
 * configuration entry. CiChannelInfo adds an index and a mode to instruments built with only an
 * id.
 */
using WELDEZO;
using static WELDEZO.ChannelSetConfiguration;

namespace DorleRio
{
    public class InstrumentInfo
    {
        public int ChannelNumber { get; set; } = -1;

        public InstrumentInfo(int controlID, string name, EInstrumentType type)
        {
            InstrumentID = controlID;
            InstrumentName = name;
            InstrumentType = type;
        }

        /// <summary>
        /// Leaves InstrumentName null and InstrumentType at None, the enum's zero value.
        /// </summary>
        protected InstrumentInfo(int controlID)
        {
            InstrumentID = controlID;
        }

        public string ChannelDescription { get; set; }

        #region Member Variables

        public int InstrumentID { get; protected set; }

        public string InstrumentName { get; set; }

        public EInstrumentType InstrumentType { get; set; }

        public Channel Channel { get; internal set; }
        public CscChannel ChannelConfig { get; internal set; }

        public enum EInstrumentType
        {
            None = 0,
            Label = 1,
            TextInstrument = 2,
            Counter = 3,
            LineGraph = 4,
            BarGraph = 5,
            MultiLine = 6,
            Comparator = 8,
            Link = 11,
            GrowingShape = 15,
            Scale = 17,
            TargetCounter = 19,
            Percent = 24,
            PictureInstrument = 26,
            ConnectionInstrument = 30,
            Pacer = 32,
            Video = 41
        }

        /// <summary>
        /// True only for LineGraph, BarGraph, GrowingShape, Scale and Percent.
        /// </summary>
        public bool IsCiUsable
        {
            get
            {
                switch (InstrumentType)
                {
                    case EInstrumentType.LineGraph:
                    case EInstrumentType.BarGraph:
                    case EInstrumentType.GrowingShape:
                    case EInstrumentType.Scale:
                    case EInstrumentType.Percent:
                        return true;
                    default:
                        break;
                }
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Looks the channel up by the text of ChannelNumber, so 12 becomes "12", which matches the
        /// customized ids BgcChannelConfiguration gives physical and virtual channels; no match
        /// leaves Channel and ChannelConfig unchanged.
        /// </summary>
        internal void fillWithChannelSet(ChannelSet channelSet)
        {
          if (ChannelNumber == -1) return; // no channel in consider

          if (channelSet.existsCustomizedId(ChannelNumber.ToString()))
          {
            Channel c = new Channel(channelSet.getChannelByCustomizedId(ChannelNumber.ToString()));
            Channel = c;
            CscChannel cc = channelSet.getConfiguration().getChannelById(c.getIxPartition(), c.ID);
            ChannelConfig = cc;
          }
        }
    }


    public class CiChannelInfo : InstrumentInfo
    {
        public int CiChannelIndex { get; }

        public int CiMode { get; }

        /// <summary>
        /// Uses the id-only base constructor, so the name and type stay unset.
        /// </summary>
        internal CiChannelInfo(int ixChannel, int instrumentID, int mode) : base(instrumentID)
        {
            CiChannelIndex = ixChannel;

            this.InstrumentID = instrumentID;

            CiMode = mode;
        }
    }
}
