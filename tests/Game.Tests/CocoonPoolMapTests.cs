using System.Linq;
using game.actor;
using game.component;
using game.interactive;
using game.level.custo;
using game.ui;
using Xunit;

namespace Game.Tests
{
    /// <summary>The cocoon and the pool maps, each in its level loaded as a door loads it.</summary>
    [Collection("game")]
    public class CocoonPoolMapTests
    {
        private readonly GameFixture _game;

        public CocoonPoolMapTests(GameFixture game) => _game = game;

        [Fact]
        public void TheCocoonHeroSwimsAmongMummiesThatBehaveLikeTheFirstOne()
        {
            _game.Load<Map_02_Water_Cocoon>("02_Water_Cocoon", 5, 5);
            var (type, mummies, sameBehaviour) = _game.Run(() =>
            {
                var cocoon = (Being)InteractivesComponent.Instance.GetInteractiveObject("cocoon_01").Actor;
                var sprites = TileLayerComponent.Instance.GetTileLayer("default").PeopleGrid.SpriteList.Where(s => s.Texture.Name.StartsWith("witch_mumy_")).ToList();
                return (InteractivesComponent.Instance.GetHero(true).TexturePackType, sprites.OfType<BeingDefault>().Count(),
                    sprites.All(s => ((Being)s).Behaviour == cocoon.Behaviour && InteractivesComponent.Instance.InteractiveObjects.Any(i => i.Actor == s)));
            });
            Assert.Equal(Hero.PACK_TYPE_COCOON, type);
            Assert.Equal(4, mummies);
            Assert.True(sameBehaviour);

            _game.Load<Map_game_start>("game_start", 10, 12);
            Assert.Equal(Hero.PACK_TYPE_NORMAL, _game.Run(() => InteractivesComponent.Instance.GetHero(true).TexturePackType));
            Assert.StartsWith("hero_normal_", _game.Run(() => InteractivesComponent.Instance.GetHero(true).TexturePack.Id));
        }

        [Fact]
        public void ThePoolMakesTheHeroSolidAgain()
        {
            var map = _game.Load<Map_05_Sintranet_Pool>("05_Sintranet_Pool", 6, 7);
            var solid = _game.Run(() =>
            {
                var hero = InteractivesComponent.Instance.GetHero(true);
                hero.InteractiveObject.SetSolid(false);
                map.Update(16);
                return hero.InteractiveObject.Solid;
            });
            Assert.Equal(InteractiveObject.SolidTrue, solid);
        }
    }
}
