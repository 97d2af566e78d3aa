/*
 * Collects per-actor series of string property values and packs them into a byte stream and back.
 * addInfo finds or creates a SingleActor by name and appends one value per property name. toBytes
 * writes each actor as a 4-byte length followed by its BinaryFormatter payload, and fillFromBytes
 * walks that same layout after a reset. It deserializes through SingleActorBinder, so only the
 * listed types resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace NormeZo
{
    public class AllActors
    {
        /// <summary>
        /// Not written by toBytes, so a round trip through bytes keeps whatever header the
        /// receiving object already has.
        /// </summary>
        public String _headerInfo = "undefined";
        public List<SingleActor> _actorList = new List<SingleActor>();
        /// <summary>
        /// Within this class only reset changes it, setting it back to false.
        /// </summary>
        public bool _abortDataCollection = false;
        /// <summary>
        /// The actor is matched by name, and its property set is fixed by the propertyNames of the
        /// first call. A later name that is not in that set throws KeyNotFoundException, and a
        /// propertyValues array shorter than propertyNames throws IndexOutOfRangeException.
        /// Example: two calls at steps 5 and 6 for "ball" with ["x"] give _startTimeStep 5 and an x
        /// list holding two values.
        /// </summary>
        public void addInfo(int currentTimeStep, String actorName, string[] propertyNames, string[] propertyValues)
        {
            SingleActor actor = null;
            foreach (SingleActor ac in _actorList)
            {
                if (ac._actorName == actorName)
                {
                    actor = ac;
                    break;
                }
            }
            if (actor == null)
            {
                actor = new SingleActor(actorName, currentTimeStep, propertyNames);
                _actorList.Add(actor);
            }
            // Values pair with names by position.
            for (int i = 0; i < propertyNames.Length; ++i)
            {
                actor._properties[propertyNames[i]].Add(propertyValues[i]);
            }
        }

        public void reset()
        {
            _actorList.Clear();
            _abortDataCollection = false;
        }

        /// <summary>
        /// Example: two actors with 120- and 116-byte payloads give 4+120+4+116 = 244 bytes. Each
        /// length comes from BitConverter and so uses the machine's byte order. An empty actor list
        /// returns an empty array.
        /// </summary>
        public byte[] toBytes()
        {
            List<byte[]> byteArrayList = new List<byte[]>();
            BinaryFormatter binForm = new BinaryFormatter();
            foreach (SingleActor ac in _actorList)
            {
                using (MemoryStream memStr = new MemoryStream())
                {
                    binForm.Serialize(memStr, ac);
                    byte[] actorByteArray = memStr.ToArray();
                    byte[] actorLengthStream = BitConverter.GetBytes(actorByteArray.Length);

                    byteArrayList.Add(actorLengthStream);
                    byteArrayList.Add(actorByteArray);
                }
            }
            // The first pass only sums the sizes so the result can be allocated once; the second
            // pass copies byte by byte.
            int count = 0;
            foreach (byte[] bytArr in byteArrayList)
            {
                count += bytArr.Length;
            }
            byte[] totalBytes = new byte[count];
            count = 0;
            foreach (byte[] bytArr in byteArrayList)
            {
                foreach (byte b in bytArr)
                {
                    totalBytes[count++] = b;
                }
            }
            return totalBytes;
        }

        /// <summary>
        /// Returns true only when every record parses; an empty array gives true and no actors. Any
        /// exception returns false, but actors read before the failure remain in _actorList.
        /// </summary>
        public bool fillFromBytes(byte[] bytes)
        {
            reset();
            try
            {
                int pointer = 0;
                while (pointer < bytes.Length)
                {
                    // Reads the length in the same byte order toBytes used. A truncated stream
                    // makes ToInt32 or BlockCopy throw, which lands in the catch.
                    int length = BitConverter.ToInt32(bytes, pointer);
                    pointer += 4;
                    byte[] dataByte = new byte[length];
                    System.Buffer.BlockCopy(bytes, pointer, dataByte, 0, length);
                    MemoryStream memStr = new MemoryStream(dataByte);
                    BinaryFormatter binForm = new BinaryFormatter();
                    binForm.Binder = new SingleActorBinder();
                    SingleActor actor = (SingleActor)binForm.Deserialize(memStr);
                    _actorList.Add(actor);
                    pointer += length;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Matches on the full type name only and ignores the assembly name; any other name throws
    /// SerializationException, which fillFromBytes turns into false.
    /// </summary>
    sealed class SingleActorBinder : SerializationBinder
    {
        static readonly Type[] _allowedTypes = new Type[]
        {
            typeof(SingleActor),
            typeof(string),
            typeof(string[]),
            typeof(List<string>),
            typeof(Dictionary<string, List<string>>),
            typeof(KeyValuePair<string, List<string>>),
            typeof(KeyValuePair<string, List<string>>[]),
            EqualityComparer<string>.Default.GetType()
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type t in _allowedTypes)
            {
                if (t.FullName == typeName)
                    return t;
            }
            throw new SerializationException("Unexpected type: " + typeName);
        }
    }

    /// <summary>
    /// BinaryFormatter requires this attribute, and the public fields make up the serialized data.
    /// </summary>
    [Serializable()]
    public class SingleActor
    {
        public string _actorName;
        /// <summary>
        /// One list per property name, holding values in the order addInfo appended them.
        /// </summary>
        public Dictionary<string, List<string>> _properties = new Dictionary<string,List<string>>();
        /// <summary>
        /// Step passed in the addInfo call that created the actor; only the start of the series is
        /// stored.
        /// </summary>
        public int _startTimeStep;
        public SingleActor(String actorName, Int32 startTimeStep, string[] propertyNames)
        {
            _actorName = actorName;
            _startTimeStep = startTimeStep;
            // A repeated name in propertyNames makes Dictionary.Add throw ArgumentException.
            foreach (string pn in propertyNames)
            {
                _properties.Add(pn, new List<string>());
            }
        }
    }
}
