/*
 * Defines a time and value sample and a list type to hold such samples. The channel code builds
 * each sample from a timestamp in seconds and a value, and hands samples out in these lists.
 */
using System.Collections.Generic;


// =================================================================================================================
// CLASS  WeldezoSample
// =================================================================================================================
namespace WELDEZO
{
    public class WeldezoSample
    {
        public WeldezoSample(double time, double value)
        {
            Time = time;
            Value = value;
        }

        /// <summary>
        /// Both properties are set only by the constructor.
        /// </summary>
        public double Time { get; private set; }

        public double Value { get; private set; }
    }
}


// =================================================================================================================
// CLASS  WeldezoSampleList
// =================================================================================================================
namespace WELDEZO
{
    public class WeldezoSampleList : List<WeldezoSample>
    {
    }
}
