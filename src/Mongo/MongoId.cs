/*
 * Wraps a string id so it behaves as a value. Equals, GetHashCode and == all work on the string
 * Value, and implicit conversions let strings and ints stand in for ids. The attributes route
 * Newtonsoft JSON through MongoIdConverter and ComponentModel conversion through
 * MongoIdTypeConverter. CreateNew builds a 12-byte id from a seconds timestamp, three bytes folded
 * from the device identifier, two random bytes and a static counter, and returns it as 24
 * lowercase hex characters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using UnityEngine;
using System.Text;

namespace GalsaNia.Quatatia.Modules.Mongo
{
    [Serializable]
    [JsonObject]
    [JsonConverter(typeof(MongoIdConverter))]
    [TypeConverter(typeof(MongoIdTypeConverter))]
    public class MongoId
    {
        private static readonly System.Random _random = new System.Random();
        /// <summary>
        /// int.MinValue marks the counter as not yet seeded. GetNext3ByteCount seeds it on first
        /// use, and every id created in the process shares it.
        /// </summary>
        private static int _threeByteCounter = int.MinValue;

        private readonly string _value;

        public MongoId()
        {
        }

        public MongoId(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }

        public static implicit operator string(MongoId id)
        {
            if (id == null)
            {
                return null;
            }

            return id.Value;
        }

        /// <summary>
        /// Wraps any string, null included, so a null string becomes a non-null MongoId whose Value
        /// is null.
        /// </summary>
        public static implicit operator MongoId(string id)
        {
            return new MongoId(id);
        }

        public static implicit operator MongoId(int id)
        {
            // The invariant culture keeps the digits free of locale formatting; for example, 42
            // becomes "42".
            return new MongoId(id.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Accepts either another MongoId or a plain string. Both cases compare string values
        /// ordinally, so new MongoId("a1").Equals("a1") is true.
        /// </summary>
        public override bool Equals(object obj)
        {
            var typedId = obj as MongoId;
            if (typedId != null)
            {
                return this == typedId;
            }

            if (obj is string)
            {
                return this == (string)obj;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// Two nulls are equal and a single null is unequal. Comparing two MongoIds also lands
        /// here, because the second operand converts implicitly to string.
        /// </summary>
        public static bool operator ==(MongoId id, string value)
        {
            if (ReferenceEquals(id, null) && value == null)
            {
                return true;
            }
            else if (ReferenceEquals(id, null) || value == null)
            {
                return false;
            }
            else
            {
                return id.Value == value;
            }
        }

        public static bool operator !=(MongoId id, string value)
        {
            return !(id == value);
        }

        public static MongoId CreateNew()
        {
            // modeled on the ObjectId layout, with added random bytes which make it more unique
            var next3ByteCount = GetNext3ByteCount();

            // timestamp (secs)
            int timeStamp = (int)(DateUtils.GetTime() / 1000);
            var timeStamp4Bytes = BitConverter.GetBytes(timeStamp);

            // machine bytes
            string machineString = SystemInfo.deviceUniqueIdentifier;
            byte[] machineString3Bytes = Encoding.UTF8.GetBytes(machineString);
            // Folds every byte past the third into the first three by XOR; for example, b0..b5
            // become b0^b3, b1^b4, b2^b5. The identifier must encode to at least three bytes for
            // the copy below.
            for (int i = 3; i < machineString3Bytes.Length; i++)
            {
                machineString3Bytes[i % 3] ^= machineString3Bytes[i];
            }
            machineString3Bytes = new[]
                                               {
                                                   machineString3Bytes[0],
                                                   machineString3Bytes[1],
                                                   machineString3Bytes[2],
                                               };


            // random bytes, this is the MongoDb difference
            var random2Bytes = BitConverter.GetBytes(_random.Next());
            for (int i = 2; i < random2Bytes.Length; i++)
            {
                random2Bytes[i % 2] ^= random2Bytes[i];
            }
            random2Bytes = new[]
                                               {
                                                   random2Bytes[0],
                                                   random2Bytes[1],
                                               };

            // next3 bytes
            var next3BytesBytes = BitConverter.GetBytes(next3ByteCount);

            // merge
            var bytes = new byte[12];
            timeStamp4Bytes.CopyTo(bytes, 0);
            bytes[4] = machineString3Bytes[0];
            bytes[5] = machineString3Bytes[1];
            bytes[6] = machineString3Bytes[2];
            bytes[7] = random2Bytes[0];
            bytes[8] = random2Bytes[1];
            // Keeps only the first three of the counter's four bytes. BitConverter follows machine
            // byte order, so on a little-endian platform these are the low-order bytes.
            for (int i = 9; i < 12; i++)
            {
                bytes[i] = next3BytesBytes[i - 9];
            }

            // BitConverter renders the bytes as "0A-1B-..."; removing the dashes and lowercasing
            // gives 24 characters such as "0a1b...".
            var hex = BitConverter.ToString(bytes).Replace("-", string.Empty).ToLower();
            return new MongoId(hex);
        }

        private static int GetNext3ByteCount()
        {
            // The counter stays within ±16777215. For example, 16777214 increments to 16777215,
            // which reaches the limit and wraps to -16777215. Random.Range for ints excludes its
            // upper bound.
            var maxValue = (int)(Math.Pow(2, 24) - 1);
            var minValue = (int)(Math.Pow(2, 24) - 1) * -1;
            // initial a random count to make it "harder" to get collisions
            // the original implementation starts with 0
            if (_threeByteCounter == int.MinValue)
            {
                _threeByteCounter = UnityEngine.Random.Range(minValue, maxValue);
            }

            _threeByteCounter++;
            if (_threeByteCounter >= maxValue)
            {
                _threeByteCounter = minValue;
            }

            return _threeByteCounter;
        }
    }
}
