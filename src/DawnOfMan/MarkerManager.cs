using MeldeMex;
using System.Collections.Generic;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// The location markers scenario events place. UI markers (arrows at GUI elements) are not part
    /// of this build's GUI: nothing sets them, so clearing them has nothing to do.
    /// </summary>
    public class MarkerManager : TransientSingleton<MarkerManager>, SelfSerializable
    {
        private class State
        {
            public List<LocationMarker> LocationMarkers = new List<LocationMarker>();
            /// <summary>
            /// Kept when the markers are cleared, so later markers can be placed from it.
            /// </summary>
            public Vector3 LastPosition;
        }

        private State mState = new State();

        public void setLocationMarker(LocationMarker marker)
        {
            mState.LocationMarkers.Add(marker);
            mState.LastPosition = marker.getPosition();
            marker.tick();
        }

        public void clearLocationMarkers()
        {
            foreach (LocationMarker marker in mState.LocationMarkers)
            {
                marker.destroy();
            }
            mState.LocationMarkers.Clear();
        }

        public void clearUiMarkers()
        {
        }

        public Vector3 getLastLocationMarkerPosition()
        {
            return mState.LastPosition;
        }

        /// <summary>
        /// The last position when no marker is set.
        /// </summary>
        public Vector3 getMarkerAveragePosition()
        {
            if (mState.LocationMarkers.Count == 0)
            {
                return mState.LastPosition;
            }
            Vector3 sum = Vector3.zero;
            foreach (LocationMarker marker in mState.LocationMarkers)
            {
                sum += marker.getPosition();
            }
            return sum / mState.LocationMarkers.Count;
        }

        public void tick()
        {
            foreach (LocationMarker marker in mState.LocationMarkers)
            {
                marker.tick();
            }
        }

        public override void destroy()
        {
            clearLocationMarkers();
            base.destroy();
        }

        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            serializer.serialize(mState, serializerState);
        }

        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }
}
