/*
 * Round-trips a nested object graph through the text serializer and back, then reads the same save
 * again as a header that stops at a named field, and checks that an unregistered type name is
 * rejected. RoundTripFillsExistingObjects serializes into a buffer, checks the text, compresses it
 * and deserializes into an object whose reference fields are set in advance. The same compressed
 * bytes then go to the temp file, where a Deserializer reads only the fields before "state".
 * writeFile always reuses one temp path, so each call overwrites the last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SerializerTests
    {
        private abstract class Shape
        {
        }

        private class Circle : Shape
        {
            public float Radius;
        }

        /// <summary>
        /// A flags enum, so the combined Fast | Safe value, which is neither named member, must
        /// survive the round trip.
        /// </summary>
        [Flags]
        private enum Options { None = 0, Fast = 1, Safe = 2 }

        /// <summary>
        /// Written through toString and read back through fromString; the value "x y" checks that a
        /// space inside it is kept.
        /// </summary>
        private class Code : StringSerializable
        {
            public string Value;
            public string toString() { return Value; }
            public void fromString(string str) { Value = str; }
        }

        private class Counter : SelfSerializable
        {
            public class State { public int Count; }
            public State mState = new State();
            /// <summary>
            /// Writes its nested state in condensed form, which the text check expects as the
            /// single line "counter = { count = 7 }".
            /// </summary>
            public void serialize(Serializer serializer, SerializerState state) { serializer.serializeCondensed(mState, state); }
            public void deserialize(Deserializer deserializer, DeserializerState state) { deserializer.deserializeCondensed(mState, state); }
        }

        private class Data
        {
            public string Name;
            public double Time;
            public Options Options;
            public Vector3 Position;
            public List<Shape> Shapes;
            public Data Child;
            public Counter Counter = new Counter();
            public Code Code;
            // Written last, though declared before Tail.
            public object State;
            /// <summary>
            /// Because State goes last, Tail is written before it, which is why a reader stopping
            /// at "state" still gets Tail = 6.
            /// </summary>
            public int Tail;
        }

        /// <summary>
        /// A prefix of Data's fields; State is typed Data but stays null because reading stops
        /// before it.
        /// </summary>
        private class Metadata
        {
            public string Name;
            public int Tail;
            public Data State;
        }

        private static string writeFile(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), "serializer_tests.txt");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void RoundTripFillsExistingObjects()
        {
            string path = writeFile(string.Empty);
            // The registration must outlive this throwaway instance, since the later static
            // deserializeData has to resolve the name Circle.
            new Deserializer(path, null).registerType<Circle>("Circle");
            // The values probe edge cases: quotes and a newline in the string, 0.1 + 0.2 (not
            // exactly 0.3, so exact equality needs full double precision), a tiny 1e-7 float, and
            // a null list element.
            Data data = new Data { Name = "a \"b\"\n", Time = 0.1 + 0.2, Options = Options.Fast | Options.Safe, Position = new Vector3(1.5f, -2f, 1e-7f),
                Shapes = new List<Shape> { new Circle { Radius = 3f }, null }, Child = new Data { Tail = 4 }, Code = new Code { Value = "x y" },
                State = new Data { Tail = 5 }, Tail = 6 };
            data.Counter.mState.Count = 7;
            Serializer serializer = new Serializer();
            serializer.serialize(data);
            serializer.close();
            string text = Encoding.UTF8.GetString(serializer.getData());
            Assert.Contains("counter = { count = 7 }", text);
            Assert.Contains("Circle {", text);

            Counter counter = new Counter();
            Data state = new Data();
            Data read = new Data { Counter = counter, State = state };
            // deserializeData takes compressed bytes, so the buffer is compressed first.
            Deserializer.deserializeData(Util.compressData(serializer.getData()), "test", read);
            Assert.Equal(data.Name, read.Name);
            Assert.Equal(data.Time, read.Time);
            Assert.Equal(data.Options, read.Options);
            Assert.Equal(data.Position.z, read.Position.z);
            Assert.Equal(3f, ((Circle)read.Shapes[0]).Radius);
            Assert.Null(read.Shapes[1]);
            Assert.Equal(4, read.Child.Tail);
            Assert.Same(counter, read.Counter);
            Assert.Equal(7, counter.mState.Count);
            Assert.Equal("x y", read.Code.Value);
            Assert.Same(state, read.State);
            Assert.Equal(5, state.Tail);
            Assert.Equal(6, read.Tail);

            // As SavegameMetadata reads a save: the fields before "state", the object field written last.
            File.WriteAllBytes(path, Util.compressData(serializer.getData()));
            Metadata metadata = new Metadata();
            // The second argument names the field at which reading stops.
            Deserializer deserializer = new Deserializer(path, "state");
            deserializer.deserialize(metadata);
            deserializer.close();
            Assert.Equal(data.Name, metadata.Name);
            Assert.Equal(6, metadata.Tail);
            Assert.Null(metadata.State);
        }

        [Fact]
        public void UnregisteredTypeNameThrows()
        {
            // The comment line is skipped, and only then does the unknown name Square fail.
            Assert.Throws<GameException>(() => Deserializer.deserializePath(writeFile("// comment\nshapes = [ Square { } ]"), new Data()));
        }
    }
}
