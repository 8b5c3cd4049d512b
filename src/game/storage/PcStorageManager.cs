/*
 * Stores data as files on local disk under a "saves" folder relative to the working directory,
 * which Init creates if it is absent. Every public method first maps the given path through
 * GetPath and then calls the file system, with optional compression around the raw bytes. Read and
 * ReadBytes load the whole file into memory. The existence checks and Delete catch exceptions and
 * report false, while Init, Read, ReadBytes, WriteBytes and ListFiles let file-system exceptions
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using game.compress;
using game.logger;
using game.util;

namespace game.storage
{
    public class PcStorageManager : IStorageManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PcStorageManager));

        /// <summary>
        /// Folder prefixed to every path that does not start with "/".
        /// </summary>
        private string SavePath = "saves";
        
        public bool Init()
        {
            Logger.Info("Initializing PC storage");

            if (!FileUtil.FileExists(SavePath))
            {
                Logger.Info("saves folder not existing - creating it");
                Directory.CreateDirectory(SavePath);
            }

            return true;
        }

        /// <summary>
        /// A leading "/" means the path is relative to the working directory: the slash is stripped
        /// and SavePath is not added. For example, "/config.bin" becomes "config.bin", while
        /// "slot1.sav" becomes "saves/slot1.sav" with the platform separator.
        /// </summary>
        private string GetPath(string path)
        {
            if (path.StartsWith("/"))
            {
                return path.Substring(1);
            }
            
            return Path.Combine(SavePath, path);
        }

        public bool FileExists(string path, out bool exists, string extraInfo = null)
        {
            exists = false;
            
            try
            {
                path = GetPath(path);

                exists = FileUtil.FileExists(path);

                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while checking if file exists : {0}", path);
                return false;
            }
        }
        
        /// <summary>
        /// The output lists hold the caller's original strings, not the mapped paths, so results
        /// match what was passed in. On an exception it returns false, with the lists filled only
        /// up to the failing path.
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
                    path = GetPath(pathsToCheck[i]);

                    if (FileUtil.FileExists(path))
                    {
                        pathsExisting.Add(pathsToCheck[i]);
                    }
                    else
                    {
                        pathsNotExisting.Add(pathsToCheck[i]);   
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
        /// A missing file gives a tuple of two nulls; otherwise the stream wraps the fully decoded
        /// buffer held in memory.
        /// </summary>
        public Tuple<Stream, Action> Read(string path, bool compressed, string extraInfo = null)
        {
            path = GetPath(path);
            
            if (FileUtil.FileExists(path))
            {
                var data = File.ReadAllBytes(path);
                return new Tuple<Stream, Action>(
                    new MemoryStream(
                        compressed? 
                            CompressionHelper.Decompress(data)
                            : data
                        ),
                    null
                );
            }
            
            return new Tuple<Stream, Action>(null, null);
        }

        public byte[] ReadBytes(string path, bool compressed, string extraInfo = null)
        {
            path = GetPath(path);
            
            if (FileUtil.FileExists(path))
            {
                var data = File.ReadAllBytes(path);

                if (compressed)
                {
                    return CompressionHelper.Decompress(data);
                }
                else
                {
                    return data;
                }
            }

            // A missing file gives null here, whereas the in-memory store returns an empty array,
            // so callers going through the facade must handle both.
            return null;
        }

        public bool WriteBytes(string path, byte[] data, bool compressed, string extraInfo = null)
        {
            path = GetPath(path);
            
            Logger.Debug("Writing data bytes to path {0}", path);

            var newData = compressed? CompressionHelper.Compress(data) : data;

            // Replaces any existing file. The target directory must already exist, and Init only
            // guarantees that for SavePath itself.
            File.WriteAllBytes(path, newData);

            return true;
        }

        /// <summary>
        /// Returns false both when no file exists and when deletion throws; in the second case the
        /// exception is logged.
        /// </summary>
        public bool Delete(string path, string extraInfo = null)
        {
            path = GetPath(path);
            
            try
            {
                if (FileUtil.FileExists(path))
                {
                    File.Delete(path);
                    
                    // Success
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while deleting file at path {0}", path);
            }

            return false;
        }

        /// <summary>
        /// Lists files directly in the mapped folder, not in subfolders. Each entry carries the
        /// mapped folder as prefix, for example "saves/..." rather than a bare name.
        /// </summary>
        public string[] ListFiles(string path)
        {
            path = GetPath(path);
            return Directory.GetFiles(path);
        }
    }
}
