using System;
using System.Collections.Generic;
using System.IO;

namespace game.storage
{
    public interface IStorageManager
    {
        bool Init();

        bool FileExists(string path, out bool exists, string extraInfo = null);

        bool FileExists(List<string> pathsToCheck, out List<string> pathsExisting, out List<string> pathsNotExisting, string extraInfo = null);

        Tuple<Stream, Action> Read(string path, bool compressed = true, string extraInfo = null);

        byte[] ReadBytes(string path, bool compressed = true, string extraInfo = null);

        bool WriteBytes(string path, byte[] data, bool compressed = true, string extraInfo = null);

        bool Delete(string path, string extraInfo = null);

        string[] ListFiles(string path);
    }
}
