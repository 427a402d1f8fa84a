/*
 * toString encodes the held bytes with Convert.ToBase64String, and fromString replaces them with
 * the decoded bytes, throwing FormatException on invalid base64. The parameterless constructor
 * leaves the array null until fromString runs.
 */
using System;

namespace MeldeMex
{
    /// <summary>
    /// Binary data saved as base64 text.
    /// </summary>
    public class SerializableData : StringSerializable
    {
        private byte[] mData;

        private SerializableData()
        {
        }

        public SerializableData(byte[] data)
        {
            mData = data;
        }

        public byte[] getData()
        {
            return mData;
        }

        public string toString()
        {
            return Convert.ToBase64String(mData);
        }

        public void fromString(string str)
        {
            mData = Convert.FromBase64String(str);
        }
    }
}
