/*
 * Parses a text format of `key = value` pairs and nested braces into existing object graphs. Text
 * comes from a file, a Resources asset or a byte array, gzip or plain; peek and next split it into
 * tokens with one cached lookahead. readFields matches keys to the fields Serializer.getFields
 * reports, and readValue picks a reading by token: null, quoted string, list, enum, primitive,
 * number row or object block. Objects that serialize themselves get their block skipped first,
 * then read it through their own deserialize, which calls back in with mBlockStart, mSelf and
 * mDepth saved around it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Reads the text of Serializer back into existing objects: an object already in a field is
    /// filled in place, a null one is created. Unknown keys are skipped, `//` starts a comment.
    /// </summary>
    public class Deserializer
    {
        // Polymorphic types by data name and back; shared by all deserializers and the serializer,
        // so types registered once (LogicalCondition.addAllToDeserializer) are known everywhere.
        internal static Dictionary<string, Type> mTypes = new Dictionary<string, Type>();
        /// <summary>
        /// Reverse map; registering one type under two names leaves the later name here while both
        /// names resolve to it.
        /// </summary>
        internal static Dictionary<Type, string> mNames = new Dictionary<Type, string>();
        private static Dictionary<Type, Dictionary<string, FieldInfo>> mFields = new Dictionary<Type, Dictionary<string, FieldInfo>>();

        private string mName;
        private string mText;
        private int mPos;
        /// <summary>
        /// The cached token is valid only while mPos still equals mPeekPos; -1 means none, and
        /// mPeekEnd is the index just after it.
        /// </summary>
        private int mPeekPos = -1;
        private int mPeekEnd;
        private string mPeekToken;
        private string mStopField;
        // Start of the block being read. Each deserialize call reads it from there, so a
        // SelfSerializable may read several objects out of its one block.
        private int mBlockStart;
        /// <summary>
        /// Zero while reading top-level fields, the only level where mStopField ends reading.
        /// </summary>
        private int mDepth;
        /// <summary>
        /// The SelfSerializable whose own deserialize is running, so its call back into deserialize
        /// reads fields instead of calling itself again.
        /// </summary>
        private object mSelf;
        private DeserializerState mState;

        /// <summary>
        /// Reads the file at path, else the Resources text asset of that path. Reading ends at the
        /// top-level field stopField (null: at the end).
        /// </summary>
        public Deserializer(string path, string stopField)
        {
            // A file on disk wins; with neither file nor asset, File.ReadAllBytes throws.
            TextAsset asset = File.Exists(path) ? null : Resources.Load<TextAsset>(path);
            mName = path;
            mText = getText(asset != null ? asset.bytes : File.ReadAllBytes(path));
            mStopField = stopField;
        }

        private Deserializer(byte[] data, string name)
        {
            mName = name;
            mText = getText(data);
        }

        /// <summary>
        /// Gzip-compressed or plain text.
        /// </summary>
        public static void deserializeData(byte[] data, string name, object target)
        {
            Deserializer deserializer = new Deserializer(data, name);
            deserializer.deserialize(target);
            deserializer.close();
        }

        public static void deserializePath(string path, object target, DeserializerState deserializerState = null)
        {
            Deserializer deserializer = new Deserializer(path, null);
            deserializer.deserialize(target, deserializerState);
            deserializer.close();
        }

        /// <summary>
        /// Data naming `name { ... }` where a field or element is declared as a base type creates a T.
        /// </summary>
        public void registerType<T>(string name)
        {
            mTypes[name] = typeof(T);
            mNames[typeof(T)] = name;
        }

        /// <summary>
        /// Fills the fields of target from the current level: the whole text, or the block of the
        /// SelfSerializable that calls this. A SelfSerializable target reads itself.
        /// </summary>
        public void deserialize(object target, DeserializerState deserializerState = null)
        {
            mState = deserializerState;
            // When a SelfSerializable calls back with itself, mSelf equals target and the else
            // branch reads its fields; the previous mSelf is restored afterwards for nesting.
            if (target is SelfSerializable && target != mSelf)
            {
                object self = mSelf;
                mSelf = target;
                ((SelfSerializable)target).deserialize(this, deserializerState);
                mSelf = self;
            }
            else
            {
                // Rewinds to the block start, 0 at top level, so each call reads the same keys
                // again.
                mPos = mBlockStart;
                readFields(target);
            }
        }

        public void deserializeCondensed(object target, DeserializerState deserializerState)
        {
            deserialize(target, deserializerState);
        }

        public void close()
        {
            mText = null;
        }

        private static string getText(byte[] data)
        {
            // The bytes 1f 8b are the gzip signature; data shorter than two bytes is taken as
            // plain, and a UTF-8 byte order mark is dropped after decoding.
            return Encoding.UTF8.GetString(data.Length > 1 && data[0] == 0x1f && data[1] == 0x8b ? Util.decompressData(data) : data).TrimStart('\uFEFF');
        }

        private GameException error(string message)
        {
            return new GameException(mName + "(" + mText.Substring(0, mPos).Split('\n').Length + "): " + message);
        }

        // Tokens: { } [ ] =, strings (returned with their leading quote, unescaped) and words
        // (numbers, names, true/false/null, flags joined by |).
        private string peek()
        {
            if (mPeekPos == mPos)
            {
                return mPeekToken;
            }
            int i = mPos;
            // Skips whitespace and `//` comments; a comment on the last line without a newline
            // makes IndexOf return -1, which moves i to the end.
            while (i < mText.Length && (char.IsWhiteSpace(mText[i]) || string.CompareOrdinal(mText, i, "//", 0, 2) == 0))
            {
                i = char.IsWhiteSpace(mText[i]) ? i + 1 : mText.IndexOf('\n', i);
                i = i < 0 ? mText.Length : i;
            }
            string token = null;
            if (i < mText.Length && "{}[]=".IndexOf(mText[i]) >= 0)
            {
                token = mText[i++].ToString();
            }
            else if (i < mText.Length && mText[i] == '"')
            {
                // The opening quote is kept so readValue can tell a string from a word such as
                // null; \n, \r and \t are unescaped, any other escaped character is kept as is.
                StringBuilder str = new StringBuilder("\"");
                for (i++; mText[i] != '"'; i++)
                {
                    char c = mText[i];
                    if (c == '\\')
                    {
                        c = mText[++i];
                        c = c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c;
                    }
                    str.Append(c);
                }
                token = str.ToString();
                i++;
            }
            else if (i < mText.Length)
            {
                int start = i;
                // A word runs to whitespace, punctuation or a quote, so flags like A|B stay one
                // token.
                while (i < mText.Length && !char.IsWhiteSpace(mText[i]) && "{}[]=\"".IndexOf(mText[i]) < 0)
                {
                    i++;
                }
                token = mText.Substring(start, i - start);
            }
            mPeekPos = mPos;
            mPeekEnd = i;
            mPeekToken = token;
            return token;
        }

        private string next()
        {
            string token = peek();
            if (token == null)
            {
                throw error("unexpected end of data");
            }
            mPos = mPeekEnd;
            return token;
        }

        private static bool isNumber(string token)
        {
            // Lets skipValue recognize the further numbers of a number row; a leading minus or dot
            // counts, as in -1 or .5.
            return token != null && token.Length > 0 && (char.IsDigit(token[0]) || token[0] == '-' || token[0] == '.');
        }

        private void readFields(object target)
        {
            Type type = target.GetType();
            Dictionary<string, FieldInfo> fields;
            if (!mFields.TryGetValue(type, out fields))
            {
                fields = new Dictionary<string, FieldInfo>();
                foreach (KeyValuePair<string, FieldInfo> field in Serializer.getFields(type))
                {
                    fields[field.Key] = field.Value;
                }
                mFields[type] = fields;
            }
            // Stops at the closing brace without consuming it, leaving it to readValue, or at the
            // end of the text.
            for (string key = peek(); key != null && key != "}"; key = peek())
            {
                next();
                // The stop field is tested before '=' is read; jumping to the end makes every
                // enclosing loop see no more tokens.
                if (mDepth == 0 && key == mStopField)
                {
                    mPos = mText.Length;
                    return;
                }
                if (next() != "=")
                {
                    throw error("'=' expected after " + key);
                }
                FieldInfo field;
                if (fields.TryGetValue(key, out field))
                {
                    // The current value is passed as existing so objects and lists are filled in
                    // place; a struct comes back boxed and is assigned again.
                    field.SetValue(target, readValue(field.FieldType, field.GetValue(target)));
                }
                else
                {
                    skipValue();
                }
            }
        }

        private object readValue(Type type, object existing)
        {
            string token = next();
            if (token == "null")
            {
                return null;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (token[0] == '"')
            {
                if (type == typeof(string))
                {
                    return token.Substring(1);
                }
                // A struct is filled boxed and assigned back by the caller.
                StringSerializable value = (StringSerializable)(existing ?? Activator.CreateInstance(type, true));
                value.fromString(token.Substring(1));
                return value;
            }
            if (token == "[")
            {
                return readList(type, existing);
            }
            if (type.IsEnum)
            {
                // Flags written A|B become A,B, the comma list Enum.Parse accepts.
                return Enum.Parse(type, token.Replace('|', ','));
            }
            if (type.IsPrimitive)
            {
                // Invariant culture keeps 1.5 a decimal point on every locale.
                return Convert.ChangeType(token, type, CultureInfo.InvariantCulture);
            }
            if (Serializer.isNumberRow(type))
            {
                object value = Activator.CreateInstance(type);
                KeyValuePair<string, FieldInfo>[] fields = Serializer.getFields(type);
                for (int i = 0; i < fields.Length; ++i)
                {
                    // The first field takes the token already read, each further field one more
                    // word: for a two-field row, `3 4` sets them to 3 and 4 in getFields order.
                    fields[i].Value.SetValue(value, Convert.ChangeType(i == 0 ? token : next(), fields[i].Value.FieldType, CultureInfo.InvariantCulture));
                }
                return value;
            }
            Type valueType = type;
            if (token != "{")
            {
                if (!mTypes.TryGetValue(token, out valueType))
                {
                    throw error("unknown type " + token);
                }
                if (next() != "{")
                {
                    throw error("'{' expected after " + token);
                }
            }
            // The existing object is reused when the resolved type is the declared one or the
            // existing object's own type; data naming another type gets a fresh instance.
            object target = existing != null && (valueType == type || existing.GetType() == valueType) ? existing : Activator.CreateInstance(valueType, true);
            mDepth++;
            if (target is SelfSerializable)
            {
                // mPos is just after the opening brace, so the object's deserialize calls restart
                // there; finding the end first lets the object read as much as it wants, since
                // mPos is set past the closing brace afterwards either way.
                int start = mPos;
                skipBlock();
                int end = mPos;
                int blockStart = mBlockStart;
                object self = mSelf;
                mBlockStart = start;
                mSelf = target;
                ((SelfSerializable)target).deserialize(this, mState);
                mBlockStart = blockStart;
                mSelf = self;
                mPos = end;
            }
            else
            {
                readFields(target);
                next();
            }
            mDepth--;
            return target;
        }

        /// <summary>
        /// Elements are filled into the existing ones at their index; an array of the same length is
        /// kept.
        /// </summary>
        private object readList(Type type, object existing)
        {
            Type elementType = type.GetInterface("IList`1").GetGenericArguments()[0];
            IList old = existing as IList;
            List<object> items = new List<object>();
            while (peek() != "]")
            {
                // Each element gets the old element at its index as existing, so nested objects
                // keep their identity.
                items.Add(readValue(elementType, old != null && items.Count < old.Count ? old[items.Count] : null));
            }
            next();
            if (type.IsArray)
            {
                // An old array of 3 with 2 elements in the data is replaced by a new array of 2.
                Array array = old != null && old.Count == items.Count ? (Array)old : Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; ++i)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            // An existing list is cleared and refilled, so other holders of it see the new
            // content.
            IList list = old ?? (IList)Activator.CreateInstance(type, true);
            list.Clear();
            foreach (object item in items)
            {
                list.Add(item);
            }
            return list;
        }

        private void skipValue()
        {
            string token = next();
            // A block, a run of numbers, a type name followed by a block, or else a single word or
            // string.
            if (token == "{" || token == "[")
            {
                skipBlock();
            }
            else if (isNumber(token))
            {
                while (isNumber(peek()))
                {
                    next();
                }
            }
            else if (peek() == "{")
            {
                next();
                skipBlock();
            }
        }

        private void skipBlock()
        {
            // Braces and brackets count together and quoted strings are single tokens, so braces
            // inside quotes leave the depth alone; it returns with mPos just past the matching
            // close.
            for (int depth = 1; depth > 0; )
            {
                string token = next();
                depth += token == "{" || token == "[" ? 1 : token == "}" || token == "]" ? -1 : 0;
            }
        }
    }
}
