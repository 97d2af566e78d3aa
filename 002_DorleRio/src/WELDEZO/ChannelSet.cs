/*
 * Keeps a list of channels ordered by partition and then by id, paired with a
 * ChannelSetConfiguration that gets an entry for each channel newly inserted. Channels arrive as
 * Channel objects or are built from text fields (description, id, unit, type code, two inputs,
 * operator). A channel whose partition and id already exist is merged instead of inserted. Values
 * and strings are routed to channels by partition and id, and each one also updates the data type
 * in the configuration. After reading, postProcessChannelSetAfterRead must first copy channels
 * into the configuration, then build it, then arrange each configuration channel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
#region ChannelSet
namespace WELDEZO
{
	/// <summary>
	/// standard loading of a ChannelSet
	/// Main list of acquired channels, 
	/// In addition to a ChannelSetConfiguration
	/// </summary>
	public class ChannelSet
	{
		static ChannelSet()
		{
			// Nothing in this class changes the flag, so the traces in Add stay off.
			_doLogging = false;
		}
		private static bool _doLogging;
		public ChannelSet()
		{
		}
		/// <summary>
		/// Writes one line per channel: a header, then the content. For numeric channels, at most
		/// five values are shown, followed by " ..." when there are more, so 7 values print 5
		/// values and " ...". A channel that matches none of the four branches throws. The
		/// configuration's own text is appended after all channel lines.
		/// </summary>
		public String ToStringLong()
		{
			String fmt = "{0,40} [{1,2}] {2,-9} {3,6} [{4,5}]->";
			String res="";
			int k;
			for (int ix = 0; ix < getNbChannels(); ix++)
			{
				// header
				res += String.Format(fmt,
					getChannel(ix).getDescription(), 
					getChannel(ix).getIxPartition(), 
					getChannel(ix).getId(), 
					getChannel(ix).getUnit(), 
					getChannel(ix).getDataType());
				k = Math.Min(getChannel(ix).getNbValues(), 5);
				// content
				if (getChannel(ix).isString())
				{
					res += String.Format(" {0,12}", getChannel(ix).getStringValue());
				}
				else if (getChannel(ix).isConstant())
				{
					res += String.Format(" {0,12}", getChannel(ix).getConstantValue());
				}
				else if (getChannel(ix).isNumber())
				{
					for (int six = 0; six < k; six++)
					{
						res += String.Format(" {0,12}", getChannel(ix).getValue(six));
					}
					if (getChannel(ix).getNbValues() > 5)
					{
					    res += " ...";
					}
				}
				else if (getChannel(ix).isImage())
				{
					res += String.Format(" {0,12}", getChannel(ix).getImage());
				}
				else
				{
					throw new NotImplementedException();
				}
				res += "\n";
			}
			// append
			res += getConfiguration().toStringMultiLine();
			res += "\n";
			return res;
		}

		public void Add(Channel channel)
		{
			Add(channel, 0, null, 0, null, null, null);
		}
		public void Add(Channel channel, int inIx1, String inId1, int inIx2, String inId2, String ooperator, double? constant)
		{
			Trace.WriteLineIf(_doLogging, String.Format("ChannelSet.Add 000 : channel : desc:{0,40} [{1,2}] {2,-9} unit:{3,6} type[{4,5}]->",
					channel.getDescription(),
					channel.getIxPartition(),
					channel.getId(),
					channel.getUnit(),
					channel.getDataType()));
			// Matching uses partition and id together, so the same id in two partitions gives two
			// separate channels. A merged channel adds no new configuration entry.
			if(existsId(channel.getIxPartition(), channel.getId()))
			{
				Trace.WriteLineIf(_doLogging, String.Format("ChannelSet.Add 100 : channel exists already : integrate"));
				getChannelById(channel.getIxPartition(), channel.getId()).integrate(channel);
			}
			else
			{
				Trace.WriteLineIf(_doLogging, String.Format("ChannelSet.Add 200 : channel is new : insert and add"));
				// find ix : insert sorted by Id
				int ix=0;
				// The scan runs from the end and stops at the first channel that the new one sorts
				// after. If there is none, the channel goes to index 0. For example, with [0:A,
				// 0:C, 1:B], inserting 0:B skips 1:B and 0:C, stops at 0:A and inserts at index 1.
				// Equal keys cannot occur, because existing ones were merged above.
				for (int cix = _channelList.Count - 1; cix >= 0; cix--)
				{
					if (channel.getIxPartition() > _channelList[cix].getIxPartition())
					{
						ix = cix + 1;
						break;
					}
					if (channel.getIxPartition() == _channelList[cix].getIxPartition()
						&& channel.getId().CompareTo(_channelList[cix].getId()) > 0)
					{
						ix = cix + 1;
						break;
					}
				}
				// The channel object itself is stored, not a copy.
				_channelList.Insert (ix, channel);
				_channelSetConfiguration.add(channel, inIx1, inId1, inIx2, inId2, ooperator, constant); // constant
			}
		}

		/// <summary>
		/// Fields are read by position: 0 id (required, an empty array throws), 1 unit, 2 type
		/// code, 3 and 4 inputs, 5 operator. Missing fields become null. For example,
		/// ["P1","bar","SMP"] gives id P1, unit bar, type Samples, and no inputs or operator.
		/// </summary>
		public void Add(String description, string []contentList)
		{
			String id;
			String unit;
			String type;
			String input01;
			String input02;
			String ooperator;

			id = contentList[0];
			int four = 1;

			if (contentList.Length > four)
			{
				unit = contentList[four];
			}
			else
			{
				unit = null;
			}
			four++;
			if (contentList.Length > 2)
			{
				type = contentList[four];
			}
			else
			{
				type = null;
			}
			four++;
			if (contentList.Length > four)
			{
				input01 = contentList[four];
			}
			else
			{
				input01 = null;
			}
			four++;
			if (contentList.Length > four)
			{
				input02 = contentList[four];
			}
			else
			{
				input02 = null;
			}
			four++;
			if (contentList.Length > four)
			{
				ooperator = contentList[four];
			}
			else
			{
				ooperator = null;
			}
			Add(description, id, unit, type, input01, input02, ooperator);
		}
		public void Add(String description, String id, String unit, String type)
		{
			this.Add(description, id, unit, type, null, null, null);
		}
		public void Add(String description, String id, String unit)
		{
			this.Add(description, id, unit, null, null, null, null);
		}
		public void Add(String description, String id)
		{
			this.Add(description, id, null, null, null, null, null);
		}
		/// <summary>
		/// A missing type code defaults to Statistics. For CNST the unit text is parsed as the
		/// constant, so unit "3" gives 3.0, and a non-numeric unit throws. The channel always gets
		/// partition -1 and frequency 1, so both inputs are looked up in partition -1.
		/// </summary>
		public void Add(String description, String id, String unit, String type, String input01, String input02, String inputOperator)
		{
			Channel.DataType dataType = new Channel.DataType();
			if (type == null)
			{
				dataType.type = Channel.DataType.Type.Statistics;
			}
			else
			{
				dataType.type = Channel.DataType.parse(type);
			}
			double? constant;
			constant = null;
			if (dataType.isConstant())
			{
				constant = (double)double.Parse (unit);
			}
			Channel channel = new Channel("-1", id, description, unit, 1, dataType);
			this.Add(channel, channel.getIxPartition(), input01, channel.getIxPartition(), input02, inputOperator, constant);
		}

		public Channel getChannel(int ixChannel)
		{
			return _channelList[ixChannel];
		}
		/// <summary>
		/// This and the following lookups are linear scans that return the first match, or null or
		/// false when nothing matches.
		/// </summary>
		public Channel getChannelByDescription(String description)
		{
			for (int ix = 0; ix < _channelList.Count; ix++)
			{
				if(_channelList[ix].getDescription().Equals(description))
				{
					return _channelList[ix];
				}
			}
			return null;
		}
		public bool existsDescription(String description)
		{
			for (int ix = 0; ix < _channelList.Count; ix++)
			{
				if(_channelList[ix].getDescription().Equals(description))
				{
					return true;
				}
			}
			return false;
		}
		public Channel getChannelById(int partition, String id)
		{
			for (int ix = 0; ix < _channelList.Count; ix++)
			{
				if (_channelList[ix].getId().Equals (id) && _channelList[ix].getIxPartition() == partition)
				{
					return _channelList[ix];
				}
			}
			return null;
		}
		public bool existsId(int partition, string id)
		{
			for (int ix = 0; ix < _channelList.Count; ix++)
			{
				if (_channelList[ix].getId().Equals (id) && _channelList[ix].getIxPartition() == partition)
				{
					return true;
				}
			}
			return false;
		}
		internal Channel getChannelByCustomizedId(string customizedId)
		{
			for (int ix = 0; ix < _channelList.Count; ix++)
			{
				// Channels without a customized id are skipped rather than compared.
				if (_channelList[ix].CustomizedID != null
				    && _channelList[ix].CustomizedID.Equals (customizedId))
				{
					return _channelList[ix];
				}
			}
			return null;
		}

		internal bool existsCustomizedId(string customizedId)
		{
			for (int ix = 0; ix < _channelList.Count; ix++)
			{
				if (_channelList[ix].CustomizedID != null 
				    && _channelList[ix].CustomizedID.Equals (customizedId))
				{
					return true;
				}
			}
			return false;
		}
		
		public int getNbChannels()
		{
			return _channelList.Count;
		}
		public ChannelSetConfiguration getConfiguration()
		{
			return _channelSetConfiguration;
		}

		/// <summary>
		/// If the configuration already marks the channel as String, the value is dropped.
		/// Otherwise the count decides the type: the first value makes it Statistics, and a second
		/// or later value makes it Samples. A StringChannelException from addValue is logged, and
		/// the configuration entry is marked String.
		/// </summary>
		public void addValueToChannelById(int ixPartition, String channelId, double timeStamp, double value)
		{
			Channel channel = getChannelById(ixPartition, channelId);
			try
			{
				if (!_channelSetConfiguration.isString(ixPartition, channelId))
				{
					channel.addValue(timeStamp, value);
					if (channel.getNbValues() == 1)
					{
						_channelSetConfiguration.setDataType(ixPartition, channelId, WELDEZO.Channel.DataType.Type.Statistics);
					}
					if (channel.getNbValues() > 1)
					{
						_channelSetConfiguration.setDataType(ixPartition, channelId, WELDEZO.Channel.DataType.Type.Samples);
					}
				}
			}
			catch (StringChannelException ex)
			{
				_channelSetConfiguration.setDataType(ixPartition, channelId, WELDEZO.Channel.DataType.Type.String);
				Trace.WriteLine(ex);
			}
		}

		/// <summary>
		/// The channel must already exist. Empty content leaves the channel unchanged, but the
		/// configuration is still marked String.
		/// </summary>
		public void addStringToChannelById(int ixPartition, String channelId, String content)
		{
			getChannelById(ixPartition, channelId).addString(content);
			_channelSetConfiguration.setDataType(ixPartition, channelId, WELDEZO.Channel.DataType.Type.String);
		}

		public void buildChannelSetConfiguration(String userFriendlyName)
		{
			this._channelSetConfiguration.build(userFriendlyName);
		}
		/// <summary>
		/// The other set's Channel objects are added by reference, so both sets then share them. A
		/// failure on one channel is logged and skipped so that the rest still get added. The
		/// configurations are merged only after all channels.
		/// </summary>
		public void integrate(ChannelSet other)
		{
			for (int ix = 0; ix < other.getNbChannels(); ix++)
			{
				try
				{
					this.Add(other.getChannel(ix));
				}
				catch (Exception e)
				{
					Trace.WriteLine(e);
				}
			}
			try
			{
				this._channelSetConfiguration.integrate(other.getConfiguration());
			}
			catch (Exception e)
			{
				Trace.WriteLine(e);
			}
		}
		/// <summary>
		/// copy from channelset to channelSetConfigutation
		/// used in ChannelSet.PostProcess
		/// </summary>
		public void copyChannelToConfigChannel(int ixChannel)
		{
			this.getConfiguration().copyChannelToConfigChannel(this.getChannel(ixChannel));
		}
		
		/// <summary>
		/// The order is required: every channel is copied into the configuration before build runs,
		/// and arrange is called only on the built entries, looked up by partition and id.
		/// </summary>
		public void postProcessChannelSetAfterRead(String name)
		{
			for (int ix = 0; ix < getNbChannels(); ix++)
			{
				copyChannelToConfigChannel(ix);
			}
			buildChannelSetConfiguration(name);
			for (int ix = 0; ix < getNbChannels(); ix++)
			{
				Channel channel = getChannel(ix);
				// config-channel is ready, arrange it
				getConfiguration().getChannelById(channel.getIxPartition(), channel.getId()).arrange();
			}
		}		
		
		private List<Channel> _channelList = new List<Channel>();

		private ChannelSetConfiguration _channelSetConfiguration = new ChannelSetConfiguration();
	}
}
#endregion
