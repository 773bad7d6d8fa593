/*
 * Exercises the Atom data managers, the message manager and the chunk binding list through small
 * local item types. Each test builds its own manager, feeds it data, and asserts on what comes
 * back. The list manager is checked for keeping copies and round-tripping through an XML file. The
 * dictionary and hierarchical managers are checked for keeping their by-parent index in step with
 * removals. MvpMsgManager.Instance is a process-wide singleton, so the message test subscribes
 * under a message name no other test uses.
 */
using Atom.Core;
using Atom.Mvp;
using Xunit;

namespace LorroRix.Tests;

public class AtomMvpTests
{
    /// <summary>
    /// A shallow MemberwiseClone is enough here because Text is the only state; the list test
    /// relies on the manager holding such a copy.
    /// </summary>
    public class Note : ICloneable
    {
        public string Text { get; set; }
        public object Clone() => MemberwiseClone();
    }

    public class Item : ICloneable, IParentIdItemId
    {
        public Guid ParentId { get; set; }
        public Guid ItemId { get; set; }
        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// A concrete manager type over Item; it adds nothing to DataManagerDictionary.
    /// </summary>
    private sealed class ItemManager : DataManagerDictionary<Item>
    {
    }

    /// <summary>
    /// Its ids are long rather than Guid, matching the generic arguments of the hierarchical
    /// manager below.
    /// </summary>
    public class Lap : ReadOnlyObjectBase, IParentIdItemId<long, long>
    {
        public long ParentId { get; set; }
        public long ItemId { get; set; }
        public override object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// Each delivery appends "name:args" to the shared log, so the log's order is the order in
    /// which subscribers were called. SendMvpMsg does nothing.
    /// </summary>
    private sealed class Subscriber(string name, List<string> log) : IMvpMsgObject
    {
        public void OnMvpMsgreceived(string message, object args) => log.Add(name + ":" + args);
        public void SendMvpMsg(string message, object args) { }
    }

    [Fact]
    public void ListManager_KeepsCopies_AndPersistsToXml()
    {
        // A unique temp path keeps runs apart, and the finally block deletes the file even if an
        // assertion fails.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        try
        {
            var note = new Note { Text = "box" };
            var list = new DataManagerList<Note> { FilePath = path };
            list.Add(note);
            // The text is changed after Add, yet "box" is what gets read back, so the list stored
            // a copy taken at Add.
            note.Text = "changed";
            list.Write();

            // A second manager on the same path sees only what Write put in the file.
            var reread = new DataManagerList<Note> { FilePath = path };
            reread.Read();
            Assert.Equal("box", Assert.Single(reread.GetValue()).Text);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void XmlManager_MissingFile_KeepsValueAndTellsWhy()
    {
        var list = new DataManagerList<Note> { FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml") };
        list.Add(new Note { Text = "kept" });
        // The file does not exist, so Read fails, but the value added before it survives and
        // IsLastFailure reports the failure.
        list.Read();
        Assert.Equal("kept", Assert.Single(list.GetValue()).Text);
        Assert.True(list.IsLastFailure);
    }

    [Fact]
    public void DictionaryManager_SetValue_IndexesItemsByParent()
    {
        Guid parent = Guid.NewGuid();
        var items = new SerializableDictionary<Guid, Item>();
        var a = new Item { ParentId = parent, ItemId = Guid.NewGuid() };
        var b = new Item { ParentId = Guid.NewGuid(), ItemId = Guid.NewGuid() };
        items.Add(a.ItemId, a);
        items.Add(b.ItemId, b);

        var manager = new ItemManager();
        // SetValue indexes items by ParentId, so only a is found under parent; b has a parent of
        // its own.
        manager.SetValue(items);

        Assert.Equal(a.ItemId, Assert.Single(manager.GetItemsByParenId(parent)).ItemId);
        // RemoveItem updates the by-parent index as well, which leaves parent with no items.
        manager.RemoveItem(a.ItemId);
        Assert.Empty(manager.GetItemsByParenId(parent));
    }

    [Fact]
    public void HierarchicalReadOnlyManager_TracksChildrenOfEachParent()
    {
        var manager = new DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, Lap>();
        manager.AddValue(1, new Lap { ParentId = 10, ItemId = 1 });
        manager.AddValue(2, new Lap { ParentId = 10, ItemId = 2 });
        manager.AddValue(3, new Lap { ParentId = 20, ItemId = 3 });

        Assert.True(manager.GetValue(1).IsReadOnly);
        // After item 1 is deleted, parent 10 still holds item 2.
        manager.DeleteValue(1);
        Assert.Equal(2, Assert.Single(manager.GetValueByParent(10)).ItemId);

        // DeleteByParent removes item 2 itself, not just the index entry, while parent 20 and item
        // 3 stay.
        manager.DeleteByParent(10);
        Assert.Null(manager.GetValue(2));
        Assert.False(manager.HasDataByParent(10));
        Assert.True(manager.HasDataByParent(20));
    }

    [Fact]
    public void MsgManager_DeliversToSubscribersByPriority()
    {
        var log = new List<string>();
        // A fresh message name keeps subscribers left on the shared singleton by other tests out
        // of this log.
        string message = "Test" + Guid.NewGuid();
        var manager = MvpMsgManager.Instance;
        // Subscribers are added in the reverse of the expected order, so the asserted order Major,
        // Before, Normal, After comes from the priority and not from the order of subscription.
        manager.Subscribe(message, new Subscriber("after", log), MsgPriority.After);
        manager.Subscribe(message, new Subscriber("normal", log), MsgPriority.Normal);
        manager.Subscribe(message, new Subscriber("high", log), MsgPriority.Before);
        manager.Subscribe(message, new Subscriber("major", log), MsgPriority.Major);
        // This subscriber listens to another message, so its absence from the log shows that Send
        // reaches only the named message's subscribers.
        manager.Subscribe("Other" + Guid.NewGuid(), new Subscriber("other", log), MsgPriority.Normal);

        manager.Send(message, 7);

        Assert.Equal(new[] { "major:7", "high:7", "normal:7", "after:7" }, log);
    }

    [Fact]
    public void DisProfile_NormalizesSpeedsIncludingPointZero()
    {
        // The helper builds a profile from raw distances, runs the normalisation, and returns each
        // point's Speed.
        double[] Speeds(params double[] distances)
        {
            var dis = new DataManagerDis();
            dis.SetValue(new DisData(distances.Select(d => new DistanceData { DistanceReal = d }).ToList()));
            dis.ComputeNormalizedValues(100);
            return dis.GetValue().Ditances.Select(d => d.Speed).ToArray();
        }

        // Smoothed speeds 0, 5, 7.5 scale to 0..1; a two-point profile gives 0 and 1, not NaN.
        Assert.Equal([0.0, 5 / 7.5, 1.0], Speeds(0, 10, 20));
        Assert.Equal([0.0, 1.0], Speeds(0, 10));
    }

    [Fact]
    public void ChunkBindingList_Update_ReplacesTheMatchInDataToo()
    {
        var list = new Atom.Mvp.Wpf.ChunkBindingList<long, Note>(10, false, null);
        list.Add(7, new Note { Text = "lap 1" });
        list.Add(7, new Note { Text = "lap 2" });

        // The lap 2 row arrives again with a new value; it replaces the held row in both stores.
        list.Update(7, new Note { Text = "lap 2 again" }, (held, update) => held.Text == "lap 2");

        // The replacement keeps the held row's position and does not append a new row.
        Assert.Equal(new[] { "lap 1", "lap 2 again" }, list.Data.Select(n => n.Text));
        // The per-key store under key 7 is updated the same way as Data.
        Assert.Equal(new[] { "lap 1", "lap 2 again" }, list.DataByKey[7].Select(n => n.Text));
    }
}
