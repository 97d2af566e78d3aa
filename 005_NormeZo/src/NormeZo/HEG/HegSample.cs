/*
 * Holds one sensor reading: a time marker, red and infrared values and their ratio, which are set
 * only through the constructors.
 */
using Helper;

namespace NormeZo.HEG {
    public class HegSample {
        public int     _timeMarker    { get; private set; }
        public float   _redValue      { get; private set; }
        public float   _infraRedValue { get; private set; }
        public float   _ratio         { get; private set; }
        #region Constructor
        public HegSample() {
        }
        public HegSample(int timeStamp, float redValue, float infraRedValue, float ratio) {
            _timeMarker    = timeStamp;
            _redValue      = redValue;
            _infraRedValue = infraRedValue;
            _ratio         = ratio;
        }
        /// <summary>
        /// The parameterless constructor and this one leave the time marker at 0, and the ratio is
        /// stored as given, not computed from the two values.
        /// </summary>
        public HegSample(float redValue, float infraRedValue, float ratio) {
            _redValue      = redValue;
            _infraRedValue = infraRedValue;
            _ratio         = ratio;
        }
        #endregion
    }
}
