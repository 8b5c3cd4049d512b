/*
 * Puts the hero into cocoon swimming mode for this map and turns every other witch_mumy_ sprite
 * into a standalone interactive that copies cocoon_01's settings. ExitCustomMap undoes the hero
 * changes.
 */
using System.Linq;
using game.actor;
using game.component;
using game.fsm.move.hero;
using game.interactive;
using game.interaction.behaviour;
using game.sprite;
using game.texture;
using game.tile;

namespace game.level.custo;

public class Map_02_Water_Cocoon : CustomMap
{
	public override void InitCustomMap()
	{
		// The base setup runs first, so the hero changes below come after it.
		base.InitCustomMap();
		InteractivesComponent.Instance.GetHero(true).TexturePackType = Hero.PACK_TYPE_COCOON;
		InteractivesComponent.Instance.GetHero(true).ActorStateMachine.TriggerTransition(HeroTransitions.SWIM_START);
		InteractivesComponent.Instance.GetHero(true).SpeedType = SpeedType.SLUGGISH;
		Being being = (Being)InteractivesComponent.Instance.GetInteractiveObject("cocoon_01").Actor;
		TileGrid peopleGrid = TileLayerComponent.Instance.GetTileLayer("default").PeopleGrid;
		// Collects people-grid sprites whose texture name starts with witch_mumy_, leaving out
		// cocoon_01 itself.
		System.Collections.Generic.List<Sprite> list = peopleGrid.SpriteList.Where((Sprite sprite) => sprite.Texture.Name.StartsWith("witch_mumy_")).ToList();
		list.Remove(being);
		int num = 0;
		// Each sprite is removed and replaced at the same tile by a new BeingDefault with a
		// matching InteractiveCharacter, so it behaves like cocoon_01.
		foreach (Sprite item in list)
		{
			TileLayerComponent.Instance.RemoveSprite(item);
			BeingDefault beingDefault = new BeingDefault("", item.TileX, item.TileY);
			TileLayerComponent.Instance.AddSprite(peopleGrid, beingDefault);
			beingDefault.Texture = item.Texture;
			InteractiveObject interactiveObject = new InteractiveCharacter(beingDefault);
			InteractivesComponent.Instance.AddInteractive(interactiveObject);
			interactiveObject.ParentContainer = being.InteractiveObject.ParentContainer;
			// Ids are numbered in list order: witch_mumy_0, witch_mumy_1, and so on.
			beingDefault.Id = (interactiveObject.Id = "witch_mumy_" + num++);
			interactiveObject.MovableMomentum = being.InteractiveObject.MovableMomentum;
			interactiveObject.MovableWeight = being.InteractiveObject.MovableWeight;
			interactiveObject.Visible = being.Visible;
			interactiveObject.Permanent = being.InteractiveObject.Permanent;
			interactiveObject.Opaque = being.InteractiveObject.Opaque;
			// Every copy starts in state done, whatever cocoon_01's state is.
			interactiveObject.State = "done";
			interactiveObject.Animated = being.InteractiveObject.Animated;
			beingDefault.Enabled = being.InteractiveObject.Enabled;
			interactiveObject.MoveEased = being.InteractiveObject.MoveEased;
			interactiveObject.SetSolid(new int[1] { being.InteractiveObject.Solid });
			beingDefault.Behaviour = being.Behaviour;
			beingDefault.Textures = TextureManager.Instance.GetAnimatedTextures(beingDefault.Texture.Name);
			beingDefault.Zones.Clear();
			// Each copy gets cloned zones from cocoon_01.
			beingDefault.Zones.AddRange(being.Zones.Clone());
		}
	}

	public override void ExitCustomMap()
	{
		// Reverses the three hero changes made in InitCustomMap.
		InteractivesComponent.Instance.GetHero(true).TexturePackType = Hero.PACK_TYPE_NORMAL;
		InteractivesComponent.Instance.GetHero(true).ActorStateMachine.TriggerTransition(HeroTransitions.SWIM_STOP);
		InteractivesComponent.Instance.GetHero(true).SpeedType = SpeedType.NORMAL;
		base.ExitCustomMap();
	}
}
