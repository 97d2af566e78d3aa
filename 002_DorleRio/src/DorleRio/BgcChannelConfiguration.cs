/*
 * Builds a ChannelSet from a channel-configuration database file by reading its SetInfo,
 * PhysicalChannels, VirtualChannels, GeneralConstants and AlgorithmSettings tables. The
 * constructor does all the work in a fixed order. Physical channels are added first and record a
 * map from their PChannelNumber to the generated source id. Virtual channels then use that map to
 * resolve their inputs, and constants come last. Every channel goes into partition 0. Once all
 * rows are added, the set is post-processed with the set description and checked for equal
 * entries, and getChannelSet hands out the finished set.
 */
using System;
using System.Collections.Generic;
using WELDEZO;
using static WELDEZO.ChannelSetConfiguration;
using System.Data;

namespace DorleRio
{
    public class BgcChannelConfiguration
    {
        private string _fileName;
        /// <summary>
        /// Physical, virtual and constant channels all use this partition, passed as text to the
        /// Channel constructor and as an index to ChannelSet.Add.
        /// </summary>
        private const int DefaultPartition = 0;
        /// <summary>
        /// The constructor replaces this instance before it fills the set.
        /// </summary>
        private ChannelSet _channelSet = new ChannelSet();

        public BgcChannelConfiguration(string channelConfigurationFileWithPath)
        {
            _fileName = channelConfigurationFileWithPath;

            WeldezoDbConnection connection = new WeldezoDbConnection(_fileName);
            WeldezoDbTable setInfoTable = connection.connectWithTable("SetInfo");
            WeldezoDbTable virtualChannelsTable = connection.connectWithTable("VirtualChannels");
            WeldezoDbTable physicalChannelsTable = connection.connectWithTable("PhysicalChannels");
            WeldezoDbTable generalConstantsTable = connection.connectWithTable("GeneralConstants");
            WeldezoDbTable algorithmSettingsTable = connection.connectWithTable("AlgorithmSettings");

            // SetInfo must have at least one row; only the first row's Description is read, and it
            // is passed on to postProcessChannelSetAfterRead as well.
            Description = setInfoTable.Table.Rows[0]["Description"].ToString();
            _channelSet = new ChannelSet();

            // Maps each physical channel's PChannelNumber, as text, to its final source id;
            // addPhysicalChannel fills it and addVirtualChannel reads it, so physical rows must be
            // processed before virtual ones.
            Dictionary<string, string> preliminaryIdToFinalId = new Dictionary<string, string>();
            foreach (DataRow physicalChannelRow in physicalChannelsTable.Table.Rows)
            {
                addPhysicalChannel(ref preliminaryIdToFinalId, physicalChannelRow);
            }

            foreach (DataRow virtualChannelRow in virtualChannelsTable.Table.Rows)
            {
                addVirtualChannel(preliminaryIdToFinalId, virtualChannelRow, algorithmSettingsTable);
            }

            foreach (DataRow constantRow in generalConstantsTable.Table.Rows)
            {
                addConstant(constantRow);
            }

            // Runs only after every channel and constant has been added; errorCheck then inspects
            // the resulting configuration.
            _channelSet.postProcessChannelSetAfterRead(Description);
            errorCheck();

            connection.Close();
        }

        /// <summary>
        /// Compares each pair of entries once with Equals, taking j &gt; i; the first equal pair
        /// throws a plain Exception that aborts the constructor. The cost grows with the square of
        /// the entry count.
        /// </summary>
        private void errorCheck()
        {
            List<CscChannel> myChannelSetsList = _channelSet.getConfiguration().getAllChannelSetsList();
            for (int i = 0; i < myChannelSetsList.Count; ++i)
                for (int j = i + 1; j < myChannelSetsList.Count; ++j)
                    if (myChannelSetsList[i].Equals(myChannelSetsList[j]))
                        throw new Exception();
        }


        /// <summary>
        /// The numeric columns go through int.Parse, so an empty or non-numeric cell throws
        /// FormatException and stops the whole load.
        /// </summary>
        private void addPhysicalChannel(ref Dictionary<string, string> preliminaryIdToFinalId, DataRow row)
        {
            int ixPartition = DefaultPartition;
            int sensorType = int.Parse(row["SensorType"].ToString());
            // A row with this sensor type is rejected, which aborts loading the entire file.
            if (sensorType == (int) CscSensorType.eEdfOff) throw new Exception("Indifferent sensor type");
            string encoderChannel = row["EncoderChannel"].ToString();
            int encoderNumber = int.Parse(row["EncoderNumber"].ToString());
            int pChannelNumber = int.Parse(row["PChannelNumber"].ToString());
            string preliminarySourceId = pChannelNumber.ToString();
            // The source id is the encoder number, then the sensor type padded to three digits,
            // then the encoder channel text: encoder 2, sensor type 7 and channel "A" give
            // "2007A".
            string finalSourceId = String.Format("{0}{1:000}", encoderNumber, sensorType);

            finalSourceId += encoderChannel;
            // Dictionary.Add throws ArgumentException if two rows share a PChannelNumber.
            preliminaryIdToFinalId.Add(preliminarySourceId, finalSourceId);

            string description = row["Description"].ToString();
            string units = "";
            // Physical channels get a fixed rate of 128, no units, no links, no algorithm and no
            // constant.
            double sampleRate = 128;
            Channel.DataType dataType = new Channel.DataType(Channel.DataType.Type.Samples);
            string linkedPhysicalChannelId = null;
            string linkedVirtualChannelId = null;
            string virtualAlgorithmIdAndOptionCode = null;
            double? constantValue = null;
            Channel channel = new Channel(ixPartition.ToString(), finalSourceId, description, units, sampleRate, dataType);
            // The customized id is the bare channel number, such as "12";
            // InstrumentInfo.fillWithChannelSet looks channels up by this value.
            channel.CustomizedID = pChannelNumber.ToString("0");
            _channelSet.Add(channel, ixPartition, linkedPhysicalChannelId, ixPartition, linkedVirtualChannelId, virtualAlgorithmIdAndOptionCode, constantValue);
        }

        /// <summary>
        /// Each virtual channel takes its VChannelNumber as its id, looks up its optional algorithm
        /// setting row, and resolves its two inputs into link ids.
        /// </summary>
        private void addVirtualChannel(Dictionary<string, string> preliminaryIdToFinalId, DataRow virtualChannelRow, WeldezoDbTable algorithmSettings)
        {
            int ixPartition = DefaultPartition;
            int vChannelNumber = int.Parse(virtualChannelRow["VChannelNumber"].ToString());
            // The filter compares VChannelNumber numerically; only the first matching row is used,
            // and no match leaves algorithmSettingRow null.
            DataRow[] rows = algorithmSettings.Table.Select(String.Format("VChannelNumber = {0}", vChannelNumber));
            DataRow algorithmSettingRow = (rows != null && rows.Length > 0) ? rows[0] : null;

            string finalId = "" + vChannelNumber;
            string description = virtualChannelRow["Description"].ToString();
            string units = "";
            double sampleRate = 128;
            bool isStatistics = false;
            if (!isStatistics)
            {
                // A description ending in Mean, Min, Max or St dev, such as "Pulse Mean", marks
                // the channel as Statistics; the suffix test is case-sensitive.
                if (description.EndsWith("Mean")) isStatistics = true;
                if (description.EndsWith("Min")) isStatistics = true;
                if (description.EndsWith("Max")) isStatistics = true;
                if (description.EndsWith("St dev")) isStatistics = true;
            }

            Channel.DataType channelType = isStatistics ? new Channel.DataType(Channel.DataType.Type.Statistics) : new Channel.DataType(Channel.DataType.Type.Samples);

            // Input numbers above 100 are kept as they are. Numbers from 1 to 100 are translated
            // through the physical map, so input "5" becomes the id built for PChannelNumber 5.
            // Zero or less leaves the link null. A physical number missing from the map throws
            // KeyNotFoundException, and both inputs must parse as integers.
            string preliminaryId = virtualChannelRow["Input1"].ToString();
            string linkedPhysicalChannelId = null;
            if (Int32.Parse(preliminaryId) > 100)
            {
                // virtual
                linkedPhysicalChannelId = "" + preliminaryId;
            }
            else if (Int32.Parse(preliminaryId) > 0)
            {
                // physical
                linkedPhysicalChannelId = preliminaryIdToFinalId[preliminaryId];
            }

            // Input2 follows the same three cases and fills the second link id.
            preliminaryId = virtualChannelRow["Input2"].ToString();
            string linkedVirtualChannelId = null;
            if (Int32.Parse(preliminaryId) > 100)
            {
                // virtual
                linkedVirtualChannelId = "" + preliminaryId;
            }
            else if (Int32.Parse(preliminaryId) > 0)
            {
                // physical
                linkedVirtualChannelId = preliminaryIdToFinalId[preliminaryId];
            }

            string virtualAlgorithmIdAndOptionCode = virtualChannelRow["AlgorithmID"].ToString();
            // With no settings row, or an option of "0", the bare algorithm id is kept; otherwise
            // AlgorithmID "7" with Option "3" becomes "7:3".
            if (algorithmSettingRow != null && algorithmSettingRow["Option"].ToString() != "0")
            {
                virtualAlgorithmIdAndOptionCode += ":" + algorithmSettingRow["Option"];
            }

            double? constantValue = null;
            Channel channel = new Channel(ixPartition.ToString(), finalId, description, units, sampleRate, channelType);
            channel.CustomizedID = vChannelNumber.ToString();
            _channelSet.Add(channel, ixPartition, linkedPhysicalChannelId, ixPartition, linkedVirtualChannelId, virtualAlgorithmIdAndOptionCode, constantValue);
        }

        /// <summary>
        /// Constants are stored as Constant channels with rate 0 and their ConstantNumber as id;
        /// unlike physical and virtual channels, they get no customized id.
        /// </summary>
        private void addConstant(DataRow row)
        {
            int ixPartition = DefaultPartition;
            int constantNumber = int.Parse(row["ConstantNumber"].ToString());

            string finalConstantId = constantNumber.ToString();
            string description = row["Description"].ToString();
            string units = "";
            double sampleRate = 0;
            Channel.DataType dataType = new Channel.DataType(Channel.DataType.Type.Constant);
            string linkedPhysicalChannelId = null;
            string linkedVirtualChannelId = null;
            string virtualAlgorithmIdAndOptionCode = null;

            // The Value cell must parse as a double in the current culture, or the load fails.
            double? constantValue = double.Parse(row["Value"].ToString());

            // The same Value text is also passed in the units slot of the channel.
            units = row["Value"].ToString();

            Channel channel = new Channel(ixPartition.ToString(), finalConstantId, description, units, sampleRate, dataType);
            _channelSet.Add(channel, ixPartition, linkedPhysicalChannelId, ixPartition, linkedVirtualChannelId, virtualAlgorithmIdAndOptionCode, constantValue);
        }

        public string Description { get; }

        /// <summary>
        /// Returns the instance the constructor filled, not a copy.
        /// </summary>
        public ChannelSet getChannelSet()
        {
            return _channelSet;
        }
    }
}
