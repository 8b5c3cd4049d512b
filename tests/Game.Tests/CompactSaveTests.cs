using System.IO;
using game.persistence;
using game.persistence.compact;
using game.persistence.pojo;
using game.storage;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The compact persistence without a graphics device: a save file written to the storage, as SaveState writes it
    /// (a CompactPojo holding the items and variables blobs, gzip), is listed by the save index, and its items and
    /// variables come back as RestoreState reads them.
    /// </summary>
    public class CompactSaveTests
    {
        private static byte[] Blob(ISerializable records)
        {
            using var stream = new MemoryStream();
            PersistenceManager.Serialize(stream, records);
            return stream.ToArray();
        }

        private static T Read<T>(byte[] blob) where T : ISerializable, new()
        {
            using var stream = new MemoryStream(blob);
            return PersistenceManager.Deserialize<T>(stream);
        }

        [Fact]
        public void ASaveIsListedByTheIndexAndGivesBackItsItemsAndVariables()
        {
            StorageManager.Instance.StorageImpl = new MemoryStorageManager();
            StorageManager.Instance.Init();

            var items = new Records<ItemPojo>();
            items["batteries"] = new ItemPojo { Name = "batteries", Quantity = 2 };
            items["flashlight1"] = new ItemPojo { Name = "flashlight1", Quantity = 1, ExtraValue1 = "75" };
            var variables = new Records<string>();
            variables["corvo_code"] = "1357";

            var save = new CompactPojo
            {
                Name = CompactPersistenceManager.SAVE_PREFIX + "1000", Map = "game_start", Date = 1000,
                ActorsData = Blob(new Records<ActorPojos>()), ItemsData = Blob(items), VariablesData = Blob(variables)
            };
            StorageManager.Instance.WriteBytes(save.Name, Blob(save));

            // the first manager finds the save file and writes the index; the next one reads that index back
            new CompactPersistenceManager();
            var listed = Assert.Single(new CompactPersistenceManager().ListPojoByDate());
            Assert.Equal("game_start", listed.Map);

            var stream = StorageManager.Instance.Read(save.Name).Item1;
            var restored = PersistenceManager.Deserialize<CompactPojo>(stream);
            var restoredItems = Read<Records<ItemPojo>>(restored.ItemsData);
            Assert.Equal(2, restoredItems["batteries"].Quantity);
            Assert.Equal("75", restoredItems["flashlight1"].ExtraValue1);

            var restoredVariables = new CompactVariablePersistenceManager { Records = Read<Records<string>>(restored.VariablesData) };
            Assert.True(restoredVariables.IsVarHasValue("corvo_code", "1357"));
        }
    }
}
