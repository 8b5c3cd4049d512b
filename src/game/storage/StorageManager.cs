/*
 * Process-wide facade that forwards each storage call to the IStorageManager held in StorageImpl.
 * StorageImpl starts as the in-memory store and can be reassigned before Init is called. Init,
 * ListFiles and both FileExists overloads handle a null StorageImpl by returning false or null.
 * Read, ReadBytes, WriteBytes and Delete dereference it directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using game.logger;

namespace game.storage
{
    public class StorageManager : IStorageManager
    {
        /// <summary>
        /// Created on first access of Instance; Lazy's default mode makes that first creation
        /// thread-safe.
        /// </summary>
        public static readonly Lazy<StorageManager> Lazy = new Lazy<StorageManager>(() => new StorageManager());
        
        public static StorageManager Instance => Lazy.Value;

        public IStorageManager StorageImpl = new MemoryStorageManager();

        public bool Init()
        {
            if (StorageImpl == null)
            {
                return false;
            }
            
            return StorageImpl.Init();
        }

        public string[] ListFiles(string path)
        {
            return StorageImpl?.ListFiles(path);
        }

        public bool FileExists(string path, out bool exists, string extraInfo = null)
        {
            exists = false;
            if (StorageImpl == null)
            {
                return false;
            }

            return StorageImpl.FileExists(path, out exists, extraInfo);
        }

        public bool FileExists(List<string> pathsToCheck, out List<string> pathsExisting, out List<string> pathsNotExisting,
            string extraInfo = null)
        {
            if (StorageImpl == null)
            {
                pathsExisting = new List<string>();
                pathsNotExisting = new List<string>();
                
                return false;
            }

            return StorageImpl.FileExists(pathsToCheck, out pathsExisting, out pathsNotExisting, extraInfo);
        }

        /// <summary>
        /// Unlike the implementations, these facade methods default compressed to true, so a call
        /// without the flag reads or writes compressed data.
        /// </summary>
        public Tuple<Stream, Action> Read(string path, bool compressed = true, string extraInfo = null)
        {
            return StorageImpl.Read(path, compressed, extraInfo);
        }

        public byte[] ReadBytes(string path, bool compressed = true, string extraInfo = null)
        {
            return StorageImpl.ReadBytes(path, compressed, extraInfo);
        }

        public bool WriteBytes(string path, byte[] data, bool compressed = true, string extraInfo = null)
        {
            return StorageImpl.WriteBytes(path, data, compressed, extraInfo);
        }

        public bool Delete(string path, string extraInfo = null)
        {
            return StorageImpl.Delete(path, extraInfo);
        }
    }

}
