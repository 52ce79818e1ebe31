/*
 * Keeps a list of files, each with a version number and a size, built by tagging paths, saved to
 * and loaded from a binary file, and compared to find what changed. ResVersionControler splits
 * each path into directory and file name, holds both in one shared string list, and keys each node
 * by the pair of indices. makeCollection turns those nodes into a ResVersionControlCollection
 * keyed by full path. Its compareChanges calls pick the entries newer than a version number or
 * than another collection and total their sizes. Loading merges into what is already held unless
 * asked to clear first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Plugin
{
    /// <summary>
    /// One file's entry outside the controller: its full path, the version it was last tagged with,
    /// and the size that compareChanges adds up.
    /// </summary>
    public class ResFileTimesnap
    {
        public string path;
        public uint versionValue;
        public uint fileSize;
    }

    // 对比数据修改
    public class ResVersionControlCollection
    {
        /// <summary>
        /// Keyed by the same path stored in each value; makeCollection fills it with Add, which
        /// throws on a repeated path.
        /// </summary>
        public Dictionary<string, ResFileTimesnap> resFileTimesnapMap;
        public ResVersionControlCollection(int count)
        {
            resFileTimesnapMap = new Dictionary<string, ResFileTimesnap>(count);
        }

        /// <summary>
        /// Takes every entry strictly newer than lastVersion and returns their summed sizes; e.g.
        /// with lastVersion 5, entries at versions 5, 6 and 9 with sizes 10, 20 and 30 give a list
        /// of the last two and 50.
        /// </summary>
        public uint compareChanges(uint lastVersion, out List<ResFileTimesnap> downLoadLst)
        {
            downLoadLst = new List<ResFileTimesnap>();

            uint newFileSize = 0;
            foreach(var pair in resFileTimesnapMap)
            {
                if (lastVersion < pair.Value.versionValue)
                {
                    newFileSize += pair.Value.fileSize;
                    downLoadLst.Add(pair.Value);
                }
            }

            return newFileSize;
        }

        /// <summary>
        /// Takes entries that are missing from lastCollection or newer than its copy; entries found
        /// only in lastCollection are ignored, so deletions never show up here, and a null
        /// lastCollection throws.
        /// </summary>
        public uint compareChanges(ResVersionControlCollection lastCollection, out List<ResFileTimesnap> downLoadLst)
        {
            downLoadLst = new List<ResFileTimesnap>();
            ResFileTimesnap oldFile = null;

            uint newFileSize = 0;
            foreach (var pair in resFileTimesnapMap)
            {
                if (lastCollection.resFileTimesnapMap.TryGetValue(pair.Key, out oldFile))
                {
                    if (oldFile.versionValue < pair.Value.versionValue)
                    {
                        newFileSize += pair.Value.fileSize;
                        downLoadLst.Add(pair.Value);
                    }
                }
                else
                {
                    newFileSize += pair.Value.fileSize;
                    downLoadLst.Add(pair.Value);
                }
            }

            return newFileSize;
        }

        public bool Contains(string path)
        {
            return resFileTimesnapMap.ContainsKey(path);
        }
        public bool TryGetValue(string path, out ResFileTimesnap res)
        {
            return resFileTimesnapMap.TryGetValue(path, out res);
        }

        /// <summary>
        /// versionValue is uint and compareVersion is int, so C# compares them as long; a negative
        /// compareVersion lets any stored entry pass, and an equal version, e.g. 3 against 3,
        /// returns false with res null.
        /// </summary>
        public bool TryGetValue(string path, int compareVersion, out ResFileTimesnap res)
        {
            ResFileTimesnap tmp;
            if (resFileTimesnapMap.TryGetValue(path, out tmp) && tmp.versionValue > compareVersion)
            {
                res = tmp;
                return true;
            }

            res = null;
            return false;
        }

        public void Clear()
        {
            resFileTimesnapMap.Clear();
        }
    }

    public class ResVersionControler
    {
        /// <summary>
        /// Describes the 64-byte prefix of the file: six 4-byte uint fields in declaration order,
        /// then 40 reserved bytes, written and read in that same order.
        /// </summary>
        private class ResSnapFileHeader
        {
            public static readonly int RESERVE_SIZE = 40;    // 保留字段的大小

            public static readonly uint IDENT = 0x535446;    // 文件的标识
            public static readonly uint IDENT_NOT = 0x435446;    // 文件的标识，不压缩

            public static readonly uint VCURRENT = 0x1110D1A;    // 当前的版本

            public uint ident = IDENT;        // 文件标识
            public uint version = VCURRENT;     // 文件版本
            public uint numFiles = 0;         // 文件个数
            public uint numStrings = 0;       // 字符串个数
            public uint unzipSize = 0;        // 压缩前的文件大小
            public uint zipSize = 0;          // 压缩后的文件大小
            public byte[] reserve = new byte[RESERVE_SIZE];    // 保留字段 
        }

        /// <summary>
        /// Both indices point into stringList; loadFromBytes remaps them from positions in the file
        /// to positions in the list.
        /// </summary>
        private class FileTimeSnapNode
        {
            public int fileIndex;
            public int directoryIndex;
            public uint versionValue;
            public uint fileSize;
        }
  
        

        // 目录索引文件的key是 nameIndex,directoryIndex组成64位int
        private Dictionary<ulong, FileTimeSnapNode> fileTimeSnapList = new Dictionary<ulong, FileTimeSnapNode>();
        /// <summary>
        /// Holds directory and file names together, and nodes refer to them by position, so only
        /// Clear removes entries, which keeps every stored index valid.
        /// </summary>
        private List<string> stringList = new List<string>();
        /// <summary>
        /// The same value is passed to ZipUtils when zipping in saveToFile and when unzipping in
        /// loadFromBytes.
        /// </summary>
        private static readonly string COMPARE_PASSWORD = "CHANGE_ME_ZIP_PASSWORD";
        // 保存到文件中
        public bool saveToFile(string outputFile, bool compress = true)
        {
            ResSnapFileHeader header = new ResSnapFileHeader();
            header.ident = compress ? ResSnapFileHeader.IDENT : ResSnapFileHeader.IDENT_NOT;
            header.numFiles = (uint)(fileTimeSnapList.Count);
            header.numStrings = (uint)(stringList.Count);

            MemoryStream memStream = new MemoryStream();
            BinaryWriter bWriter = new BinaryWriter(memStream);

            // Each node takes 16 bytes: directory index and file index as int32, then version and
            // size as uint32, the order loadFromBytes reads back; the strings follow as
            // BinaryWriter length-prefixed values.
            foreach (var node in fileTimeSnapList)
            {
                bWriter.Write(node.Value.directoryIndex);
                bWriter.Write(node.Value.fileIndex);
                bWriter.Write(node.Value.versionValue);
                bWriter.Write(node.Value.fileSize);
            }
            foreach (string str in stringList)
            {
                bWriter.Write(str);
            }
            byte[] unzipData = memStream.GetBuffer();
            byte[] zipData = null;
            header.unzipSize = (uint)(unzipData.Length);

            if (compress) zipData = ZipUtils.ZipBytes(unzipData, COMPARE_PASSWORD, 6);
            else zipData = unzipData;

            // A null from zipping returns false before the output file is opened, so an existing
            // file is left as it was.
            if (zipData == null)
            {
                Debug.LogError("filelist生成失败，内部错误请联系技术解决！");
                return false;
            }
            header.zipSize = (uint)zipData.Length;

            // FileMode.Create truncates any existing file, so the whole list is rewritten each
            // time.
            FileStream fileStream = new FileStream(outputFile, FileMode.Create, FileAccess.ReadWrite);
            if (fileStream == null)
            {
                Debug.LogError("filelist文件写入失败，请检查是否被占用！");
                return false;
            }

            BinaryWriter bWriterFile = new BinaryWriter(fileStream);

            bWriterFile.Write(header.ident);
            bWriterFile.Write(header.version);
            bWriterFile.Write(header.numFiles);
            bWriterFile.Write(header.numStrings);
            bWriterFile.Write(header.unzipSize);
            bWriterFile.Write(header.zipSize);
            bWriterFile.Write(header.reserve);
            // Written raw with no length prefix; loadFromBytes learns its length from
            // header.zipSize.
            bWriterFile.Write(zipData);

            bWriterFile.Flush();
            bWriterFile.Close();
            fileStream.Close();

            return true;
        }

        // 从文件中加载
        public virtual bool loadFromFile(string filepath, bool clearOld)
        {
            // With clearOld false, entries already held stay and the file's entries are merged
            // over them.
            if(clearOld)
            {
                Clear();
            }

            byte[] filedata = null;
            System.IO.FileStream fileStream = System.IO.File.Exists(filepath) ? new System.IO.FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read) : null;
            // A missing file still returns true with nothing loaded, so the caller continues from
            // an empty list, or from the current one when clearOld is false.
            if (fileStream == null)
            {
                Debug.LogWarning("filelist文件不存在，需要重新生成");
                return true;
            }

            System.IO.BinaryReader bReader = new System.IO.BinaryReader(fileStream);
            filedata = bReader.ReadBytes((int)fileStream.Length);
            fileStream.Close();

            return loadFromBytes(filedata);
        }

        public bool loadFromBytes(byte[] bytes)
        {
            if (bytes == null) return false;

            byte[] unzipData = null;
            ResSnapFileHeader header = new ResSnapFileHeader();

            BinaryReader bReader = new BinaryReader(new MemoryStream(bytes));
            // The ident is checked first, so an unknown file is rejected before any size in it is
            // used.
            header.ident = bReader.ReadUInt32();
            if (header.ident != ResSnapFileHeader.IDENT && header.ident != ResSnapFileHeader.IDENT_NOT)
            {
                Debug.LogError("filelist格式错误 - IDENT不一致");
                bReader.Close();
                return false;
            }
            // The version field is read but not compared with VCURRENT, and the reserved bytes are
            // read and not used.
            header.version = bReader.ReadUInt32();
            header.numFiles = bReader.ReadUInt32();
            header.numStrings = bReader.ReadUInt32();
            header.unzipSize = bReader.ReadUInt32();
            header.zipSize = bReader.ReadUInt32();
            header.reserve = bReader.ReadBytes(ResSnapFileHeader.RESERVE_SIZE);
            // ReadBytes returns fewer bytes when the input ends early, so a truncated file fails
            // this length check.
            byte[] zipData = bReader.ReadBytes((int)header.zipSize);
            if (zipData.Length != header.zipSize)
            {
                Debug.LogError("filelist文件损坏 - 压缩包大小错误");
                bReader.Close();
                return false;
            }
            // Only an IDENT payload is unzipped; an IDENT_NOT payload is used as stored.
            if (header.ident == ResSnapFileHeader.IDENT)
                unzipData = ZipUtils.UnzipBytes(zipData, COMPARE_PASSWORD);
            else unzipData = zipData;
            if (unzipData == null || unzipData.Length != header.unzipSize)
            {
                Debug.LogError("filelist文件顺坏 - 解压后大小与源文件不一致");
                bReader.Close();
                return false;
            }

            if (unzipData == null)
            {
                Debug.Log("filelist文件内容为空?");
                return true;
            }
            MemoryStream memStream = new MemoryStream(unzipData);
            BinaryReader binReader = new BinaryReader(memStream);

            List<FileTimeSnapNode> readNodes = new List<FileTimeSnapNode>();
            // Nodes go into a temporary list and their indices are checked against numStrings
            // before any state changes, so a rejected input leaves the controller as it was,
            // unless clearOld already cleared it.
            for (int i = 0; i < header.numFiles; i++)
            {
                FileTimeSnapNode newNode = new FileTimeSnapNode();
                newNode.directoryIndex = binReader.ReadInt32();
                newNode.fileIndex = binReader.ReadInt32();
                newNode.versionValue = binReader.ReadUInt32();
                newNode.fileSize = binReader.ReadUInt32();

                if (newNode.directoryIndex < 0 || newNode.directoryIndex >= header.numStrings
                    || newNode.fileIndex < 0 || newNode.fileIndex >= header.numStrings)
                {
                    Debug.LogError("filelist文件损坏 - 字符串索引越界");
                    binReader.Close();
                    bReader.Close();
                    return false;
                }
                readNodes.Add(newNode);
            }
            // The file's strings go after those already loaded, a string already there is
            // shared, and each node is pointed at its strings' places; a node already there is
            // replaced.
            int oldCount = stringList.Count;
            List<int> stringIndex = new List<int>();
            for (int i = 0; i < header.numStrings; i++)
            {
                string str = binReader.ReadString();
                // The search stops at oldCount, so a name repeated within this file gets a second
                // slot; e.g. with ["a"] held and file strings "a", "b", "b", the indices are 0, 1
                // and 2.
                int index = stringList.IndexOf(str, 0, oldCount);
                if (index < 0)
                {
                    index = stringList.Count;
                    stringList.Add(str);
                }
                stringIndex.Add(index);
            }
            foreach (FileTimeSnapNode newNode in readNodes)
            {
                newNode.directoryIndex = stringIndex[newNode.directoryIndex];
                newNode.fileIndex = stringIndex[newNode.fileIndex];
                // The key is built from the remapped indices, so it matches the key addNode makes
                // for the same names.
                ulong key = __makeKey(newNode.fileIndex, newNode.directoryIndex);
                fileTimeSnapList[key] = newNode;
            }

            return true;
        }

        public void Clear()
        {
            // Nodes and strings are cleared together, because node indices mean nothing once the
            // string list is empty.
            fileTimeSnapList.Clear();
            stringList.Clear();

        }

        public ResVersionControlCollection makeCollection()
        {
            ResVersionControlCollection collection = new ResVersionControlCollection(fileTimeSnapList.Count);
         
            foreach (var node in fileTimeSnapList)
            {
                ResFileTimesnap newNode = new ResFileTimesnap();
                // Rebuilds the full path as directory + "/" + file; e.g. "ui/a.png" gives "ui" and
                // "a.png", and back "ui/a.png", while a path with no directory such as "a.png"
                // comes out as "/a.png".
                newNode.path = stringList[node.Value.directoryIndex] + "/" + stringList[node.Value.fileIndex];
                
                newNode.versionValue = node.Value.versionValue;
                newNode.fileSize = node.Value.fileSize;

                collection.resFileTimesnapMap.Add(newNode.path, newNode);
            }

            return collection;
        }

        // 文件个数 --- 调试用
        public int fileCount
        {
            get { return fileTimeSnapList.Count; }
        }

        //添加 --- 打标时用
        public void addNode(string filePath, uint versionValue, uint fileSize)
        {
            // Backslashes become slashes and each non-overlapping "//" becomes "/"; e.g.
            // "ui\a.png" and "ui//a.png" both become "ui/a.png", but a run of three slashes still
            // leaves two.
            filePath = filePath.Replace("\\", "/").Replace("//", "/");
            string directoryName = Path.GetDirectoryName(filePath);
            string fileName = Path.GetFileName(filePath);

            // A path already added reuses both string indices and so gives the same key, which is
            // why the branch below can update the node in place.
            int dirStrIndex = __getIndexFromStringList(directoryName);
            int fileStrIndex = __getIndexFromStringList(fileName);
            ulong key = __makeKey(fileStrIndex, dirStrIndex);
            FileTimeSnapNode newNode;
            if (fileTimeSnapList.TryGetValue(key, out newNode) && newNode != null)
            {
                newNode.versionValue = versionValue;
                newNode.fileSize = fileSize;
            }
            else
            {
                newNode = new FileTimeSnapNode();
                newNode.versionValue = versionValue;
                newNode.fileSize = fileSize;
                newNode.directoryIndex = dirStrIndex;
                newNode.fileIndex = fileStrIndex;
                fileTimeSnapList.Add(key, newNode);
            }
        }

        //去掉 --- 调试用
        public void removeNode(string filePath)
        {
            filePath = filePath.Replace("\\", "/").Replace("//", "/");
            string directoryName = Path.GetDirectoryName(filePath);
            string fileName = Path.GetFileName(filePath);

            // A name not in the list gives -1, and no node has a key made with it.
            int dirStrIndex = stringList.IndexOf(directoryName);
            int fileStrIndex = stringList.IndexOf(fileName);
            ulong key = __makeKey(fileStrIndex, dirStrIndex);

            // Only the node is dropped; its names stay in stringList and are still written by
            // saveToFile.
            if (fileTimeSnapList.ContainsKey(key))
                fileTimeSnapList.Remove(key);
        }
        /// <summary>
        /// 当前文件时间
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns></returns>
        public uint getVersion(string filePath) // --- 打包用
        {
            filePath = filePath.Replace("\\", "/").Replace("//", "/");
            string directoryName = Path.GetDirectoryName(filePath);
            string fileName = Path.GetFileName(filePath);

            // A name not in the list gives -1, and no node has a key made with it.
            int dirStrIndex = stringList.IndexOf(directoryName);
            int fileStrIndex = stringList.IndexOf(fileName);
            ulong key = __makeKey(fileStrIndex, dirStrIndex);

            FileTimeSnapNode newNode;
            if (fileTimeSnapList.TryGetValue(key, out newNode) && newNode != null)
            {
                return newNode.versionValue;
            }

            // 0 is returned both for an unknown path and for a path stored with version 0.
            return 0;
        }

        private int __getIndexFromStringList(string str)
        {
            // Returns the first position of str and appends str when it is absent, so a directory
            // and a file with the same name share one slot.
            int outIndex = stringList.IndexOf(str);
            if (outIndex < 0)
            {
                outIndex = stringList.Count;
                stringList.Add(str);
            }
            return outIndex;
        }

        private ulong __makeKey(int nameIndex, int dirIndex)
        {
            ulong lkey = (ulong)nameIndex;
            ulong rkey = (ulong)dirIndex;

            // The name index takes the high 32 bits and the directory index the low 32; e.g. name
            // 3 and directory 1 give 0x0000000300000001.
            return (lkey << 32) + rkey;
        }
    }
}
