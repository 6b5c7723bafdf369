/*
 * Tests the data layer. ManagerDataBase loads device XML from the folder beside the program.
 * Products and kits are looked up, Context.Test gives a view of scanned models, and device
 * descriptions apply sign and model rules. The Perform main-thread queue and the init-file and
 * launcher databases are also covered. The helpers build device files from string templates, and
 * Dispose removes the shared external folder so each test starts without it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Kernel;
using UnityEngine;
using Xunit;

public class DataLayerTests : EngineTest
{
    /// <summary>
    /// The path is static and the same for every test, so a folder left by one test would be read
    /// by the next.
    /// </summary>
    static readonly string externalXml = ManagerDataBase.GetExternalXmlPath();

    /// <summary>
    /// Builds one Item element with fixed access, memory, a 0..1023 range and UI attributes. The
    /// extra text supplies Length or Continue and defaults to a one-byte item.
    /// </summary>
    static string Item(int address, string name, string extra = "Length=\"1\"")
    {
        return string.Format("<Item Address=\"{0}\" Name=\"{1}\" RW=\"RW\" Memory=\"RAM\" Min=\"0\" Max=\"1023\" Init=\"0\" Multi=\"O\" UI=\"ValueOperation\" {2}/>", address, name, extra);
    }

    /// <summary>
    /// Wraps the items in a Device element that holds one release note, a two-line restoration
    /// caution and an optional calibration block. AngleRange is the literal text 300.
    /// </summary>
    static string Device(string name, int model, string type, string items, string calibration = "")
    {
        return string.Format("<Device Name=\"{0}\" BootLoaderName=\"BL\" ModelNumber=\"{1}\" AngleRange=\"300\" Type=\"{2}\">" +
            "<ControlItems>{3}</ControlItems><ReleaseNotes MinimumVersion=\"2\"><Release Date=\"2026-01-02\" Version=\"3\" FileName=\"fw3.bin\" Note=\"fixes\"/></ReleaseNotes>" +
            "<Restoration><Caution Title=\"Restore\" Notice=\"Keep power on\"><Sub Content=\"one\"/><Sub Content=\"two\"/></Caution></Restoration>{4}</Device>",
            name, model, type, items, calibration);
    }

    /// <summary>
    /// The external folder is removed before the base class resets the engine and deletes the home
    /// folder.
    /// </summary>
    public override void Dispose()
    {
        if (Directory.Exists(externalXml))
            Directory.Delete(externalXml, true);
        base.Dispose();
    }

    [Fact]
    public void ManagerDataBaseReadsTheDeviceFilesBesideTheProgram()
    {
        Directory.CreateDirectory(externalXml);
        File.WriteAllText(Path.Combine(externalXml, "1.xml"), Device("Servo", 30, "Dynamixel2",
            Item(7, "ID") + Item(8, "Baud Rate (Bus)") + Item(64, "Torque Enable") + Item(10, "Goal {0}", "Length=\"2\" Continue=\"1,3\"")).Replace("300", "251.5"));
        // The two items under Category stay one list entry holding both, yet their addresses still
        // fill baudrateAddress and dynamixelChannelAddress.
        File.WriteAllText(Path.Combine(externalXml, "2.xml"), Device("Board", 400, "Controller1",
            Item(3, "ID") + "<Category Name=\"Comm\">" + Item(4, "Baud Rate (UART)") + Item(5, "Dynamixel Channel") + "</Category>" + Item(0, "Moving Status"),
            "<Calibration><Firmware FileName=\"cal.bin\"/><Caution Title=\"Calibrate\"><Sub Content=\"level\"/></Caution></Calibration>"));
        // Model 1 is replaced through its name by the Alpha in 4.xml, so FindDescription(1) is
        // null and Alpha's idAddress is 9.
        File.WriteAllText(Path.Combine(externalXml, "3.xml"), Device("Alpha", 1, "Controller1", Item(2, "ID")));
        // A later file with a name already read replaces the earlier device.
        File.WriteAllText(Path.Combine(externalXml, "4.xml"), Device("Alpha", 2, "Controller1", Item(9, "ID")));

        // The files read the same where a comma is the decimal separator.
        var culture = Thread.CurrentThread.CurrentCulture;
        // The culture is changed only around AddComponent, so loading done while the component is
        // added sees a comma decimal separator, and 251.5 must still parse as 251.5f.
        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        var db = new GameObject().AddComponent<ManagerDataBase>();
        Thread.CurrentThread.CurrentCulture = culture;

        // Devices come back in name order, not file order.
        Assert.Equal(new[] { "Alpha", "Board", "Servo" }, db.deviceDescriptionListV2.Select(d => d.name));
        var servo = db.FindDescription(30);
        Assert.Equal(251.5f, servo.angleRange);
        Assert.Equal(new[] { "ID", "Baud Rate (Bus)", "Torque Enable", "Goal 1", "Goal 2", "Goal 3" }, servo.controlItemDescriptionList.Select(c => c.Name));
        Assert.Equal(new[] { 10, 12, 14 }, servo.controlItemDescriptionList.Skip(3).Select(c => c.Address));
        // -1 marks an address the file does not define. This servo has no channel or moving-status
        // item, and Torque Enable supplies ramLockAddress 64.
        Assert.Equal(new[] { 7, 8, -1, 64, -1 }, new[] { servo.idAddress, servo.baudrateAddress, servo.dynamixelChannelAddress, servo.ramLockAddress, servo.movingStatusAddress });
        Assert.Null(servo.calibration);
        Assert.Equal(new[] { "one", "two" }, servo.restoration.caution.contents);
        Assert.Equal("Keep power on", servo.restoration.caution.notice);
        var release = servo.releaseNotes.releaseList.Single();
        Assert.Equal(2, servo.releaseNotes.minimumVersion);
        Assert.Equal("3 fw3.bin fixes 2026-01-02", release.version + " " + release.fileName + " " + release.note + " " + release.date);

        var board = db.FindDescription("Board");
        Assert.Equal(new[] { "ID", "Comm", "Moving Status" }, board.controlItemDescriptionList.Select(c => c.Name));
        Assert.Equal(2, board.controlItemDescriptionList[1].items.Count);
        // The Moving Status item at address 0 yields 0, which stays distinct from the -1 used for
        // undefined addresses.
        Assert.Equal(new[] { 3, 4, 5, -1, 0 }, new[] { board.idAddress, board.baudrateAddress, board.dynamixelChannelAddress, board.ramLockAddress, board.movingStatusAddress });
        Assert.Equal("cal.bin", board.calibration.fileName);
        Assert.Equal(new[] { "level" }, board.calibration.caution.contents);
        Assert.Equal(9, db.FindDescription("Alpha").idAddress);
        Assert.Null(db.FindDescription(1));
    }

    [Fact]
    public void AMissingDeviceFolderIsOnlyLogged()
    {
        var db = new GameObject().AddComponent<ManagerDataBase>();

        Assert.Empty(db.deviceDescriptionListV2);
        // Without the folder the list is empty and a log line is written instead of an exception.
        Assert.Contains("Not found ExternalXml", Log);
    }

    [Fact]
    public void ABrokenDeviceFileIsLoggedAndTheLauncherStillStarts()
    {
        Directory.CreateDirectory(externalXml);
        // The truncated XML gives a log line of the file name followed by XmlException, and the
        // valid 2.xml still loads.
        File.WriteAllText(Path.Combine(externalXml, "1.xml"), "<Device Name=");
        File.WriteAllText(Path.Combine(externalXml, "2.xml"), Device("Servo", 30, "Dynamixel2", Item(7, "ID")));
        // The stored MenuTab value of 1 is expected to leave tab 1 open after start.
        PlayerPrefs.SetInt("MenuTab", 1);

        var main = StartLauncher();

        Assert.Contains("1.xml:System.Xml.XmlException", Log);
        Assert.DoesNotContain("NullReferenceException", Log);
        Assert.NotNull(ManagerDataBase.Instance.FindDescription(30));
        Assert.True(main.homeWindow.IsOpened);
        Assert.True(Tab(main, 1).IsOpened);
    }

    [Fact]
    public void ProductsAndKitsAreFoundListedAndDescribed()
    {
        var db = ManagerDataBase.Instance;
        var all = new ProductData { name = "All" };
        // FunctionMask 5 is bits 1 and 4. ContainedFunction(4) is true, while 6 (bits 2 and 4) is
        // false, so every bit of the argument must be present.
        var servo = new ProductData { name = "Servo", functionMask = (FunctionMask) 5 };
        var board = new ProductData { name = "Board" };
        db.allProductData.AddRange(new[] { all, servo, board });
        var kit = new KitData { name = "Kit", products = { "Board", "Servo" } };
        db.educationKitData.Add(kit);
        db.dynamixelPlatformData.Add(new KitData { name = "Platform" });

        // Results follow allProductData order (servo, then board) rather than the requested order,
        // and unknown names are skipped.
        Assert.Equal(new[] { servo, board }, db.FindProducts(new List<string> { "Board", "Nope", "Servo" }));
        Assert.Same(board, db.FindProduct("Board"));
        Assert.Null(db.FindProduct("Nope"));
        Assert.Equal(new[] { "Kit", "Platform" }, db.GetSupportProducts());
        // For "All", GetProducts lists every other product in database order. A kit returns its
        // own list instance, and a plain product returns just its own name.
        Assert.Equal(new[] { "Servo", "Board" }, Context.Menu.GetProducts(all));
        Assert.Same(kit.products, Context.Menu.GetProducts(kit));
        Assert.Equal(new[] { "Servo" }, Context.Menu.GetProducts(servo));
        // ProductsText joins names with a newline and a space, and an empty list gives an empty
        // string.
        Assert.Equal("Servo\n Board", all.ProductsText);
        Assert.Equal("Board\n Servo", kit.ProductsText);
        Assert.Equal(string.Empty, new KitData().ProductsText);
        Assert.True(servo.ContainedFunction((FunctionMask) 4));
        Assert.False(servo.ContainedFunction((FunctionMask) 6));

        var bytes = new byte[] { 0xF0, 0x20 };
        // One byte is appended. 0xF0 + 0x20 = 0x110, and the appended 0x10 is its low byte.
        ManagerDataBase.AppendBytesum(ref bytes);
        Assert.Equal(new byte[] { 0xF0, 0x20, 0x10 }, bytes);
    }

    [Fact]
    public void ContextTestFindsSortsAndDescribesTheScannedModels()
    {
        var item = new DeviceDescriptionData.ControlItemCommon(30, "Goal Position", RwType.RW, MemoryType.RAM, "0", "4095", 2048, 2,
            BroadCastType.O, UiType.AngleOperation, "a:b", "1", "2048", "cond");
        Context.Test.Description = new DeviceDescriptionData { modelNumber = 12, type = DeviceType.Dynamixel1 };
        Context.Test.Baudrate = BaudrateV2Type.Baud1M;
        Context.Test.Item = item;
        // All is keyed by baudrate, then by model number. Models reads the list for the current
        // Baudrate and the Description's model.
        Context.Test.All[BaudrateV2Type.Baud1M] = new Dictionary<int, List<FindedModel>>
        {
            { 12, new List<FindedModel> { new FindedModel { id = 5 }, new FindedModel { id = 1 } } }
        };

        // The list in All is reordered by ascending id, and Models then returns it in that order.
        Context.Test.SortByID();

        Assert.Equal(new[] { 1, 5 }, Context.Test.Models.Select(m => m.id));
        Assert.Equal(5, Context.Test.FindModel(5).id);
        Assert.Null(Context.Test.FindModel(7));
        // A description of type Dynamixel1 counts as Dynamixel.
        Assert.True(Context.Test.IsDynamixel);
        Assert.False(Context.Test.ItemIsEEPROM);
        Assert.True(Context.Test.ItemIsRW);
        Assert.Equal("Goal Position 30 2 2048 AngleOperation a:b 1 4095 0 cond", string.Join(" ", Context.Test.ItemName, Context.Test.ItemAddress,
            Context.Test.ItemLength, Context.Test.ItemInitValue, Context.Test.ItemUiType, Context.Test.ItemLabel, Context.Test.ItemDirection,
            Context.Test.ItemMax, Context.Test.ItemMin, Context.Test.ItemSignCondition));
        Context.Test.Baudrate = BaudrateV2Type.Baud9600;
        // No entry exists for 9600, so Models throws KeyNotFoundException instead of returning an
        // empty list.
        Assert.Throws<KeyNotFoundException>(() => Context.Test.Models);
    }

    static DeviceDescriptionData.ControlItemCommon Signed(string sign)
    {
        return new DeviceDescriptionData.ControlItemCommon(0, "x", RwType.R, MemoryType.RAM, "0", "0", 0, 2, BroadCastType.X, UiType.ValueView, null, null, sign, null);
    }

    [Fact]
    public void SigningAndModelRules()
    {
        // With sign condition 2048, a value above 2048 has 4096 subtracted: 3000 - 4096 = -1096,
        // while 2048 itself stays. A null condition leaves the value unchanged, and a non-numeric
        // one throws an Exception whose message is that text.
        Assert.Equal(-1096, Signed("2048").Signning(3000));
        Assert.Equal(2048, Signed("2048").Signning(2048));
        Assert.Equal(3000, Signed(null).Signning(3000));
        Assert.Equal("half", Assert.Throws<Exception>(() => Signed("half").Signning(1)).Message);

        // Model 410 cannot be tested directly but can be updated, 380 cannot be updated, and 30
        // allows direct testing.
        Assert.True(new DeviceDescriptionData { modelNumber = 410 }.CanNotDirectTest);
        Assert.False(new DeviceDescriptionData { modelNumber = 410 }.CanNotUpdate);
        Assert.True(new DeviceDescriptionData { modelNumber = 380 }.CanNotUpdate);
        Assert.False(new DeviceDescriptionData { modelNumber = 30 }.CanNotDirectTest);
    }

    [Fact]
    public void PerformRunsQueuedWorkOneTaskAFrame()
    {
        new GameObject().AddComponent<Perform>();
        var ran = 0;
        // Another thread queues 150 increments, and none run until frames are stepped on this
        // thread.
        var thread = new Thread(() =>
        {
            for (int i = 0; i < 150; i++)
                Perform.OnMainThread(() => ran++);
        });
        thread.Start();
        thread.Join();

        Assert.Equal(0, ran);
        Frames(2);
        // Two frames run two actions, one per frame.
        Assert.Equal(2, ran);
        Frames(200);
        // After 202 frames ran stops at 100, so only 100 of the 150 queued actions ever run.
        Assert.Equal(100, ran);
    }

    [Fact]
    public void InitFilesDatabaseListsTheInitFilesWhenAsked()
    {
        var db = new GameObject().AddComponent<InitFilesDatabase>();
        Frames(1);
        // The list stays empty until refreshExample is set, and one frame then fills it and clears
        // the flag.
        Assert.Empty(db.exampleList);

        db.refreshExample = true;
        Frames(1);

        Assert.False(db.refreshExample);
        // Entries are in name order, and each one holds the init file's asset, whose text is
        // checked here.
        Assert.Equal(new[] { "Servo Wizard", "Task Studio", "wyUpdate" }, db.exampleList.Select(e => e.name));
        Assert.StartsWith("Update client of Task Studio", db.exampleList[1].asset.text);
    }

    [Fact]
    public void LauncherDataBaseHoldsEachLanguagesPrograms()
    {
        var data = LauncherDataBase.Instance.swBasicData;

        // The programs are held per language, English first. English has five programs, and the
        // Korean entry for Task Studio carries its own description, run command, registry key and
        // product links.
        Assert.Equal(new[] { "en", "ko" }, data.Select(d => d.language));
        var task = data[1].swDetailData.Single(d => d.swName == "Task Studio");
        Assert.Equal("제어기용 태스크 프로그램 작성", task.swDesc);
        Assert.Equal("TaskStudio.exe SOFTWARE\\Vendor\\Task Studio", task.supportPlatform[0].run + " " + task.supportPlatform[0].reg);
        Assert.Equal("Humanoid Kit http://manual.vendor.example/ko/humanoid-kit", task.supportProduct[1].name + " " + task.supportProduct[1].link);
        Assert.Equal(5, data[0].swDetailData.Count);
    }
}
