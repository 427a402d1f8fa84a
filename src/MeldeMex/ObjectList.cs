/*
 * Keeps a list of Unity objects so they can be destroyed together with destroy, and gives indexed
 * access to them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MeldeMex
{
    public class ObjectList<T> where T : UnityEngine.Object
    {
        private List<T> mList = new List<T>();

        public void add(T obj)
        {
            mList.Add(obj);
        }

        public void add(T[] objs)
        {
            int count = objs.Length;
            for (int i = 0; i < count; i++)
            {
                mList.Add(objs[i]);
            }
        }

        public void destroy()
        {
            int count = mList.Count;
            // Unity defers Object.Destroy to the end of the frame, and the list keeps its entries
            // after this call.
            for (int i = 0; i < count; i++)
            {
                UnityEngine.Object.Destroy(mList[i]);
            }
        }

        public int getObjectCount()
        {
            return mList.Count;
        }

        public T getObject(int i)
        {
            return mList[i];
        }
    }
}
