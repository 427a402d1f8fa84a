using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace MeldeMex
{
    /// <summary>
    /// Writes the public instance fields of objects as text, one `key = value` per line, keys being
    /// the field names through camelCaseToLowerCase. Fields declared as object are written last, so
    /// a reader that stops at one of them (Savegame.State) has read all the others.
    /// </summary>
    public class Serializer
    {
        private static Dictionary<Type, KeyValuePair<string, FieldInfo>[]> mFields = new Dictionary<Type, KeyValuePair<string, FieldInfo>[]>();

        private StringBuilder mText = new StringBuilder();
        private byte[] mData;
        private int mIndent;
        private bool mCondensed;
        // Whether the last entries written into the current block were condensed, so its closing
        // brace stays on their line.
        private bool mCondensedBlock;
        private object mSelf;
        private SerializerState mState;

        public Serializer()
        {
        }

        /// <summary>
        /// Writes the fields of target at the current level: the top of the text, or the block of
        /// the SelfSerializable that calls this. A SelfSerializable target writes itself.
        /// </summary>
        public void serialize(object target, SerializerState serializerState = null)
        {
            mState = serializerState;
            if (target is SelfSerializable && target != mSelf)
            {
                writeSelf((SelfSerializable)target);
            }
            else
            {
                foreach (KeyValuePair<string, FieldInfo> field in getFields(target.GetType()))
                {
                    writeSeparator(false);
                    mText.Append(field.Key).Append(" = ");
                    writeValue(field.Value.FieldType, field.Value.GetValue(target));
                }
                mCondensedBlock = mCondensed;
            }
        }

        /// <summary>
        /// As serialize, with everything on one line.
        /// </summary>
        public void serializeCondensed(object target, SerializerState serializerState)
        {
            bool condensed = mCondensed;
            mCondensed = true;
            serialize(target, serializerState);
            mCondensed = condensed;
        }

        public void close()
        {
            mData = Encoding.UTF8.GetBytes(mText.ToString());
        }

        /// <summary>
        /// The UTF-8 text, once closed.
        /// </summary>
        public byte[] getData()
        {
            return mData;
        }

        internal static KeyValuePair<string, FieldInfo>[] getFields(Type type)
        {
            KeyValuePair<string, FieldInfo>[] fields;
            if (!mFields.TryGetValue(type, out fields))
            {
                List<KeyValuePair<string, FieldInfo>> list = new List<KeyValuePair<string, FieldInfo>>();
                List<KeyValuePair<string, FieldInfo>> objectFields = new List<KeyValuePair<string, FieldInfo>>();
                // The object fields move to the end; the others keep their order.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    (field.FieldType == typeof(object) ? objectFields : list).Add(new KeyValuePair<string, FieldInfo>(field.Name.camelCaseToLowerCase(), field));
                }
                list.AddRange(objectFields);
                fields = list.ToArray();
                mFields[type] = fields;
            }
            return fields;
        }

        /// <summary>
        /// Unity value types (vectors, Quaternion, Color, Rect) are written as their fields' numbers
        /// in a row.
        /// </summary>
        internal static bool isNumberRow(Type type)
        {
            return type.IsValueType && type.Namespace == "UnityEngine";
        }

        private void writeSeparator(bool condensed)
        {
            if (mCondensed || condensed)
            {
                mText.Append(' ');
            }
            else if (mText.Length > 0)
            {
                mText.Append('\n').Append('\t', mIndent);
            }
        }

        private void writeSelf(SelfSerializable value)
        {
            object self = mSelf;
            mSelf = value;
            value.serialize(this, mState);
            mSelf = self;
        }

        private void writeValue(Type type, object value)
        {
            if (value == null)
            {
                mText.Append("null");
            }
            else if (value is string || value is StringSerializable)
            {
                string str = value is string ? (string)value : ((StringSerializable)value).toString();
                mText.Append('"');
                foreach (char c in str)
                {
                    switch (c)
                    {
                        case '"': mText.Append("\\\""); break;
                        case '\\': mText.Append("\\\\"); break;
                        case '\n': mText.Append("\\n"); break;
                        case '\r': mText.Append("\\r"); break;
                        case '\t': mText.Append("\\t"); break;
                        default: mText.Append(c); break;
                    }
                }
                mText.Append('"');
            }
            else if (value is bool)
            {
                mText.Append((bool)value ? "true" : "false");
            }
            else if (value is Enum)
            {
                mText.Append(value.ToString().Replace(", ", "|"));
            }
            else if (value.GetType().IsPrimitive)
            {
                mText.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (isNumberRow(value.GetType()))
            {
                KeyValuePair<string, FieldInfo>[] fields = getFields(value.GetType());
                for (int i = 0; i < fields.Length; ++i)
                {
                    mText.Append(i > 0 ? " " : string.Empty).Append(Convert.ToString(fields[i].Value.GetValue(value), CultureInfo.InvariantCulture));
                }
            }
            else if (value is IList && !(value is SelfSerializable))
            {
                Type elementType = value.GetType().GetInterface("IList`1").GetGenericArguments()[0];
                mText.Append('[');
                mIndent++;
                foreach (object element in (IList)value)
                {
                    writeSeparator(false);
                    writeValue(elementType, element);
                }
                mIndent--;
                writeSeparator(false);
                mText.Append(']');
            }
            else
            {
                string name;
                if (value.GetType() != type && Deserializer.mNames.TryGetValue(value.GetType(), out name))
                {
                    mText.Append(name).Append(' ');
                }
                mText.Append('{');
                mIndent++;
                mCondensedBlock = false;
                if (value is SelfSerializable)
                {
                    writeSelf((SelfSerializable)value);
                }
                else
                {
                    serialize(value, mState);
                }
                mIndent--;
                writeSeparator(mCondensedBlock);
                mCondensedBlock = false;
                mText.Append('}');
            }
        }
    }
}
