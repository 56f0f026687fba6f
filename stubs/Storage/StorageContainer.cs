// Stand-in for XNA's Microsoft.Xna.Framework.Storage.StorageContainer: a title's save folder on a
// StorageDevice. Here Path is a real folder on disk, created when the container is opened; the game
// reads and writes its files there with System.IO. Disposing it has nothing to flush.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        private readonly string m_strPath;

        internal StorageContainer(string a_strPath)
        {
            m_strPath = a_strPath;
        }

        /// <summary>
        /// Full path of the container's folder.
        /// </summary>
        public string Path
        {
            get { return m_strPath; }
        }

        public void Dispose()
        {
        }
    }
}
