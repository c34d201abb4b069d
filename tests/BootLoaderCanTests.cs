/*
 * Tests CAN flashing through CanManager against a SimulatedCanBootloader, the wizard's adapter
 * step, and HexFileManager's hash check of a zipped package. Flash writes the hex text to a temp
 * file and connects the shared ConnectionManager over IXXAT at 500 Kbps. It then attaches the
 * loader, sends the boot request and runs the worker. The worker's progress reports are queued on
 * a custom SynchronizationContext and run on the test thread until a final percentage arrives. The
 * flashing tests then check the loader's erased sectors, its image and its reset flag.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using BootLoaderCAN.HexFile;
using BootLoaderCAN.Resources;
using BootLoaderCAN.ViewModel;
using Stubs;
using Valrolor.IO;
using Xunit;

/// <summary>
/// DisableParallelization stops xUnit from running this collection alongside other collections, so
/// one test at a time uses the shared ConnectionManager and bus.
/// </summary>
[CollectionDefinition("CAN bus", DisableParallelization = true)]
public class CanBusCollection { }

[Collection("CAN bus")]
public class BootLoaderCanTests
{
    // Two data records and the end record; their checksums hold.
    private const string Hex = ":0400000001020304F2\r\n:02000400AABB95\r\n:00000001FF\r\n";

    /// <summary>Stands in for the window's dispatcher: the worker's reports queue here and the test runs them.</summary>
    private sealed class UiQueue : SynchronizationContext
    {
        /// <summary>
        /// Each Post becomes one queued action, and the test thread runs them in order, so
        /// ProgressChanged handlers run there rather than on the worker.
        /// </summary>
        public readonly BlockingCollection<Action> Posts = new BlockingCollection<Action>();
        public override void Post(SendOrPostCallback d, object state) { Posts.Add(() => d(state)); }
    }

    /// <summary>
    /// Returns the last progress report that was run, or null if none came. The loader is detached
    /// and the connection closed in finally, whether or not an assertion failed.
    /// </summary>
    private static ProgressChangedEventArgs Flash(byte node, string hex, SimulatedCanBootloader loader)
    {
        // The file name carries the node, so the tests for nodes 0x21 and 0x22 write separate
        // files.
        string path = Path.Combine(Path.GetTempPath(), "bootcan" + node + ".hex");
        File.WriteAllText(path, hex);
        ConnectionManager cm = ConnectionManager.getInstance();
        cm.Type = InterfaceType.IXXAT_Interface;
        cm.BaudRate = "500 Kbps";
        Assert.True(cm.Connect());
        loader.Attach();
        try
        {
            // WorkerReportsProgress must be true, or BackgroundWorker.ReportProgress throws
            // InvalidOperationException.
            CanManager can = new CanManager(node, cm, path, true, false) { WorkerReportsProgress = true };
            ProgressChangedEventArgs last = null;
            can.ProgressChanged += (s, e) => last = e;
            // SendBoot must succeed before the worker starts; with no bootloader answering it
            // returns false, as the node 0x24 test shows.
            Assert.True(can.SendBoot());
            UiQueue ui = new UiQueue();
            // BackgroundWorker captures the current context in RunWorkerAsync, so setting UiQueue
            // just before it routes the progress and completion posts into the queue. It is
            // cleared right after so the test thread does not keep it.
            SynchronizationContext.SetSynchronizationContext(ui);
            can.RunWorkerAsync();
            SynchronizationContext.SetSynchronizationContext(null);
            // Runs posts while the last percentage is in 0..99 or none has come yet. The loop ends
            // on 100 or more (success), on -1 or less (failure), or when 30 seconds pass with no
            // post.
            while ((last == null || last.ProgressPercentage is > -1 and < 100 || last.ProgressPercentage == 0)
                   && ui.Posts.TryTake(out Action post, 30000))
                post();
            return last;
        }
        finally
        {
            loader.Detach();
            cm.Disconnect();
        }
    }

    [Fact]
    public void SendBootErasesAndFlashesTheHexFileIntoTheNode()
    {
        var loader = new SimulatedCanBootloader(0x21);
        ProgressChangedEventArgs last = Flash(0x21, Hex, loader);
        // On failure, the message shows the last percentage and state.
        Assert.True(100 == last.ProgressPercentage, last.ProgressPercentage + " " + last.UserState);
        Assert.Equal(UIStrings.DlgShowProgrammedDSPSuccesfullyText, last.UserState);
        // The sectors are compared in the order the loader erased them.
        Assert.Equal("ABEFGH", new string(loader.ErasedSectors.ToArray()));
        // The six data bytes of both records: 01 02 03 04 from the first and AA BB from the
        // second.
        Assert.Equal(new byte[] { 1, 2, 3, 4, 0xAA, 0xBB }, loader.Image.Values.ToArray());
        Assert.True(loader.WasReset);
    }

    [Fact]
    public void SendBootFailsWhenNoBootloaderAnswers()
    {
        ConnectionManager cm = ConnectionManager.getInstance();
        cm.Type = InterfaceType.IXXAT_Interface;
        cm.BaudRate = "500 Kbps";
        Assert.True(cm.Connect());
        try
        {
            CanManager can = new CanManager(0x24, cm, "none.hex", true, false) { WorkerReportsProgress = true };
            Assert.False(can.SendBoot());
        }
        finally
        {
            cm.Disconnect();
        }
    }

    [Fact]
    public void ARecordTheNodeRejectsStopsFlashingOfABlankNode()
    {
        var loader = new SimulatedCanBootloader(0x22);
        loader.ProgrammedSectors.Clear();
        // Only the first record ends in F2: its bytes 04 00 00 00 01 02 03 04 sum to 0x0E, and
        // 0x100 − 0x0E = 0xF2, so F3 breaks its checksum.
        ProgressChangedEventArgs last = Flash(0x22, Hex.Replace("F2", "F3"), loader);
        Assert.Equal(-1, last.ProgressPercentage);
        Assert.Equal(UIStrings.DlgShowUploadBootFileText, last.UserState);
        // The rejection comes before any erase, and the node is never reset.
        Assert.Empty(loader.ErasedSectors);
        Assert.False(loader.WasReset);
    }

    [Fact]
    public void WizardScansTheCanAdapterAndTakesItsBaudAndNode()
    {
        var wizard = new BootLoaderViewModel();
        // The first Next opens step 2, which lists the one adapter found, VCI0, and shows its 500
        // Kbps baud.
        wizard.CmdNext.Execute(null);
        var step2 = Assert.IsType<step2ViewModel>(wizard.CurrentPage);
        Assert.Equal(new[] { "VCI0" }, step2.PortList);
        Assert.Equal("500 Kbps", step2.SelectedBaud);
        step2.NodeID = 0x23;
        // Once a node ID is set, Next is enabled.
        Assert.True(wizard.CmdNext.CanExecute(null));
    }

    // A package as step 3's Browse takes it: HashZipManager(chosen file, its name), then IsFwEqual.
    private static HexFileManager Browsed(string name, string hash)
    {
        string dir = Directory.CreateTempSubdirectory("bootcan").FullName;
        File.WriteAllText(Path.Combine(dir, "fw.hex"), Hex);
        File.WriteAllText(Path.Combine(dir, "Version.xml"), "<Files><FileInfo Version=\"1.4\" Hash=\"" + hash + "\"/></Files>");
        string package = dir + ".zhm";
        // CreateFromDirectory without the base directory puts fw.hex and Version.xml at the zip's
        // root, and the package is written beside the folder, not inside it.
        System.IO.Compression.ZipFile.CreateFromDirectory(dir, package);
        var manager = new HexFileManager();
        manager.HashZipManager(package, name);
        return manager;
    }

    [Fact]
    public void HexFileManagerAcceptsTheHexWhoseHashMatchesVersionXml()
    {
        // The lower-case hex of the SHA-512 of the exact Hex text: 64 bytes, 128 digits.
        string hash = Convert.ToHexString(SHA512.HashData(System.Text.Encoding.ASCII.GetBytes(Hex))).ToLowerInvariant();
        Assert.True(Browsed("good.zhm", hash).IsFwEqual(null));
    }

    [Fact]
    public void HexFileManagerRejectsAHexWhoseHashDiffers()
    {
        // A value of the same length that is not the file's hash.
        Assert.False(Browsed("bad.zhm", new string('0', 128)).IsFwEqual(null));
    }
}
