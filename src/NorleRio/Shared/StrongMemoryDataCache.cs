/*
 * Keeps byte arrays in memory by string id, using ordinary references, so nothing is dropped until
 * Clear. Put keeps the first value stored for an id and ignores later ones. Get returns null for
 * an unknown id.
 */
using System.Collections.Generic;

namespace NorleRio.Shared
{
    public class StrongMemoryDataCache
    {
        #region variables
        private Dictionary<string, byte[]> mDict = new Dictionary<string, byte[]>();
        #endregion

        #region ctor
        public StrongMemoryDataCache()
        {
            // Nothing to init!
        }
        #endregion

        #region public functions
        public void Clear()
        {
            this.mDict.Clear();
        }

        /// <summary>
        /// A null id throws from the dictionary lookup.
        /// </summary>
        public byte[] Get(string id)
        {
            byte[] bytes;
            if (this.mDict.TryGetValue(id, out bytes))
            {
                return bytes;
            }
            else
            {
                return null;
            }
        }

        public void Put(string id, byte[] bytes)
        {
            if (!this.mDict.ContainsKey(id))
            {
                this.mDict.Add(id, bytes);
            }
        }
        #endregion
    }
}
