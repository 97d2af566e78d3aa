using System;
using System.Collections.Generic;

using Helper;

namespace NormeZo.DeviceInput
{
    /// <summary>
    /// This abstract class is a manager for connections to input data devices.
    /// </summary>
    public abstract class InputDataConnectionManager
    {
        /// <summary>
        /// Maps a category name to the unique IDs of its channels; derived classes fill it, and
        /// hasChannelCategories and getUniqueChannelIdListOfCategory read it.
        /// </summary>
        protected Dictionary<string, HashSet<string>> _channelCategory = new Dictionary<string, HashSet<string>>();

        /// <summary> maps the uniqueID of an InputDataStorageChannel onto an index in the _channelList </summary>
        private Dictionary<string, int> _channelIndexForUniqueID = new Dictionary<string, int>();

        /// <summary> all channels to be recorded </summary>
        private InputDataStorageChannelList _channelList = new InputDataStorageChannelList();

        /// <summary> maps unique channel names onto usage flags </summary>
        private Dictionary<string, bool> _channelUsage = new Dictionary<string, bool>();

        /// <summary> all unique IDs of the channel </summary>
        private List<string> _uniqueIDList = new List<string>();

        /// <summary>
        /// In case IsUsed is false, the channel is not used.
        /// ViewProperties, existing internal channels and all other options will therfore be ignored.
        /// </summary>
        private bool _isUsed = true;

        public bool IsUsed
        {
            get
            {
                return _isUsed;
            }
            set
            {
                this._isUsed = value;
            }
        }

        public string Prefix
        {
            get
            {
                return _idPrefix;
            }
        }

        protected InputDataConnectionView View { get; set; }

        private string _idPrefix;

        protected InputDataConnectionManager(InputDataConnectionView view, string idPrefix)
        {
            // The prefix must be set before createInitialChannelList runs, because the channels
            // added there get IDs built from it.
            this._idPrefix = idPrefix;
            this.View = view;
            this.IsUsed = true;
            // This abstract call runs the derived override before the derived constructor body, so
            // the override may rely only on field initializers, the prefix and the view.
            createInitialChannelList();
        }

        abstract internal void createInitialChannelList();

        /// <summary>
        ///                         append all samples in inputDataStorage to the end of the corresponding channel array
        /// </summary>
        /// <param name="inputDataStorage">                    all channels in here will be appended to the ones in the view.
        ///                                                 The channels will be matched by name. This means that the channels in the
        ///                                                 newly loaded file must have the same name as the ones that have already
        ///                                                 been defined internally.</param>
        public void addSamplesFromInputDataStorage(InputDataStorage inputDataStorage)
        {
            foreach (InputDataStorageChannel newChannel in inputDataStorage.getChannelList())
            {
                // Every local channel with a matching UniqueID receives the samples; incoming
                // channels without a match are ignored.
                for (int i = 0; i < this._channelList.Count; i++)
                {
                    if (newChannel.UniqueID.Equals(this._channelList[i].UniqueID))
                    {
                        _channelList[i].addSamples(newChannel);
                    }
                }
            }
        }

        /// <summary>
        ///                              append all samples in inputDataStorage to the end of the corresponding channel array
        /// </summary>
        /// <param name="inputDataStorage">                     all channels in here will be appended to the ones in the view.
        ///                                                  The channels will be matched by name. This means that the channels in the
        ///                                                  newly loaded file must have the same name as the ones that have already
        ///                                                  been defined internally.</param>
        /// <param name="finalTimeStamp">                      timestamp of the  finalValue; in case the value is not 0, the final value of
        ///                                                  each channel  will be repeated at the time of the timestamp</param> 
        public void addSamplesFromInputDataStorage(InputDataStorage inputDataStorage, float finalTimeStamp)
        {
            foreach (InputDataStorageChannel newChannel in inputDataStorage.getChannelList())
            {
                for (int i = 0; i < this._channelList.Count; i++)
                {
                    if (newChannel.UniqueID.Equals(this._channelList[i].UniqueID))
                    {
                        _channelList[i].addSamples(newChannel);
                        // Zero means no final timestamp; otherwise the last value is repeated at
                        // finalTimeStamp, which requires newChannel to hold at least one sample.
                        if (finalTimeStamp != 0)
                        {
                            // repeat the final value at the given time
                            _channelList[i].addSample(finalTimeStamp, newChannel.getSampleValue(newChannel.NbSamples - 1));
                        }
                    }
                }
            }
        }

        /// <summary>
        ///                             add  channel entry in _channelList lists
        /// </summary>
        /// <param name="uniqueID">                        the string to be appended</param>
        /// <param name="sample">the sample to be appended</param>
        public void addSampleToChannelByUniqueID(string uniqueID, InputDataStorageChannelSample sample)
        {
            // The dictionary indexer throws KeyNotFoundException for an ID that was never added
            // through channelList_Add.
            _channelList[_channelIndexForUniqueID[uniqueID]].addSample(sample);
        }

        /// <summary>
        ///                             add a channel name to the list
        /// </summary>
        /// <param name="userFriendlyName">                ...</param>
        /// <param name="idSuffix">                        ...</param>
        /// <param name="frequency">                       the sampling frequency of the channel</param>
        /// <returns>                                      the uniqueId of the added channel = uniqueIDPrefix + idSuffix</returns>
        public string channelList_Add(string userFriendlyName, string idSuffix, double frequency, string unit)
        {
            Auxiliary.WriteLine(11, "InputDataConnectionManager.channelList_Add 000 : " + userFriendlyName + idSuffix);
            // The stored ID is prefix plus suffix, e.g. prefix "A_" and suffix "x" give "A_x".
            InputDataStorageChannel newChannel = new InputDataStorageChannel(userFriendlyName, _idPrefix + idSuffix, frequency, unit);

            // check if channel with this id already exists
            if (this._uniqueIDList.Exists(id => id == newChannel.UniqueID))
            {
                // Duplicates are refused before any list or map is touched, so the ID list, maps
                // and channel list stay in step.
                throw new Exception("ERROR : A channel with the unique id " + newChannel.UniqueID + " exists already");
            }

            Auxiliary.WriteLine(11, "InputDataConnectionManager.channelList_Add 010 : id:" + newChannel.UniqueID);
            _uniqueIDList.Add(newChannel.UniqueID);
            this._channelUsage[newChannel.UniqueID] = newChannel.IsUsed;
            // The index is taken before Add, so it equals the position the channel gets in
            // _channelList.
            this._channelIndexForUniqueID[newChannel.UniqueID] = _channelList.Count;
            Auxiliary.WriteLine(11, string.Format("InputDataConnectionManager.channelList_Add 020 : ix:{0}",
                this._channelIndexForUniqueID[newChannel.UniqueID]));

            _channelList.Add(newChannel);
            return newChannel.UniqueID;
        }

        /// <summary> add a channel without a unit </summary>
        public string channelList_Add(string userFriendlyName, string idSuffix, double frequency)
        {
            return channelList_Add(userFriendlyName, idSuffix, frequency, "");
        }

        /// <summary>
        /// Prepare the data recording to be done when startRecording is called.
        /// </summary>
        public virtual void prepareRecording()
        {
            Auxiliary.WriteLine(11, "InputDataConnectionManager.prepareRecording 000");

            // reset channel list
            _channelList = new InputDataStorageChannelList();
            // The old list object is replaced rather than cleared, so code still holding it keeps
            // its old channels.
            createInitialChannelList();
            View.prepareRecording();
            Auxiliary.WriteLine(11, "InputDataConnectionManager.prepareRecording 999");
        }

        /// <summary>
        ///                         start observing the channels
        /// </summary>
        public virtual void startRecording()
        {
            Auxiliary.WriteLine(11, "InputDataConnectionManager.startRecording 000");

            // start displaying if on
            View.startRecording();

            // clear all old data
            foreach (InputDataStorageChannel channel in _channelList)
            {
                // Every channel is emptied, whether it is used or not.
                channel.resetSamples();
            }
            Auxiliary.WriteLine(111, "InputDataConnectionManager.startRecording 999");
        }

        /// <summary>
        ///                         stop observing the channels
        /// </summary>
        public virtual void stopRecording()
        {
            Auxiliary.WriteLine(11, "InputDataConnectionManager.stopRecording 000");

            // this causes the channels to be stopped from returning data samples
            View.stopRecording();
            Auxiliary.WriteLine(11, "InputDataConnectionManager.stopRecording 000");
        }

        /// <summary>
        ///                             adds a new sample event to all channels
        /// </summary>
        /// <param name="newSampleEventDelegate">          the delegate method that should be called (newSample...)</param>
        internal void AddNewSampleEvent(InputDataStorageChannel.InputDataNewSampleEventHandler newSampleEventDelegate)
        {
            // RemoveNewSampleEvent applies the same IsUsed checks, so both flags must be unchanged
            // between adding and removing for the handler to be detached.
            if (IsUsed)
            {
                for (int ix = 0; ix < this._channelList.Count; ix++)
                {
                    if (_channelList[ix].IsUsed)
                    {
                        Auxiliary.WriteLine(11, "InputDataConnectionManager.AddNewSampleEvent 010 : " + this.Prefix + " / " + _channelList[ix].UniqueID);
                        _channelList[ix].NewSampleEvent += newSampleEventDelegate;
                    }
                }
            }
        }

        /// <summary>
        ///                             removes a new sample event to all channels
        /// </summary>
        /// <param name="newSampleEventDelegate">          the delegate method that should be called (newSample...)</param>
        internal void RemoveNewSampleEvent(InputDataStorageChannel.InputDataNewSampleEventHandler newSampleEventDelegate)
        {
            if (IsUsed)
            {
                for (int ix = 0; ix < this._channelList.Count; ix++)
                {
                    if (_channelList[ix].IsUsed)
                    {
                        Auxiliary.WriteLine(11, "InputDataConnectionManager.RemoveNewSampleEvent 010 : " + this.Prefix + " / " + _channelList[ix].UniqueID);
                        _channelList[ix].NewSampleEvent -= newSampleEventDelegate;
                    }
                }
            }
        }

        /// <summary>
        ///                             clear channels lists
        /// </summary>
        internal void channelList_Clear()
        {
            // The index and usage maps keep their entries; they are overwritten when the same ID
            // is added again.
            _channelList.Clear();
            _uniqueIDList.Clear();
        }

        /// <summary>
        ///                             number of channels
        /// </summary>
        /// <returns>                                the current number of channels in list</returns>
        internal int channelList_Count()
        {
            return _channelList.Count;
        }

        /// <summary>
        ///                                             clear the _channelList and add all channels of the InputDataStorage
        ///                                             whose unique id starts with the prefix of this manager
        /// </summary>
        /// <param name="inputDataStorage">                     InputDataStorage that should create some initial data channels</param>  
        internal void createInitialChannelListFromStorage(InputDataStorage inputDataStorage)
        {
            Auxiliary.logprint(
                11, "InputDataConnectionManager.createInitialChannelListFromStorage 000 : prefix=" + this._idPrefix + " storage=" + inputDataStorage.NameTag);

            channelList_Clear();

            // The manager counts as used only if at least one storage channel carries its prefix.
            this.IsUsed = false;
            foreach (InputDataStorageChannel point in inputDataStorage.getChannelList())
            {
                // check if storage contains channel with prefix of the corresponding input data stream
                Auxiliary.logprint(11, "InputDataConnectionManager.createInitialChannelListFromStorage 100 : uniqueID=" + point.UniqueID);
                // Example: prefix "A_" takes "A_x" and keeps suffix "x", so channelList_Add
                // rebuilds the same ID.
                if (point.UniqueID.StartsWith(this._idPrefix))
                {
                    Auxiliary.logprint(
                        11,
                        string.Format(
                            "InputDataConnectionManager.createInitialChannelListFromStorage 110 : Add channel {0} : {1} Frq:{2} NbSamples:{3}",
                            point.UniqueID,
                            point.UserfriendlyName,
                            point.Frequency,
                            point.NbSamples));
                    // This marks the channel inside the passed storage as used.
                    point.IsUsed = true;

                    // create a local channel with a prefix excluded ID to be recorded in this manager 
                    channelList_Add(point.UserfriendlyName, point.UniqueID.Substring(this._idPrefix.Length), point.Frequency, point.Unit);
                    this.IsUsed = true;
                }
            }
            Auxiliary.logprint(11, "InputDataConnectionManager.createInitialChannelListFromStorage 999 : prefix=" + this._idPrefix);
        }

        /// <summary>
        ///                             List of all channels in _channelList whose indices are specified in indexListOfUsedChannels and
        ///                             whose usage flag is true.
        /// </summary>
        /// <param name="indexListOfUsedChannels">             indices of channels in _channelList that are to be considered.</param>
        /// <returns>                                   InputDataStorageChannelList of all channels specified in indexListOfUsedChannels
        ///                                             whose usage flag is true.</returns>
        internal InputDataStorageChannelList createUsedChannelList(List<int> indexListOfUsedChannels)
        {
            InputDataStorageChannelList usedChannelList = new InputDataStorageChannelList();
            // An unused manager returns an empty list regardless of the channel flags.
            if (!this.IsUsed)
            {
                return usedChannelList;
            }
            for (int ix = 0; ix < indexListOfUsedChannels.Count; ix++)
            {
                // The indices are positions in _channelList and must be in range, otherwise the
                // indexer throws.
                InputDataStorageChannel channel = _channelList[indexListOfUsedChannels[ix]];
                if (channel.IsUsed)
                {
                    usedChannelList.Add(channel);
                }
            }
            return usedChannelList;
        }

        internal InputDataStorageChannelList createUsedChannelList()
        {
            InputDataStorageChannelList usedChannelList = new InputDataStorageChannelList();
            if (!this.IsUsed)
            {
                return usedChannelList;
            }
            for (int ix = 0; ix < _channelList.Count; ix++)
            {
                InputDataStorageChannel channel = _channelList[ix];
                if (channel.IsUsed)
                {
                    usedChannelList.Add(channel);
                }
            }
            return usedChannelList;
        }

        /// <summary>
        ///                             get the channel with a specific id
        /// </summary>
        /// <param name="uniqueID">                        ...</param>
        /// <returns>                                      the channel with the uniqueID. Null if the channel was not found</returns>
        internal InputDataStorageChannel getChannelByUniqueID(string uniqueID)
        {
            return _channelList.getChannelByUniqueID(uniqueID);
        }

        internal IList<string> getUniqueChannelIdList()
        {
            // A read-only view of the live list, so later adds and clears show through it.
            return this._uniqueIDList.AsReadOnly();
        }

        /// <summary>
        ///                             add  channel entry in _channelList lists
        /// </summary>
        /// <param name="uniqueID">                        the string to be appended</param>
        /// <param name="timeStamp">                       the timeStamp to be appended</param>
        /// <param name="sampleValue">                     the sampleValue to be appended</param>
        protected void addSampleToChannelByUniqueID(string uniqueID, float timeStamp, float sampleValue)
        {
            _channelList[_channelIndexForUniqueID[uniqueID]].addSample(timeStamp, sampleValue);
        }

        internal virtual bool isReadyForMeasurement()
        {
            // is overriden by all devices requiring initial adjustments
            Auxiliary.logprint(11, "InputDataConnectionManger.isReadyForMeasurement 000 : return true");
            return true;
        }

        internal bool hasChannelCategories()
        {
            return this._channelCategory.Count > 0;
        }

        internal IEnumerable<string> getUniqueChannelIdListOfCategory(string category)
        {
            // Throws KeyNotFoundException for an unknown category; check getCategories first.
            return this._channelCategory[category];
        }

        internal IEnumerable<string> getCategories()
        {
            return this._channelCategory.Keys;
        }
    }
}
