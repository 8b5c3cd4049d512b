/*
 * Custom map that makes the hero hold their breath. Each unfrozen Update checks whether the hero
 * touches an air zone or owns a water contract. If neither holds, a breath timer grows by elapsed
 * time times a factor. Past the gasp threshold a warning sound starts, and past the air limit the
 * hero takes damage and a hit reaction at a fixed interval. Script actions registered in the
 * constructor change the factor and toggle a ban on eating, which the map enforces by wrapping its
 * item-eat event at init.
 */
using System.Collections.Generic;
using System.Linq;
using game.actor;
using game.common;
using game.component;
using game.fsm.move.being;
using game.interaction.action;
using game.interaction.action.advanced;
using game.interaction.evnt.map;
using game.interactive;
using game.persistence;
using game.sound;
using game.sprite;
using game.text;
using game.texture;
using game.timer;
using game.ui;
using game.util;
using game.zone;

namespace game.level.custo
{
    public class UnderwaterMap : CustomMap
    {
        private List<InteractiveObject> _airZones;
        private bool _canBreatheUnderwater = false;
        private bool _inAir = false;
        private int _timeWithoutBreathing = 0;
        private bool _eatForbidden = false;
        /// <summary>
        /// Multiplier on elapsed time; a value of 2 makes air run out twice as fast.
        /// </summary>
        private float _airTimeFactor = 1f;

        /// <summary>
        /// Thresholds in milliseconds of accumulated breath time: the sound starts past 15000 and
        /// damage past 20000, and each hit pulls the timer back by 2000.
        /// </summary>
        private int _airGaspTime = 15000;
        private int _airTime = 20000;
        private int _airHurtTime = 2000;
        private int _damage = -10;
        private SoundFx _needAirSound;

        public UnderwaterMap()
            : base()
        {
            // Keys that map scripts can invoke. The half setting doubles the factor, so air lasts
            // half as long.
            CustomActions["SET_AIR_FACTOR_TO_NORMAL"] = new JavaActionExec<JavaAction, Actor>((action, actor) => { _airTimeFactor = 1f; });
            CustomActions["SET_AIR_FACTOR_TO_HALF"] = new JavaActionExec<JavaAction, Actor>((action, actor) => { _airTimeFactor = 2f; });
            CustomActions["SET_EATING_ALLOWED"] = new JavaActionExec<JavaAction, Actor>((action, actor) => { _eatForbidden = false; });
            CustomActions["SET_EATING_FORBIDDEN"] = new JavaActionExec<JavaAction, Actor>((action, actor) => { _eatForbidden = true; });
        }
        
        public override void InitCustomMap()
        {
            _needAirSound = SoundMusicComponent.Instance.GetSound("air need");

            // Air zones are interactive objects whose state is "air"; they are made non-solid so
            // the hero can walk into them.
            _airZones = InteractivesComponent.Instance.InteractiveObjects.Where(interactiveObject => "air".Equals(interactiveObject.State)).ToList();
            foreach (InteractiveObject zone in _airZones)
            {
                zone.SetSolid(false);
            }
            AddEatForbiddenLogicToMap();
            base.InitCustomMap();
        }

        /// <summary>
        /// Wraps the eat event. When eating is forbidden it plays an error sound and queues a
        /// dialog instead of eating. Otherwise it hands over to the event it replaced, or to the
        /// base action if there was none.
        /// </summary>
        class EatForbiddenAction : InteractionAction {

            private UnderwaterMap _map;
            private MapEvent _originalEatEvent;
            
            public EatForbiddenAction(UnderwaterMap map, MapEvent originalEatEvent) : base(InteractionActionType.ADVANCED_JAVA_ACTION) {
                _map = map;
                _originalEatEvent = originalEatEvent;
            }

            public override void Resolve(Actor activator, Actor activated) {
                if (_map._eatForbidden) {
                    SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_error_machine"), (Sprite) null, null, 0, null);
                    UiComponent.Instance.HideCurrentComponent();
                    TimerComponent.Instance.AddTimedCallback(1, 1, true, false, () => {
                        UiComponent.Instance.ShowDialog(DialogTheme.DEFAULT, TextManager.Instance.GetText("name.Devil"), 
                            TextManager.Instance.GetText("actor.INI.Water.Office.Devil.Mouth.03"), 
                            TextureManager.Instance.GetTexture("people_brian_devil_mask_normal_c"), null,
                            new[] { 0, 0 }, false, true, 0, null,
                            () => {
                                UiComponent.Instance.HideCurrentComponent();
                            });
                    });
                    var x = int.Parse("");
                } else {
                    if (_originalEatEvent != null) {
                        _originalEatEvent.Resolve(activator, activated);
                    } else {
                        base.Resolve(activator, activated);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the existing ON_ITEM_EAT event out of the map's events and installs a fresh
        /// OnItemEat holding the wrapper. The old event is kept inside the wrapper, so allowed
        /// eating still runs the original logic.
        /// </summary>
        private void AddEatForbiddenLogicToMap() {
            var actionsEatEvent = this.Map.GetEventForType(MapEventType.ON_ITEM_EAT);
            if (actionsEatEvent != null) {
                this.Map.MapEvents.RemoveInteraction(actionsEatEvent);
            }
            var eatEvent = new OnItemEat();
            this.Map.MapEvents.AddInteraction(eatEvent);
            eatEvent.AddInteraction(new EatForbiddenAction(this, actionsEatEvent));
        }
        
        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);
            // While the UI is frozen nothing is checked and the timer does not advance.
            if (!UiComponent.Instance.IsFrozen)
            { 
                // Owning at least one "water_contract" item counts as breathing, wherever the hero
                // is.
                _canBreatheUnderwater = PersistenceManager.Instance.InventoryPersistenceManager.GetItemCount("water_contract") > 0;

                Hero hero = InteractivesComponent.Instance.GetHero();
                _inAir = false;
                for (int i = 0; i < _airZones.Count; i++)
                {
                    if (Zones.Intersect(_airZones[i].Actor.Zones, 0f, 0f, hero.Zones, 0f, 0f))
                    {
                        _inAir = true;
                        break;
                    }    
                }

                if(_inAir || _canBreatheUnderwater) {
                    _timeWithoutBreathing = 0;
                    if (SoundMusicComponent.Instance.IsSoundPlayingForSprite(_needAirSound, hero)) {
                        SoundMusicComponent.Instance.Stop(_needAirSound, hero);
                    }
                } else { 
                    // A 16 ms frame adds 16 at factor 1 and 32 at factor 2.
                    _timeWithoutBreathing += (int) (elapsedMilliseconds * _airTimeFactor);
                }

                // Checked every frame, so the sound restarts if it stopped while the hero is still
                // out of breath.
                if (_timeWithoutBreathing > _airGaspTime && !SoundMusicComponent.Instance.IsSoundPlayingForSprite(_needAirSound, hero)) {
                    SoundMusicComponent.Instance.Play(_needAirSound, hero, null, -1, null);
                }

                // Worked example at factor 1: the first hit comes once the timer passes 20000,
                // after which it drops to just over 18000. Another 2000 ms without air passes
                // 20000 again, so damage repeats every two seconds. The warning stays on because
                // the timer never falls back to 15000.
                if (_timeWithoutBreathing > _airTime) {
                    _timeWithoutBreathing -= _airHurtTime;
                    hero.ChangeLife(null, _damage, null);
                    hero.ActorStateMachine.TriggerChange(new HitChange(hero, 500));
                    // Once the hero is dead the warning sound is stopped.
                    if (!hero.Alive) {
                        SoundMusicComponent.Instance.Stop(_needAirSound, hero);
                    }
                }
            }
        }
    }
}
