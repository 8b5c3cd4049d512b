using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using game.action;
using game.actor;
using game.component;
using game.input;
using game.item.health;
using game.item.action;
using game.item.equip;
using game.level;
using game.light;
using game.persistence;
using game.ui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    /// <summary>Play as the user plays it: the start and in-game menus, and the first level, where the hero activates what is in front of him.</summary>
    [Collection("game")]
    public class PlayTests
    {
        private readonly GameFixture _game;

        public PlayTests(GameFixture game) => _game = game;

        private static IInventoryPersistenceManager Inventory => PersistenceManager.Instance.InventoryPersistenceManager;

        /// <summary>A new game's state (unless told not to), then the level with the hero on tile (x, y).</summary>
        private void Load(string level, int x, int y, bool reset = true) => _game.LoadLevel(level, x, y, () =>
        {
            if (reset)
            {
                // as a restore prepares: a new hero, no items, no variables, no actor records
                InteractivesComponent.Instance.Reset();
                PersistenceManager.Instance.ResetCurrentState();
                LevelComponent.Instance.ResetCurrentMap();
            }
        });

        private void Activate(string id) => _game.Run(() =>
        {
            InteractivesComponent.Instance.GetHero().ActivateObject(InteractivesComponent.Instance.GetInteractiveObject(id));
            return 0;
        });

        /// <summary>In the game loop, a key pressed and released as KeyboardManager hands it to its listeners (the input component, the screen shown); false, to press until.</summary>
        private static bool Press(Keys key)
        {
            var listeners = Listeners();
            var pressed = new KeyEvent { Key = key, Pressed = true };
            listeners.ForEach(l => l.KeyPressed(pressed));
            var released = new KeyEvent { Key = key, Released = true };
            listeners.ForEach(l => l.KeyReleased(released));
            return false;
        }

        private static List<IKeyListener> Listeners() => ((List<IKeyListener>)typeof(KeyboardManager)
            .GetField("_listeners", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(KeyboardManager.Instance)).ToList();

        private static bool Shown<T>() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(T));

        /// <summary>A direction key held: the walk action the input component sends the hero each frame.</summary>
        private sealed class Hold : GameComponent
        {
            private readonly GameAction _walk;
            public Hold(Microsoft.Xna.Framework.Game game, GameAction walk) : base(game) => _walk = walk;
            public override void Update(GameTime gameTime) => InteractivesComponent.Instance.GetHero().ReceiveAction(_walk);
        }

        private void Walk(GameAction walk, Func<bool> until)
        {
            var hold = _game.Run(() => { var h = new Hold(_game.Game, walk); _game.Game.Components.Add(h); return h; });
            try { Assert.True(_game.WaitFor(until, 10000)); }
            finally { _game.Run(() => _game.Game.Components.Remove(hold)); }
        }

        /// <summary>The hero walks up (y grows upwards) from tile (x, y) of the level (the first one unless told) until he reaches id, then presses the activate key.</summary>
        private void ReachAndActivate(int x, int y, string id, string level = "game_start")
        {
            Load(level, x, y);
            Walk(GameAction.WalkUpAction, () => InteractivesComponent.Instance.GetHero().ActivableInteractiveObject?.Id == id);
            _game.Run(() => Press(Keys.E));
        }

        [Fact]
        public void NewGameFromTheStartMenuReachesTheFirstLevel()
        {
            _game.Run(() => { UiComponent.Instance.QuitGame(); return 0; });
            Assert.True(_game.WaitFor(() => Shown<StartMenu>() && Listeners().OfType<UiItem>().Any(), 10000), "the start menu listens");
            // the first row is Continue when there are saves, New otherwise
            _game.Run(() => PersistenceManager.Instance.ListPojoByDate().Count > 0 && Press(Keys.Down));
            _game.Run(() => Press(Keys.Enter));
            Assert.True(_game.WaitFor(() => Shown<WarningSaveScreen>(), 15000));
            Assert.True(_game.WaitFor(() => !Shown<WarningSaveScreen>() || Press(Keys.Enter), 5000));

            Assert.True(_game.WaitFor(() => LevelComponent.Instance.CurrentMap?.Name == "game_start" && InteractivesComponent.Instance.Enabled, 20000));
            Assert.Equal((10, 10), _game.Run(() => (InteractivesComponent.Instance.GetHero().TileX, InteractivesComponent.Instance.GetHero().TileY)));
        }

        [Fact]
        public void TheInGameMenuQuitsToTheStartMenu()
        {
            Load("game_start", 10, 10);
            var playing = _game.Run(() => Listeners().Count);
            // Escape again only until the menu is on its way (once shown, Escape closes it), then wait for it to listen
            Assert.True(_game.WaitFor(() => UiComponent.Instance.NextUiItem is InGameMenu || Press(Keys.Escape), 10000));
            Assert.True(_game.WaitFor(() => Shown<InGameMenu>() && Listeners().Count > playing, 10000));
            // up from Resume goes round to Back, Exit, then the start menu
            _game.Run(() => Press(Keys.Up));
            _game.Run(() => Press(Keys.Up));
            _game.Run(() => Press(Keys.Up));
            _game.Run(() => Press(Keys.Enter));

            Assert.True(_game.WaitFor(() => Shown<StartMenu>() && LevelComponent.Instance.CurrentMap == null, 10000));
        }

        [Fact]
        public void UpAsTheFirstKeyOnTheKeyBindingScreenGoesRoundToDone()
        {
            _game.Run(() => { UiComponent.Instance.QuitGame(); return 0; });
            Assert.True(_game.WaitFor(() => Shown<StartMenu>(), 10000));
            var screen = _game.Run(() => UiComponent.Instance.ShowBindKeyScreen());
            Assert.True(_game.WaitFor(() => Shown<BindKeyScreen>() && screen.Inputable, 10000));
            _game.Run(() => Press(Keys.Up));
            _game.Run(() => Press(Keys.Enter));

            Assert.True(_game.WaitFor(() => !Shown<BindKeyScreen>(), 10000));
            _game.Run(() => { UiComponent.Instance.QuitGame(); return 0; });
            Assert.True(_game.WaitFor(() => Shown<StartMenu>(), 10000));
        }

        [Fact]
        public void TheNurseTalksThenTakesTheChosenAnswer()
        {
            ReachAndActivate(14, 8, "nurse");
            Assert.True(_game.WaitFor(() => Shown<Dialog>(), 10000));
            Assert.True(_game.WaitFor(() => Shown<Prompt>() || Press(Keys.Enter), 10000));
            Assert.True(_game.WaitFor(() => !Shown<Prompt>() || Press(Keys.Enter), 10000));

            Assert.True(_game.Run(() => PersistenceManager.Instance.VariablePersistenceManager
                .IsVarHasValue("prompt_choice_game_start_nurse_actor.nurse.02_actor.nurse.choice.yes", "true")));
        }

        [Fact]
        public void TheHeroPushesTheBox()
        {
            Load("game_start", 5, 6);
            var box = _game.Run(() => InteractivesComponent.Instance.GetInteractiveObject("box").Actor);
            var x = _game.Run(() => box.X);

            Walk(GameAction.WalkRightAction, () => box.X >= x + 8);
        }

        [Fact]
        public void TheDoorLeadsToTheSecondRoom()
        {
            ReachAndActivate(10, 11, "door_room_two");

            Assert.True(_game.WaitFor(() => LevelComponent.Instance.CurrentMap?.Name == "room_two" && InteractivesComponent.Instance.Enabled, 20000));
            Assert.Equal((5, 7), _game.Run(() => (InteractivesComponent.Instance.GetHero().TileX, InteractivesComponent.Instance.GetHero().TileY)));
        }

        [Fact]
        public void TheBathroomDoorInTheTopWallLeadsBackToTheElevator()
        {
            // where the elevator brings the hero, below the door
            ReachAndActivate(8, 8, "door_elevator", "05_Office_Bathroom");

            Assert.True(_game.WaitFor(() => LevelComponent.Instance.CurrentMap?.Name == "elevator" && InteractivesComponent.Instance.Enabled, 20000));
        }

        [Fact]
        public void TheCabinetIsEmptiedIntoTheInventory()
        {
            Load("game_start", 5, 11);
            Activate("cabinet");
            Activate("cabinet");

            Assert.Equal((3, 1, 2), _game.Run(() => (Inventory.GetItemCount("glowstick"), Inventory.GetItemCount("lantern"), Inventory.GetItemCount("candy"))));
        }

        [Fact]
        public void EquippingAFlashlightLightsIt()
        {
            Load("game_start", 5, 11);
            Activate("cabinet");
            _game.Run(() => { InteractivesComponent.Instance.GetHero().ChangeEquipItem((EquipItem)Inventory.GetItem("flashlight1")); return 0; });

            Assert.True(_game.WaitFor(() => InteractivesComponent.Instance.GetHero().Lights.OfType<FlashlightLight>().Any(l => l.On), 5000));
            _game.Run(() => { InteractivesComponent.Instance.GetHero().ChangeEquipItem((EquipItem)Inventory.GetItem("flashlight1")); return 0; });
            Assert.True(_game.WaitFor(() => !InteractivesComponent.Instance.GetHero().FlashlightEquipped, 5000));
        }

        [Fact]
        public void TheHerosDeathOpensTheDeathMenu()
        {
            Load("game_start", 17, 11);
            Activate("wire");

            Assert.True(_game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(DeathMenu)), 8000));
            _game.Run(() => { UiComponent.Instance.HideCurrentComponent(); InputComponent.Instance.FreezeInput(0); return 0; });
            Load("game_start", 5, 11);
        }

        [Fact]
        public void ASaveRestoresTheLevelTheHerosPlaceTheItemsAndTheVariables()
        {
            Load("game_start", 8, 9);
            Activate("cabinet");
            var name = _game.Run(() =>
            {
                PersistenceManager.Instance.VariablePersistenceManager.SetVariable("play_test", "saved");
                PersistenceManager.Instance.SaveState();
                return PersistenceManager.Instance.ListPojoByDate().Last().Name;
            });
            _game.Run(() =>
            {
                Inventory.ChangeItem("candy", -2);
                PersistenceManager.Instance.VariablePersistenceManager.SetVariable("play_test", "changed");
                return 0;
            });
            Load("room_two", 5, 7, false);

            _game.Run(() => { PersistenceManager.Instance.RestoreState(name); return 0; });
            Assert.True(_game.WaitFor(() => LevelComponent.Instance.CurrentMap?.Name == "game_start" && InteractivesComponent.Instance.Enabled, 20000));
            _game.Run(() => { UiComponent.Instance.UnfreezeGame(); return 0; });
            var (tile, candy, saved) = _game.Run(() =>
            {
                var hero = InteractivesComponent.Instance.GetHero();
                return ((hero.TileX, hero.TileY), Inventory.GetItemCount("candy"),
                    PersistenceManager.Instance.VariablePersistenceManager.IsVarHasValue("play_test", "saved"));
            });
            _game.Run(() => { PersistenceManager.Instance.DeleteState(name); return 0; });
            Assert.Equal((8, 9), tile);
            Assert.Equal(2, candy);
            Assert.True(saved);
        }

        [Fact]
        public void ASavedVariableListMayStartWithAVariableSetToNothing()
        {
            var records = new Records<string>();
            records["set_to_nothing"] = null;
            records["play_test"] = "saved";
            var stream = new System.IO.MemoryStream();
            records.Export(new BinarySerializer(stream));
            stream.Position = 0;
            var read = new Records<string>();
            read.Import(new BinaryDeserializer(stream));

            Assert.Equal("saved", read["play_test"]);
        }

        [Fact]
        public void ALevelThatFailsToLoadLeavesTheNextDoorWorking()
        {
            Load("game_start", 10, 10);
            _game.Run(() => { LevelComponent.Instance.LoadLevel("no_such_level", 1, 1, 0, 0, false, false); return 0; });
            _game.Run(() => { LevelComponent.Instance.ChangeLevelOnNextUpdate("room_two", 5, 7, 0, 0, false, false); return 0; });

            Assert.True(_game.WaitFor(() => LevelComponent.Instance.CurrentMap?.Name == "room_two" && InputComponent.Instance.Enabled, 20000));
        }

        [Fact]
        public void AnItemTheGameDoesNotKnowIsNotAdded()
        {
            Load("game_start", 10, 10);
            Assert.Null(_game.Run(() => Inventory.ChangeItem("no_such_item", 1)));
        }

        [Fact]
        public void AHealthItemEatenRestoresLifeAndIsUsedUp()
        {
            Load("game_start", 5, 11);
            var (life, restore, left) = _game.Run(() =>
            {
                var hero = InteractivesComponent.Instance.GetHero();
                hero.Health = 50;
                var water = (HealthItem)Inventory.ChangeItem("water", 2);
                new HealthItemAction(water).ExecuteAction();
                var result = (hero.Health, water.HealthRestore, Inventory.GetItemCount("water"));
                hero.Health = 100;
                return result;
            });

            Assert.True(restore > 0);
            Assert.Equal(50 + restore, life);
            Assert.Equal(1, left);
        }

        [Fact]
        public void TheHeroSwimsOnceInThePoolPicksUpHisGlowstickThereAndWalksOut()
        {
            Load("game_start", 15, 6);
            var hero = _game.Run(() => InteractivesComponent.Instance.GetHero());
            _game.Run(() => { hero.ChangeEquipItem((EquipItem)Inventory.ChangeItem("glowstick", 1)); return 0; });
            _game.WaitFor(() => hero.GlowstickLight != null, 5000);

            // walked in, he swims on each row down to the middle of the water (the last steps may carry him a little further)
            var swum = new HashSet<int>();
            Walk(GameAction.WalkDownAction, () =>
            {
                if (hero.Swimming) swum.Add(hero.TileY);
                return hero.TileY == 3;
            });
            Assert.Subset(swum, new HashSet<int> { 3, 4 });
            Assert.True(_game.Run(() => hero.Swimming));

            _game.Run(() => { hero.PutGlowstickOnTheFloor(); return 0; });
            Assert.True(_game.WaitFor(() => Inventory.GetItemCount("glowstick") == 0 && hero.Swimming, 5000), "the glowstick is put down");
            Assert.True(_game.WaitFor(() => Inventory.GetItemCount("glowstick") == 1 || Press(Keys.E), 5000), "the glowstick is picked up");
            Assert.True(_game.WaitFor(() => hero.Swimming, 5000), "he swims on once it is picked up");
            Assert.False(_game.Run(() => InteractivesComponent.Instance.InteractiveObjects.Any(o => o.Enabled && o.Id.StartsWith("glowstick"))), "none is left on the floor");

            Walk(GameAction.WalkLeftAction, () => !hero.Swimming);
            Assert.True(_game.Run(() => hero.TileX) < 13, "swimming ends on land");
        }
    }
}
