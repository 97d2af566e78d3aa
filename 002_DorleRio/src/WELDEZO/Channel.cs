/*
 * Stores one channel's data: index-aligned lists of values and timestamps, an optional text
 * content, and a nested DataType whose type decides how the channel is read. Data comes in through
 * addValue or addString, and addString switches the type to String, after which addValue throws.
 * integrate merges a second channel with the same partition, id and DataType object, filling only
 * parts of this channel that are still empty. Most is* queries on Channel forward to DataType,
 * which also converts its type to and from short text codes. Channels compare by ID alone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
#region Channel
namespace WELDEZO
{
	/// <summary>
	/// A channel is a data set, associated with some metadata.
	/// Actually the metadata are found in the ChannelSetConfiguration 
	/// and not in the Channel. 
	/// </summary>
	public class Channel : IComparable
	{
		/// <summary>
		/// The partition arrives as text and goes through int.Parse, so non-numeric text throws
		/// FormatException; ChannelSet passes "-1". A null unit keeps the "" default, and _timeDiff
		/// is a double division, so a frequency of 0 gives infinity rather than an exception.
		/// </summary>
		public Channel(string partition, string id, string description, string unit, double sampleFrequency, DataType dataType)
		{
			_lastTimeStamp = -1;
			_ixPartition = int.Parse (partition);
			_id = id;
			_description = description;
			_dataType = dataType;
			if (unit != null)
			{
				_unit = unit;
			}
			_sampleFrequency = sampleFrequency ;
			_timeDiff = 1 / _sampleFrequency ;
			if (_dataType == null)
			{
				Trace.WriteLine("Channel 900 : _dataType == null");
			}
		}

		/// <summary>
		/// Values and timestamps go into new lists, so adding to the copy leaves the source
		/// unchanged. The DataType is shared by reference, so addString on either channel changes
		/// the type seen by both.
		/// </summary>
		public Channel(Channel other)
		{
			_ixPartition = other._ixPartition;
			_description = other._description;
			_id = other._id;
			_customizedId = other._customizedId;
			_unit = other._unit;
			_sampleFrequency = other._sampleFrequency ;
			_lastTimeStamp = other._lastTimeStamp;
			_timeDiff = other._timeDiff;
			_valueList = new List<double>();
			_valueList.AddRange(other._valueList);
			_timeStamp = new List<double>();
			_timeStamp.AddRange(other._timeStamp);
			_dataType = other._dataType;
			_stringContent = other._stringContent;
			_imageContent = other._imageContent;
		}

		/// <summary>
		/// The DataType test compares references, since DataType does not override equality, so two
		/// equal but separate DataType objects stop the merge. Each part is taken from other only
		/// while this channel's own part is empty, and nothing is appended to existing data.
		/// </summary>
		public void integrate(Channel other)
		{
			if(_ixPartition != other._ixPartition 
				|| !_id.Equals(other._id) 
				|| (_dataType != other._dataType))
			{
				return;
			}
			if(_lastTimeStamp == -1)
			{
				_lastTimeStamp = other._lastTimeStamp;
			}
			if(isString())
			{
				if(_stringContent == null)
				{
					_stringContent = other._stringContent;
				}
			}
			if(isImage())
			{

			}
			if(_timeStamp.Count == 0)
			{
				_timeStamp.AddRange(other._timeStamp);
			}
			if(_valueList.Count == 0)
			{
				_valueList.AddRange(other._valueList);
			}
			if (_dataType == null)
			{
				Trace.WriteLine("Channel.integrate 900 : _dataType == null");
			}
		}

		public override String ToString()
		{
			return _ixPartition + ":" + _id + ": " + _description ;
		}
		public String ID		
		{
			get
			{
				return _id;
			}
		} 
		public string getId()
		{
			return _id;
		}
		public String Description		
		{
			get{
				return _description;
			}
		} 
		public string getDescription()
		{
			return _description;
		} 
		public String CustomizedID		
		{
			get
			{
				return _customizedId;
			}
			set
			{
				_customizedId = value;
			}
		} 
		/// <summary>
		/// Null or empty content is ignored. Otherwise the content replaces any earlier text.
		/// </summary>
		public void addString(String content)
		{
			if (content != null && content.Length > 0)
			{
				_stringContent = content;
				_dataType.type = DataType.Type.String;
			}
		}
		/// <summary>
		/// Throws once the channel is typed String; ChannelSet catches this and marks its
		/// configuration entry as String. Each value is stored together with its timestamp, so
		/// index i refers to the same sample in both lists.
		/// </summary>
		public void addValue(double timeStamp, double value)
		{
			if(isString())
			{
				throw new StringChannelException();
			}
			if(_lastTimeStamp == -1)
			{
				_valueList.Add(value);
				_timeStamp.Add(timeStamp);
			}
			else
			{
				_valueList.Add(value);
				_timeStamp.Add(timeStamp);
			}
			_lastTimeStamp = timeStamp;
		}

		public String Unit		
		{
			get
			{
				return _unit; 
			}
		}
		public string getUnit()
		{
			return _unit;
		}

		public double getValue(int index)
		{
			return _valueList[index];
		}
		public double? getLastValue()
		{
			if (_valueList.Count == 0)
			{
				return null;
			}
			return (_valueList[_valueList.Count - 1]);
		}
		/// <summary>
		/// The constant is read from the unit text, so a unit of "2.5" returns 2.5. A unit that
		/// cannot be parsed throws FormatException.
		/// </summary>
		public double? getConstantValue()
		{
			if (isConstant())
			{
				return (double) (double.Parse(_unit));
			}
			return null;
		}
		/// <summary>
		/// For a channel that is not a String, this returns the last value as text, or an empty
		/// string when there are no values, since a null double? formats as "".
		/// </summary>
		public string getStringValue()
		{
			if(isString())
			{
				return _stringContent;
			}
			return getLastValue ().ToString ();
		}
		public Object getImage()
		{
			if (isImage())
			{
				return _imageContent;
			}
			return null;
		}
		public int getNbValues()
		{
			return _valueList.Count;
		}
		/// <summary>
		/// ToArray returns a new array, so changing it leaves the channel untouched.
		/// </summary>
		public double[] getValues()
		{
			return _valueList.ToArray();
		}
		public double[] getTimeStamps()
		{
			return _timeStamp.ToArray();
		}
		public bool isStatistics()
		{
			if (_dataType == null)
			{
				Trace.WriteLine("Channel.isStatistics 900 : _dataType == null");
			}
			return _dataType.isStatistics();
		}
		public bool hasSamples()
		{
			return _dataType.hasSamples();
		}
		public bool isString()
		{
			if (_dataType == null)
			{
				Trace.WriteLine("Channel.isString 900 : _dataType == null");
			}
			return _dataType.isString();
		}
		public bool isImage()
		{
			return _dataType.isImage();
		}
		public bool isNumber()
		{
			return _dataType.isNumber();
		}
		public bool isConstant()
		{
			return _dataType.isConstant();
		}
		public double getSampleFrequency()
		{
			return _sampleFrequency;
		}
		public int IxPartition
		{
			get { return _ixPartition; }
		}
		public int getIxPartition()
		{
			return _ixPartition;
		}
		public DataType Type
		{
			get { return _dataType; }
		}
		public DataType getDataType()
		{
			if(_dataType == null)
			{
				Trace.WriteLine("Channel.getDataType 900 : _dataType == null");
			}
			return _dataType;
		}
		protected string _description;
		protected string _id;
		protected string _customizedId;
		protected string _unit = "";
		protected double _sampleFrequency;
		private double _timeDiff;
		/// <summary>
		/// A value of -1 marks a channel that has not yet received a value. integrate checks it to
		/// decide whether to take the other channel's last timestamp.
		/// </summary>
		private double _lastTimeStamp = -1;
		private String _stringContent;
		object _imageContent;
		private List<double> _valueList = new List<double> ();
		private List<double> _timeStamp = new List<double> ();
		protected int _ixPartition = -1;
		private DataType _dataType = new DataType();
		/// <summary>
		/// obj must be a Channel. Any other type makes the as-cast null, and reading its ID then
		/// throws.
		/// </summary>
		public int CompareTo (object obj)
		{
			return ID.CompareTo ((obj as Channel).ID);
		}

		/// A DataType is a sub-part of the data . 
		/// It is not considered as a Channel because does not uniquely identify a data partition
		/// for example {Pressure,Statistics} is a DataType AND a Channel . 
		/// Each channel is associated with a DataType
		public class DataType
		{
			public DataType()
			{
				type = Type.None;
			}
			public DataType(Type t)
			{
				type = t;
			}
			public enum Type
			{
				None,
				Samples, Statistics, Constant, String, Image
			};
			public Type type { get; set; }
			public override String ToString()
			{
				return DataType2String(this);
			}
			/// <summary>
			/// Text codes map to types as SMP, STAT, CNST, STR and IMG. Any other text throws
			/// NotImplementedException, and null input throws before any comparison.
			/// </summary>
			public static Type parse(string input)
			{
				if (input.Equals("SMP"))
				{
					return Type.Samples;
				}
				else if (input.Equals("STAT"))
				{
					return Type.Statistics;
				}
				else if (input.Equals("CNST"))
				{
					return Type.Constant;
				}
				else if (input.Equals("STR"))
				{
					return Type.String;
				}
				else if (input.Equals("IMG"))
				{
					return Type.Image;
				}
				else
				{
					throw new NotImplementedException();
				}
			}
			/// <summary>
			/// This is the reverse of parse. None, or any type without a code, gives null.
			/// </summary>
			public static string DataType2String(DataType type)
			{
				switch (type.type)
				{
					case Type.Samples:
						return "SMP";
					case Type.Statistics:
						return "STAT";
					case Type.Constant:
						return "CNST";
					case Type.String:
						return "STR";
					case Type.Image:
						return "IMG";
					default:
						return null;
				}
			}

			public bool isStatistics()
			{
				return (type == Type.Statistics);
			}
			public bool hasSamples()
			{
				return (type == Type.Samples);
			}
			public bool isString()
			{
				return (type == DataType.Type.String);
			}
			/// <summary>
			/// Returns false for every type, so Channel.isImage is also false for every channel.
			/// </summary>
			public bool isImage()
			{
				return false;
			}
			public bool isConstant()
			{
				return type == Type.Constant;
			}
			/// <summary>
			/// Only Samples and Statistics count as numbers. Constant, String and None do not.
			/// </summary>
			public bool isNumber()
			{
				return (hasSamples() || isStatistics());
			}
		}
	}
}
#endregion
