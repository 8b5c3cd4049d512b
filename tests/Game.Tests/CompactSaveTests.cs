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
    /// (a CompactPojo, gzip), is listed by the save index.
    /// </summary>
    public class CompactSaveTests
    {
        [Fact]
        public void ASaveIsListedByTheIndex()
        {
            StorageManager.Instance.StorageImpl = new MemoryStorageManager();
            StorageManager.Instance.Init();

            var save = new CompactPojo
            {
                Name = CompactPersistenceManager.SAVE_PREFIX + "1000", Map = "game_start", Date = 1000,
                ActorsData = new byte[0], ItemsData = new byte[0], VariablesData = new byte[0]
            };
            using var stream = new MemoryStream();
            PersistenceManager.Serialize(stream, save);
            StorageManager.Instance.WriteBytes(save.Name, stream.ToArray());

            // the first manager finds the save file and writes the index; the next one reads that index back
            new CompactPersistenceManager();
            var listed = Assert.Single(new CompactPersistenceManager().ListPojoByDate());
            Assert.Equal("game_start", listed.Map);
        }
    }
}
