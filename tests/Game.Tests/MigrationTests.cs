using System.IO;
using System.Linq;
using System.Text;
using game;
using game.persistence;
using game.persistence.compact;
using game.persistence.pojo;
using game.storage;
using game.video;
using Xunit;

namespace Game.Tests
{
    [Collection("Storage")]
    public class MigrationTests
    {
        // The export of the maker's exporter: XML, XOR with the key MigrationSaves names, base64.
        static string ExportDat(string xml)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            string key = "EXPORT_KEY_PLACEHOLDER";
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)(bytes[i] ^ key[i % key.Length]);
            }
            return System.Convert.ToBase64String(bytes);
        }

        static T Read<T>(byte[] data) where T : ISerializable, new()
        {
            using var stream = new MemoryStream(data);
            return PersistenceManager.Deserialize<T>(stream);
        }

        [Fact]
        public void ForcedMigrationImportsExportDatIntoCompactSavesAndWatchedVideos()
        {
            StorageManager.Instance.StorageImpl = new MemoryStorageManager();
            StorageManager.Instance.Init();
            File.WriteAllText("export.dat", ExportDat(string.Join("\n",
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>",
                "<root>",
                "<state name=\"STATE_1500000000000\" story_id=\"story_main\" date=\"1500000000000\" map=\"Map_01\" game_id=\"g1\" time_played=\"12345\">",
                "<state_map name=\"Map_01\" global_light_on=\"true\" camera_boundaries_right=\"10\">",
                "<music_1 name=\"music_a\" channel=\"c1\" volume=\"0.5\" loop=\"true\"/>",
                "</state_map>",
                "<var name=\"door_open\" value=\"true\"/>",
                "<item name=\"flashlight\" quantity=\"2\"/>",
                "<actors_map name=\"Map_01\">",
                "<actor type=\"BeingPojo\" id=\"ghost\" health=\"5\" alive=\"true\" tile_x=\"4\">",
                "<behaviour mood_type=\"ANGRY\" sight_type=\"NORMAL\" speed_type=\"FAST\">",
                "<walk type=\"WalkRandomPojo\" walk_area=\"3\" walk_time=\"1\" wait_time=\"2\"/>",
                "</behaviour>",
                "</actor>",
                "</actors_map>",
                "</state>",
                "<videos>",
                "<video id=\"intro_video\"/>",
                "</videos>",
                "</root>")));
            try
            {
                Assert.True(new MigrationSaves().CheckMigration(true));
            }
            finally
            {
                File.Delete("export.dat");
            }

            var save = Read<CompactPojo>(StorageManager.Instance.ReadBytes(CompactPersistenceManager.SAVE_PREFIX + "1500000000000"));
            Assert.Equal("story_main", save.StoryId);
            Assert.Equal("Map_01", save.Map);
            Assert.Equal(12345, save.TimePlayed);
            Assert.Equal(10, save.MapPojo.CameraBoundariesRight);
            Assert.Equal("music_a", save.MapPojo.MusicPojo1.Name);
            Assert.Equal("true", Read<Records<string>>(save.VariablesData)["door_open"]);
            Assert.Equal(2, Read<Records<ItemPojo>>(save.ItemsData)["flashlight"].Quantity);

            var ghost = (BeingPojo)Read<Records<ActorPojos>>(save.ActorsData)["Map_01"].Single();
            Assert.Equal("ghost", ghost.Id);
            Assert.Equal(5, ghost.Health);
            Assert.Equal(4, ghost.TileX);
            Assert.Equal("ANGRY", ghost.Behaviour.MoodType);
            Assert.Equal(3, Assert.IsType<WalkRandomPojo>(ghost.Behaviour.WalkPojo).WalkArea);

            Assert.Contains("intro_video", Read<ListStringSerializable>(StorageManager.Instance.ReadBytes(CutsceneComponent.Instance.GetRecordManagerPath())).Data);
        }

        [Fact]
        public void ExportDatWithAnotherKeyIsRefused()
        {
            StorageManager.Instance.StorageImpl = new MemoryStorageManager();
            StorageManager.Instance.Init();
            File.WriteAllText("export.dat", System.Convert.ToBase64String(Encoding.UTF8.GetBytes("<root>\n<state name=\"STATE_1\">\n</state>\n</root>")));
            try
            {
                Assert.False(new MigrationSaves().CheckMigration(true));
            }
            finally
            {
                File.Delete("export.dat");
            }
            Assert.Empty(StorageManager.Instance.ListFiles(""));
        }
    }
}
