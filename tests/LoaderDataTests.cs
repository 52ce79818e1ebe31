/*
 * Tests the loader's data helpers directly, without booting. These cover the resource version
 * table and its file format, comparisons between version collections, CRC-32, the assembly
 * manager's loading and fallback rules, and the animation callback relay. Tests that need files
 * call Host.Start for a fresh folder and log.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Plugin;
using UnityEngine;
using Xunit;

public class LoaderDataTests
{
    /// <summary>
    /// The prefab path uses a backslash, and the lookups below use a forward slash, so the table
    /// stores paths in forward-slash form.
    /// </summary>
    static ResVersionControler Table()
    {
        ResVersionControler table = new ResVersionControler();
        table.addNode("Dll/Utility", 3, 100);
        table.addNode("Loading\\LoadingPrefab", 2, 50);
        table.addNode("Dll/Scripts", 1, 10);
        return table;
    }

    [Fact]
    public void VersionTableAddsUpdatesRemovesAndReads()
    {
        ResVersionControler table = Table();
        // Adding an existing path replaces its version and size instead of adding a second entry.
        table.addNode("Dll/Utility", 4, 120);
        table.removeNode("Dll/Scripts");

        Assert.Equal(4u, table.getVersion("Dll/Utility"));
        Assert.Equal(2u, table.getVersion("Loading/LoadingPrefab"));
        // A path that is not in the table reports version 0.
        Assert.Equal(0u, table.getVersion("Dll/Scripts"));
        Assert.Equal(2, table.fileCount);
        ResFileTimesnap snap = table.makeCollection().resFileTimesnapMap["Dll/Utility"];
        Assert.Equal(120u, snap.fileSize);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void VersionTableSavesAndLoadsFromFileAndBytes(bool compressed)
    {
        string file = Path.Combine(Host.Start(), "res.timesnap");
        Assert.True(Table().saveToFile(file, compressed));

        ResVersionControler fromFile = new ResVersionControler();
        // A table saved compressed or uncompressed reads back the same way from the file and from
        // raw bytes.
        Assert.True(fromFile.loadFromFile(file, true));
        ResVersionControler fromBytes = new ResVersionControler();
        Assert.True(fromBytes.loadFromBytes(File.ReadAllBytes(file)));

        foreach (ResVersionControler table in new[] { fromFile, fromBytes })
        {
            ResVersionControlCollection paths = table.makeCollection();
            Assert.Equal(new[] { "Dll/Scripts", "Dll/Utility", "Loading/LoadingPrefab" }, paths.resFileTimesnapMap.Keys.OrderBy(k => k));
            Assert.Equal(3u, paths.resFileTimesnapMap["Dll/Utility"].versionValue);
        }
        // Loading into a table that already holds entries keeps those entries. Loading the same
        // file twice yields no duplicates, so the result is the union of four paths.
        ResVersionControler merged = new ResVersionControler();
        merged.addNode("Icon/star", 7, 5);
        Assert.True(merged.loadFromFile(file, false));
        Assert.True(merged.loadFromFile(file, false));
        Assert.Equal(new[] { "Dll/Scripts", "Dll/Utility", "Icon/star", "Loading/LoadingPrefab" }, merged.makeCollection().resFileTimesnapMap.Keys.OrderBy(k => k));
        // The first four bytes tell the compressed form apart from the uncompressed one.
        Assert.Equal(compressed ? 0x535446u : 0x435446u, System.BitConverter.ToUInt32(File.ReadAllBytes(file), 0));
    }

    [Fact]
    public void CompressedTableIsAPasswordProtectedZip()
    {
        string file = Path.Combine(Host.Start(), "res.timesnap");
        Table().saveToFile(file, true);
        // The header is 64 bytes, and the zip archive follows it.
        byte[] zip = File.ReadAllBytes(file).Skip(64).ToArray();

        Assert.Equal((byte)'P', zip[0]);
        // Unzipping with the wrong password throws, while the expected password gives back the
        // data.
        Assert.ThrowsAny<System.Exception>(() => ZipUtils.UnzipBytes(zip, "wrong"));
        Assert.NotNull(ZipUtils.UnzipBytes(zip, "CHANGE_ME_ZIP_PASSWORD"));
    }

    [Fact]
    public void VersionTableRefusesBadFilesAndAcceptsAMissingOne()
    {
        string folder = Host.Start();
        string file = Path.Combine(folder, "res.timesnap");
        Table().saveToFile(file, true);
        byte[] good = File.ReadAllBytes(file);

        byte[] wrongIdent = (byte[])good.Clone();
        // Changing the identifier, or cutting off the last byte, makes loading fail. A missing
        // file is not an error and returns true.
        wrongIdent[0] ^= 0xFF;
        Assert.False(new ResVersionControler().loadFromBytes(wrongIdent));
        Assert.False(new ResVersionControler().loadFromBytes(good.Take(good.Length - 1).ToArray()));
        Assert.True(new ResVersionControler().loadFromFile(Path.Combine(folder, "none.timesnap"), true));

        MemoryStream data = new MemoryStream();
        BinaryWriter w = new BinaryWriter(data);
        w.Write(5); w.Write(0); w.Write(1u); w.Write(1u); w.Write("Dll");
        byte[] body = data.ToArray();
        MemoryStream stream = new MemoryStream();
        BinaryWriter h = new BinaryWriter(stream);
        // This builds an uncompressed file by hand: six header values, then 40 zero bytes to reach
        // 64, then a body the loader rejects while logging the error text checked below.
        h.Write(0x435446u); h.Write(0x1110D1Au); h.Write(1u); h.Write(1u); h.Write((uint)body.Length); h.Write((uint)body.Length);
        h.Write(new byte[40]); h.Write(body);
        Assert.False(new ResVersionControler().loadFromBytes(stream.ToArray()));
        Assert.Contains(Host.Logs, l => l.Contains("字符串索引越界"));
    }

    [Fact]
    public void CollectionComparesByVersionAndAgainstAnother()
    {
        ResVersionControlCollection now = Table().makeCollection();
        ResVersionControler older = new ResVersionControler();
        older.addNode("Dll/Utility", 3, 100);
        older.addNode("Loading/LoadingPrefab", 1, 40);

        List<ResFileTimesnap> newer;
        // Version above 1: Utility (100) plus the prefab (50) gives 150. Scripts, at version 1, is
        // left out.
        Assert.Equal(150u, now.compareChanges(1u, out newer));
        Assert.Equal(new[] { "Dll/Utility", "Loading/LoadingPrefab" }, newer.Select(s => s.path).OrderBy(p => p));

        List<ResFileTimesnap> changed;
        // Against the older table, Scripts is new (10) and the prefab's version differs (50),
        // giving 60. Utility matches and is left out.
        Assert.Equal(60u, now.compareChanges(older.makeCollection(), out changed));
        Assert.Equal(new[] { "Dll/Scripts", "Loading/LoadingPrefab" }, changed.Select(s => s.path).OrderBy(p => p));

        ResFileTimesnap snap;
        // With a version given, the lookup succeeds only when the stored version is higher, and on
        // failure the out value is null.
        Assert.True(now.TryGetValue("Dll/Utility", 2, out snap));
        Assert.False(now.TryGetValue("Dll/Utility", 3, out snap));
        Assert.Null(snap);
        Assert.True(now.TryGetValue("Dll/Scripts", out snap));
        Assert.True(now.Contains("Dll/Scripts"));
        Assert.False(now.Contains("Dll/None"));
    }

    [Fact]
    public void Crc32OfStringBytesAndFile()
    {
        string file = Path.Combine(Host.Start(), "check.txt");
        File.WriteAllText(file, "123456789");

        // 0xCBF43926 is the standard CRC-32 check value for "123456789", and the string, byte and
        // file forms all agree on it.
        Assert.Equal(0xCBF43926u, CRC32.crc32("123456789"));
        Assert.Equal(0xCBF43926u, CRC32.crc32(Encoding.ASCII.GetBytes("123456789")));
        Assert.Equal(0xCBF43926u, CRC32.fileCrc32(file));
        Assert.Equal(0u, CRC32.crc32(new byte[0]));
    }

    [Fact]
    public void AssembliesLoadFromResourcesCacheAndName()
    {
        string folder = Host.Start();
        // The Resources type loads the built-in utility assembly.
        Assembly fromResources = AssemblyManager.Get(folder, "Utility", AssemblyManager.UtilityDllPath, AssemblyManager.AssemblyType.Resources);
        Assert.NotNull(fromResources.GetType("Utility.LoadingPlugin"));
        // A second request for the same name returns the kept assembly, whatever path and type are
        // given.
        Assert.Same(fromResources, AssemblyManager.Get(folder, "Utility", "Dll/None", AssemblyManager.AssemblyType.Dll));

        Directory.CreateDirectory(Path.Combine(folder, "dll"));
        File.Copy(typeof(LoaderDataTests).Assembly.Location, Path.Combine(folder, "dll", "scripts.bytes"));
        // Cached reads dll/scripts.bytes from the persistent folder.
        Assembly cached = AssemblyManager.Get(folder, "Scripts", AssemblyManager.ScriptsDllPath, AssemblyManager.AssemblyType.Cached);
        Assert.NotNull(cached.GetType("LoaderDataTests"));
        Assert.DoesNotContain(Host.Logs, l => l.Contains("Load dll error"));

        // With no utility.bytes on disk, the Cached load logs an error and falls back to the
        // built-in utility assembly.
        Assembly fallback = AssemblyManager.Get(folder, "CachedUtility", AssemblyManager.UtilityDllPath, AssemblyManager.AssemblyType.Cached);
        Assert.NotNull(fallback.GetType("Utility.LoadingPlugin"));
        Assert.Contains(Host.Logs, l => l.StartsWith("Error: Load dll error"));

        // The name Plugin with a null path yields the assembly that holds LoadingUI.
        Assert.Same(typeof(LoadingUI).Assembly, AssemblyManager.Get(folder, "Plugin", null, AssemblyManager.AssemblyType.Dll));
    }

    [Fact]
    public void AnimationCallReachesTheCallbackUntilUnregistered()
    {
        Host.Start();
        AnimationCall call = new GameObject("actor").AddComponent<AnimationCall>();
        List<string> keys = new List<string>();
        call.Regist(keys.Add);
        call.OnAnimationCall("hit");
        // After UnRegist, further animation events reach no callback, so only hit is recorded.
        call.UnRegist();
        call.OnAnimationCall("end");

        Assert.Equal(new[] { "hit" }, keys);
    }
}
