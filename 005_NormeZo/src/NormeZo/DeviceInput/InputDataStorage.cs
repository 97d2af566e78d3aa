/*
 * Holds measurement data by channel. Each InputDataStorageChannel keeps its sample values as a
 * float list plus fixed metadata and raises NewSampleEvent for every sample added, and
 * InputDataStorage gathers channels in a dictionary keyed by UniqueID. Only values are stored:
 * timestamps reach subscribers through the event and are rebuilt from the sampling step when
 * another channel's samples are replayed with addSamples. Live additions notify handlers
 * asynchronously, while replays notify them synchronously on the calling thread.
 * InputDataStorageChannelList gives linear lookups by name or id, and InputDataNewSampleEventArgs
 * carries a channel id with one sample.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Helper;

namespace NormeZo.DeviceInput
{
    /// <summary>
    /// One Sample-Value with time stamp
    /// </summary>
    [Serializable]
    public class InputDataStorageChannelSample
    {
        public float TimeStamp { get; private set; }
        public float Value { get; private set; }

        public InputDataStorageChannelSample(float timeStamp, float value)
        {
            this.TimeStamp = timeStamp;
            this.Value = value;
        }
        /// <summary>
        /// The timestamp is printed with three decimals in the current culture; for example, 0.02
        /// and 1.5 give t:0.020 v:1.5.
        /// </summary>
        public override string ToString()
        {
            return string.Format("t:{0:F3} v:{1}", TimeStamp, Value);
        }
    }

    /// <summary>
    /// One channel with samples
    /// </summary>
    [Serializable]
    public class InputDataStorageChannel
    {
        private readonly string _userfriendlyName;
        private readonly string _uniqueID;
        // quasi sample rate: number of samples in one second
        private readonly double _frequency;
        /// <summary>
        /// Seconds between samples, 1/frequency; for example, 50 gives 0.02, and a frequency of 0
        /// gives positive infinity because double division does not throw.
        /// </summary>
        private readonly double _equidistantTimestepInSec;
        private readonly string _unit;
        private DateTime _timeOfFirstSample; // not used at the moment

        public delegate void InputDataNewSampleEventHandler(object sender, InputDataNewSampleEventArgs args);
        public event InputDataNewSampleEventHandler NewSampleEvent;

        /// <summary>
        /// With isWhat false each subscriber is started on its own through BeginInvoke, with its
        /// exceptions caught and logged in the callback, so the caller does not wait, and all of
        /// them share one args object. With isWhat true all subscribers run on the caller's thread,
        /// and an exception stops the rest and reaches the caller.
        /// </summary>
        protected virtual void OnNewSampleEvent(InputDataStorageChannelSample sample, bool isWhat)
        {
            if (NewSampleEvent != null)
            {
                if (isWhat == false)
                {
                    InputDataNewSampleEventArgs args = new InputDataNewSampleEventArgs(this.UniqueID, sample);
                    foreach (InputDataNewSampleEventHandler h in NewSampleEvent.GetInvocationList())
                    {
                        h.BeginInvoke(this, args, ar =>
                        {
                            try { h.EndInvoke(ar); }
                            catch (Exception ex) { Helper.Auxiliary.logprint(11, "InputDataStorageChannel.OnNewSampleEvent : handler error " + ex.Message); }
                        }, null);
                    }
                }
                else
                {
                    NewSampleEvent(this, new InputDataNewSampleEventArgs(this.UniqueID, sample));
                }
            }
        }

        public InputDataStorageChannel(string userfriendlyName, string uniqueID, double frequency, string unit)
        {
            // Channels start out marked as used.
            this.IsUsed = true;

            _userfriendlyName = userfriendlyName;
            _uniqueID = uniqueID;
            _frequency = frequency;
            _equidistantTimestepInSec = 1.0 / frequency;
            _unit = unit;
        }
        private bool _doUse;
        /// <summary>
        /// Only values are kept; a sample's timestamp is dropped once the event has carried it.
        /// </summary>
        private List<float> _samples = new List<float>();

        public string UserfriendlyName
        {
            get { return _userfriendlyName; }
        }
        public string UniqueID
        {
            get { return _uniqueID; }
        }

        public bool IsUsed
        {
            get { return _doUse; }
            set { _doUse = value; }
        }
        internal void resetSamples()
        {
            _samples.Clear();
        }

        public double TimeDiffInSeconds
        {
            get { return _equidistantTimestepInSec; }
        }
        /// <summary>
        /// Indices outside 0..NbSamples-1 yield 0.0 rather than an exception.
        /// </summary>
        internal float getSampleValue(int index)
        {
            if ((index < 0) || (index >= _samples.Count))
                return 0.0f;

            return _samples[index];
        }
        public double Frequency
        {
            get { return _frequency; }
        }
        public string Unit
        {
            get { return _unit; }
        }
        public int NbSamples
        {
            get { return _samples.Count; }
        }
        public void addSample(float timeStamp, float sampleValue)
        {
            InputDataStorageChannelSample inputDataStorageChannelSample = new InputDataStorageChannelSample(timeStamp, sampleValue);
            this.addSample(inputDataStorageChannelSample);
        }

        /// <summary>
        /// The value is appended before the event is raised, so a handler already sees it in
        /// NbSamples; the wall-clock time is recorded only on the first add.
        /// </summary>
        public void addSample(InputDataStorageChannelSample sample)
        {
            if (_samples.Count == 0)
            {
                _timeOfFirstSample = DateTime.Now;
            }
            _samples.Add(sample.Value);

            OnNewSampleEvent(sample, false);
        }

        /// <summary>
        /// Requires an identical time step, compared as exact doubles, and an identical name, or it
        /// throws. The other channel's values are not appended here; they are replayed one by one
        /// as synchronous events from this channel, with timestamps rebuilt as step times index
        /// (step 0.02 and index 3 give 0.06).
        /// </summary>
        internal void addSamples(InputDataStorageChannel otherChannel)
        {
            if (_equidistantTimestepInSec != otherChannel._equidistantTimestepInSec)
                throw new Exception(String.Format("Different timeSteps: this {0}, other {1}", _equidistantTimestepInSec, otherChannel._equidistantTimestepInSec));

            if (_userfriendlyName != otherChannel._userfriendlyName)
                throw new Exception("Different Names: this " + _userfriendlyName + ", other " + otherChannel._userfriendlyName);

            for (int i = 0; i < otherChannel._samples.Count; i++)
            {
                InputDataStorageChannelSample sample = new InputDataStorageChannelSample((float)otherChannel._equidistantTimestepInSec * i, otherChannel._samples[i]);
                OnNewSampleEvent(sample, true);
            }
        }
    }

    [Serializable]
    public class InputDataStorageChannelList : List<InputDataStorageChannel>
    {
        /// <summary>
        /// Linear scan that returns the first match or null; a null argument throws because Equals
        /// is called on it.
        /// </summary>
        internal InputDataStorageChannel getChannelByUserfriendlyName(string userfriendlyName)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (userfriendlyName.Equals(this[i].UserfriendlyName))
                    return this[i];
            }
            return null;
        }
        /// <summary>
        /// Same pattern by id: first match or null, and a null id throws.
        /// </summary>
        internal InputDataStorageChannel getChannelByUniqueID(string uniqueID)
        {
            foreach (InputDataStorageChannel inputDataStorageChannel in this)
            {
                if (uniqueID.Equals(inputDataStorageChannel.UniqueID))
                    return inputDataStorageChannel;
            }
            return null;
        }
    }

    /// <summary>
    /// Structure to store all measurement data from several sources (usb devices, ...)
    /// Organized by key string (channel->unique id)
    /// </summary>
    [Serializable]
    public class InputDataStorage
    {
        /// <summary>
        /// Keyed by channel UniqueID, which addChannel keeps unique.
        /// </summary>
        private Dictionary<string, InputDataStorageChannel> _channelList;// as dictionary

        /// <summary>
        /// While set, addChannel ignores new channels without an error.
        /// </summary>
        public bool IsLocked { get; set; }

        public string NameTag { get; private set; }

        /// <summary>
        /// Excluded from serialization.
        /// </summary>
        [NonSerialized]
        public Thread WaitThread = null;

        public InputDataStorage() 
        {
            _channelList = new Dictionary<string, InputDataStorageChannel>();
            var time = System.DateTime.Now;
            // Tag built from the creation time with unpadded fields; for example, hour 9 followed
            // by minute 5 appears as 95.
            NameTag = string.Format("IDS-{0}{1}{2}-{3}{4}{5}{6}", time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
            Helper.Auxiliary.logprint(11, "InputDataStorageChannel.ctor :created " + NameTag);
        }

        internal void addChannel(InputDataStorageChannel channel)
        {
            Helper.Auxiliary.logprint(11, string.Format("InputDataStorage.addChannel 000 :  {0} --- {1}/{2}, freq:{3}, nbSamples:{4}", NameTag, channel.UserfriendlyName, channel.UniqueID, channel.Frequency, channel.NbSamples));

            // A locked storage drops the channel silently, while a duplicate id on an unlocked
            // storage throws.
            if (IsLocked)
            {
                Helper.Auxiliary.logprint(11, "InputDataStorage.addChannel 999 1 : isLocked");
                return;
            }

            if (_channelList.ContainsKey(channel.UniqueID))
            {
                throw new Exception("InputDataStorage.addChannel : Channel exists already");
            }

            _channelList.Add(channel.UniqueID, channel);


            Helper.Auxiliary.logprint(11, $"InputDataStorage.addChannel 999 9:  NbChannel={_channelList.Count}");
        }

        public override string ToString()
        {
            string str = $"----InputDataStorage-Info-Beginn--------";
            str += "num of cahnnels: " + _channelList.Count + "\n";

            foreach(KeyValuePair<string, InputDataStorageChannel> kvp in _channelList)
            {
                str += "    " + kvp.Key + " " + kvp.Value.UserfriendlyName +" NumOfvalues: "+ kvp.Value.NbSamples+"\n";
            }

            str += "----InputDataStorage-Info-End--------";
            return str;
        }
        /// <summary>
        /// True when no channel holds a sample, including when there are no channels at all.
        /// </summary>
        public bool isEmpty ()
        {
            foreach(KeyValuePair<string, InputDataStorageChannel> kvp in _channelList)
            {
                if (kvp.Value.NbSamples > 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the dictionary's live value view, not a copy; adding a channel while a caller
        /// enumerates it makes that enumeration throw.
        /// </summary>
        internal Dictionary<string, InputDataStorageChannel>.ValueCollection getChannelList()
        {
            return _channelList.Values;
        }
    }

    public class InputDataNewSampleEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly fields; in the asynchronous path the same instance reaches every handler.
        /// </summary>
        public readonly InputDataStorageChannelSample Sample;
        public readonly string ChannelID;

        public InputDataNewSampleEventArgs(string channelID, InputDataStorageChannelSample sample)
        {
            this.ChannelID = channelID;
            this.Sample = sample;
        }
    }
}
