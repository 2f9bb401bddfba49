/*
 * Keeps byte arrays by string id through weak references, so the garbage collector may drop any
 * entry that is not held elsewhere. Get returns null for an unknown or collected id and removes a
 * dead entry. Put stores a new reference only when the id is absent or its target was collected,
 * so a live entry is never replaced.
 */
using System;
using System.Collections.Generic;

namespace NorleRio.Shared
{
    public class WeakMemoryDataCache
    {
        #region variables
        private Dictionary<string, WeakReference> mDict = new Dictionary<string, WeakReference>();
        #endregion

        #region ctor
        public WeakMemoryDataCache()
        {
            // Nothing to init!
        }
        #endregion

        #region public functions
        public void Clear()
        {
            this.mDict.Clear();
        }

        public byte[] Get(string id)
        {
            WeakReference wref;
            if (this.mDict.TryGetValue(id, out wref))
            {
                if (wref.Target == null)
                {
                    this.mDict.Remove(id);
                }
                else
                {
                    // The as cast yields null if the stored object is not a byte array.
                    return (wref.Target as byte[]);
                }
            }
            return null;
        }

        public void Put(string id, byte[] bytes)
        {
            // An id whose target was collected is stored again.
            WeakReference wref;
            if (!this.mDict.TryGetValue(id, out wref) || wref.Target == null)
            {
                this.mDict[id] = new WeakReference(bytes);
            }
        }
        #endregion
    }
}
