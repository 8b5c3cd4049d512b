/*
 * Keeps each "file" as a byte array in a dictionary keyed by the exact path string, with no
 * directories or path normalisation. Init must run first, because it creates the dictionary every
 * other method uses. Compression is applied on write and reversed on read only when the caller
 * passes compressed, so writer and reader must agree on the flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using game.compress;
using game.logger;

namespace game.storage
{
    public class MemoryStorageManager : IStorageManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MemoryStorageManager));

        /// <summary>
        /// Maps each path to its bytes. When compressed is false, the caller's own array is stored,
        /// so later changes to that array show up in reads.
        /// </summary>
        private Dictionary<string, byte[]> _data;
        
        public bool Init()
        {
            _data = new Dictionary<string, byte[]>();
            return true;
        }

        public bool FileExists(string path, out bool exists, string extraInfo = null)
        {
            exists = false;
            
            try
            {
                exists = _data.ContainsKey(path);

                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while checking if file exists : {0}", path);
                return false;
            }
        }

        /// <summary>
        /// Splits the paths into found and not found, keeping input order. On an exception it
        /// returns false, and the lists hold only the paths sorted so far.
        /// </summary>
        public bool FileExists(List<string> pathsToCheck, out List<string> pathsExisting, out List<string> pathsNotExisting,
            string extraInfo = null)
        {
            pathsExisting = new List<string>(pathsToCheck.Count);
            pathsNotExisting = new List<string>();

            string path = null;

            try
            {
                for (int i = 0, l = pathsToCheck.Count; i < l; i++)
                {
                    path = pathsToCheck[i];

                    if (_data.ContainsKey(path))
                    {
                        pathsExisting.Add(path);
                    }
                    else
                    {
                        pathsNotExisting.Add(path);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while checking if file exists : {0}", path);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing path gives a tuple of two nulls rather than an exception; the Action slot is
        /// null in both branches.
        /// </summary>
        public Tuple<Stream, Action> Read(string path, bool compressed, string extraInfo = null)
        {
            if (_data.ContainsKey(path))
            {
                return new Tuple<Stream, Action>(
                    new MemoryStream(
                        compressed? 
                            CompressionHelper.Decompress(_data[path])
                            : _data[path]
                    ),
                    null
                );
            }
            
            return new Tuple<Stream, Action>(null, null);
        }

        public byte[] ReadBytes(string path, bool compressed, string extraInfo = null)
        {
            if (_data.ContainsKey(path))
            {
                return compressed? 
                        CompressionHelper.Decompress(_data[path]) 
                        : _data[path];
            }

            // A missing path yields an empty array, not null.
            return new byte[0];
        }

        public bool WriteBytes(string path, byte[] data, bool compressed, string extraInfo = null)
        {
            _data[path] = compressed? CompressionHelper.Compress(data) : data;
            return true;
        }

        public bool Delete(string path, string extraInfo = null)
        {
            // Returns false for an unknown path instead of throwing.
            return _data.ContainsKey(path) && _data.Remove(path);
        }

        public string[] ListFiles(string path)
        {
            var keys = new string[_data.Count];
            
            // Copies the keys into a new array, so the result does not change when entries are
            // later written or deleted.
            _data.Keys.CopyTo(keys, 0);
            
            return keys;
        }
    }
}
