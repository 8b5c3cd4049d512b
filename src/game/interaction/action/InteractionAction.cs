/*
 * Turns action names from interaction data into fresh action objects, and gives every action a way
 * to find the map, macro or actor it sits under. GetAction(string) upper-cases the name and parses
 * it into InteractionActionType. GetAction(type) then maps each enum value to a new instance of
 * its concrete class, or returns null when no case matches. Each concrete action passes its own
 * enum value to the constructor, and that value also becomes the container name. At run time an
 * action climbs its ParentContainer chain through GetFirstParentInstanceOf, which backs ParentMap,
 * ParentMacro and ParentActor. These properties only give results once the action is attached
 * under a container.
 */
using System;
using game.actor;
using game.interaction.action.actor;
using game.interaction.action.advanced;
using game.interaction.action.behaviour;
using game.interaction.action.being;
using game.interaction.action.camera;
using game.interaction.action.container;
using game.interaction.action.effect;
using game.interaction.action.general;
using game.interaction.action.grid;
using game.interaction.action.hero;
using game.interaction.action.item;
using game.interaction.action.light;
using game.interaction.action.media;
using game.interaction.action.output;
using game.interaction.action.quest;
using game.interaction.action.vector;
using game.level;
using game.logger;
using game.xml;

namespace game.interaction.action
{
	/// <summary>
	/// Base class for every action. Type is fixed at construction, and the parent lookups below
	/// only read ParentContainer and never change it.
	/// </summary>
	public class InteractionAction : InteractionContainer
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(InteractionAction));
		//////////////////////////////////////////////////////////////////
		/////////////////////// STATIC METHODS ///////////////////////////
		//////////////////////////////////////////////////////////////////

		public static InteractionAction GetAction(string tileEvent)
		{
			// A null, empty or whitespace-only name returns null without trying a parse, so
			// callers must treat null as meaning no action.
			if (string.IsNullOrWhiteSpace(tileEvent))
			{
				return null;
			}
			// Enum.TryParse is case-sensitive by default, so upper-casing first lets
			// "output_dialog" and "Output_Dialog" both resolve to OUTPUT_DIALOG; an unknown name
			// such as "OUTPUT_FOO" returns null. TryParse also accepts a numeric string, which
			// becomes the enum value with that number even when no name is defined for it.
			if (!Enum.TryParse(tileEvent.ToUpperInvariant(), out InteractionActionType type))
			{
				return null;
			}

			// Delegates to the enum overload, which can still return null for a parsed value that
			// has no case.
			return GetAction(type);
		}

		public static InteractionAction GetAction(InteractionActionType type)
		{
            // Each case constructs a new instance, so no two tiles or events share one action's
            // fields. The returned object holds only constructor defaults until
            // ImportFromXmlAttributes fills its attributes.
            switch (type)
            {
                // The vector cases build the movement actions in this namespace: a push toward or
                // away from another object, a push along a walk direction, and clearing all
                // pushes.
                case InteractionActionType.VECTOR_ACTOR:
                    return new VectorActor();
                case InteractionActionType.VECTOR_DIRECTION:
                    return new VectorDirection();
                case InteractionActionType.VECTOR_STOP:
                    return new VectorStop();
                // The quest classes carry only their type; they declare no fields and no Resolve
                // of their own.
                case InteractionActionType.QUEST_ADD:
                    return new QuestAdd();
                case InteractionActionType.QUEST_ADVANCE:
                    return new QuestAdvance();
                case InteractionActionType.QUEST_FINISH:
                    return new QuestFinish();
                // A PromptChoice gets its PersistenceId only through PromptAction.AddInteraction,
                // so one built here keeps a null id until a prompt adopts it.
                case InteractionActionType.OUTPUT_DIALOG:
                    return new DialogAction();
                case InteractionActionType.OUTPUT_LOG:
                    return new LogAction();
                case InteractionActionType.OUTPUT_PROMPT:
                    return new PromptAction();
                case InteractionActionType.OUTPUT_CHOICE:
                    return new PromptChoice();
                case InteractionActionType.OUTPUT_SUBTITLE:
                    return new SubtitleAction();
                case InteractionActionType.OUTPUT_TOAST:
                    return new ToastAction();
                case InteractionActionType.MEDIA_CAN_PLAY_ALL:
                    return new CanPlayAll();
                case InteractionActionType.MEDIA_PLAY_AMBIENT:
                    return new PlayAmbient();
                case InteractionActionType.MEDIA_PLAY_CUTSCENE:
                    return new PlayCutscene();
                case InteractionActionType.MEDIA_PLAY_MUSIC:
                    return new PlayMusic();
                case InteractionActionType.MEDIA_PLAY_MUSIC_CHAIN:
                    return new PlayMusicChain();
                case InteractionActionType.MEDIA_PLAY_SOUND:
                    return new PlaySound();
                case InteractionActionType.MEDIA_PREVENT_SOUND:
                    return new PreventSound();
                // Enum names and class names do not always match word for word
                // (MEDIA_SET_SOUND_CAMERA_POSITION builds SetSoundCameraHeight), so trace a case
                // by its enum value rather than by guessing the class name.
                case InteractionActionType.MEDIA_SET_SOUND_CAMERA_POSITION:
                    return new SetSoundCameraHeight();
                case InteractionActionType.MEDIA_STOP_ALL:
                    return new StopAll();
                case InteractionActionType.MEDIA_STOP_MUSIC:
                    return new StopMusic();
                case InteractionActionType.MEDIA_VIDEO_UNLOCK:
                    return new VideoUnlock();
                case InteractionActionType.LIGHT_CHANGE_COLOR:
                    return new LightChangeColor();
                case InteractionActionType.LIGHT_CHANGE_POSITION:
                    return new LightChangePosition();
                case InteractionActionType.LIGHT_CHANGE_STATE:
                    return new LightChangeState();
                case InteractionActionType.LIGHT_FX_CHANGE_STATE:
                    return new LightFxChangeState();
                case InteractionActionType.LIGHT_GLOBAL_CHANGE_COLOR:
                    return new LightGlobalChangeColor();
                case InteractionActionType.LIGHT_PUT_GLOWSTICK:
                    return new LightPutGlowstick();
                case InteractionActionType.ITEM_ADD_CONTAINER:
                    return new ItemAddContainer();
                case InteractionActionType.ITEM_ADD_INVENTORY:
                    return new ItemAddInventory();
                case InteractionActionType.ITEM_EQUIP:
                    return new ItemEquip();
                case InteractionActionType.ITEM_REMOVE_CONTAINER:
                    return new ItemRemoveContainer();
                case InteractionActionType.ITEM_REMOVE_INVENTORY:
                    return new ItemRemoveInventory();
                case InteractionActionType.ITEM_UNEQUIP:
                    return new ItemUnequip();
                case InteractionActionType.ITEM_USE:
                    return new ItemUse();
                // Here too the class name differs from the enum: HERO_CHANGE_RUN_SOUND builds
                // HeroChangeSprintSound.
                case InteractionActionType.HERO_CHANGE_RUN_SOUND:
                    return new HeroChangeSprintSound();
                case InteractionActionType.HERO_CHANGE_TYPE:
                    return new HeroChangeType();
                case InteractionActionType.HERO_PREVENT_EQUIP:
                    return new HeroPreventEquip();
                case InteractionActionType.HERO_STATE_CROUCH:
                    return new HeroStateCrouch();
                case InteractionActionType.HERO_STATE_RUN:
                    return new HeroStateRun();
                case InteractionActionType.HERO_STATE_SWIM:
                    return new HeroStateSwim();
                case InteractionActionType.GRID_CHANGE_DRAW_ORDER:
                    return new GridChangeDrawOrder();
                case InteractionActionType.GRID_CHANGE_ENABLED:
                    return new GridChangeEnabled();
                case InteractionActionType.GRID_CHANGE_VISIBILITY:
                    return new GridChangeVisibility();
                // Several general cases put the verb first in the class name (BlockUi, ChangeMap,
                // SendStat, UnlockAchievement), so the enum and class names read in a different
                // order.
                case InteractionActionType.GENERAL_UI_BLOCK:
                    return new BlockUi();
                case InteractionActionType.GENERAL_MAP_CHANGE:
                    return new ChangeMap();
                case InteractionActionType.GENERAL_VARIABLE_INCREMENT:
                    return new IncrementVariable();
                case InteractionActionType.GENERAL_DISPLAY_HUD:
                    return new DisplayHud();
                case InteractionActionType.GENERAL_FREEZE_GAME_ALL:
                    return new FreezeGameAll();
                case InteractionActionType.GENERAL_FREEZE_GAME_PARTIAL:
                    return new FreezeGamePartial();
                case InteractionActionType.GENERAL_FREEZE_GAME_UNFREEZE:
                    return new FreezeGameUnfreeze();
                case InteractionActionType.GENERAL_FREEZE_INPUT:
                    return new FreezeInput();
                // GENERAL_RUMBLE_GAMEPAD builds GamepadRumble and GENERAL_GROUP_ENABLE builds
                // GroupChangeEnabled; the same reordering applies.
                case InteractionActionType.GENERAL_RUMBLE_GAMEPAD:
                    return new GamepadRumble();
                case InteractionActionType.GENERAL_GROUP_ENABLE:
                    return new GroupChangeEnabled();
                case InteractionActionType.GENERAL_HIDE_ICONS:
                    return new HideIcons();
                case InteractionActionType.GENERAL_LOOP:
                    return new Loop();
                case InteractionActionType.GENERAL_STAT:
                    return new SendStat();
                case InteractionActionType.GENERAL_VARIABLE_SET:
                    return new SetVariable();
                case InteractionActionType.GENERAL_ACHIEVEMENT:
                    return new UnlockAchievement();
                case InteractionActionType.GENERAL_WAIT:
                    return new Wait();
                // Each effect value maps to one class per visual effect. A new effect needs both
                // an enum value and a case here, or this method returns null for it.
                case InteractionActionType.EFFECT_BLACK_AND_WHITE:
                    return new BlackAndWhite();
                case InteractionActionType.EFFECT_BLACK_AND_WHITE_AND_RED:
                    return new BlackAndWhiteAndRed();
                case InteractionActionType.EFFECT_BLUR:
                    return new Blur();
                case InteractionActionType.EFFECT_BLUR_STRONG:
                    return new BlurStrong();
                case InteractionActionType.EFFECT_CRT:
                    return new Crt();
                case InteractionActionType.EFFECT_DRUNK:
                    return new Drunk();
                case InteractionActionType.EFFECT_FADED_EDGE:
                    return new FadedEdge();
                case InteractionActionType.EFFECT_GLITCH_CHROMATIC:
                    return new GlitchChromatic();
                case InteractionActionType.EFFECT_HEAT:
                    return new Heat();
                case InteractionActionType.EFFECT_MASK_FADE:
                    return new MaskFade();
                case InteractionActionType.EFFECT_SCAN_LINES:
                    return new ScanLines();
                case InteractionActionType.EFFECT_SEPIA:
                    return new Sepia();
                case InteractionActionType.EFFECT_SHAKE:
                    return new Shake();
                case InteractionActionType.EFFECT_SHAKE_UI:
                    return new ShakeUi();
                case InteractionActionType.EFFECT_WATER:
                    return new Water();
                case InteractionActionType.CONTAINER_CHANGE_LOCK:
                    return new ContainerChangeLock();
                case InteractionActionType.CONTAINER_TAKE_EVERYTHING:
                    return new ContainerTakeEverything();
                case InteractionActionType.CAMERA_BOUNDARIES:
                    return new CameraBoundaries();
                case InteractionActionType.CAMERA_FOLLOW:
                    return new CameraFollow();
                case InteractionActionType.CAMERA_FREEZE:
                    return new CameraFreeze();
                case InteractionActionType.CAMERA_SETTINGS:
                    return new CameraSettings();
                case InteractionActionType.CAMERA_ZOOM:
                    return new CameraZoom();
                case InteractionActionType.BEING_CHANGE_WALK_SOUND:
                    return new BeingChangeWalkSound();
                case InteractionActionType.BEING_DAMAGE:
                    return new BeingDamage();
                case InteractionActionType.BEING_HEAL:
                    return new BeingHeal();
                case InteractionActionType.BEING_KILL:
                    return new BeingKill();
                case InteractionActionType.BEING_PACK_STATE_SET:
                    return new BeingPackStateSet();
                case InteractionActionType.BEING_SET_LIFE:
                    return new BeingSetLife();
                case InteractionActionType.BEHAVIOUR_CHANGE_MOOD:
                    return new BehaviourChangeMood();
                case InteractionActionType.BEHAVIOUR_CHANGE_SPEED:
                    return new BehaviourChangeSpeed();
                // BEHAVIOUR_CHANGE_TO_WALK_INPUT builds BehaviourChangeToInput, dropping the word
                // WALK from the class name.
                case InteractionActionType.BEHAVIOUR_CHANGE_TO_WALK_INPUT:
                    return new BehaviourChangeToInput();
                case InteractionActionType.BEHAVIOUR_CHANGE_TO_LOOK:
                    return new BehaviourChangeToLook();
                case InteractionActionType.BEHAVIOUR_CHANGE_TO_STILL:
                    return new BehaviourChangeToStill();
                case InteractionActionType.BEHAVIOUR_CHANGE_TO_WALK_AROUND:
                    return new BehaviourChangeToWalkAround();
                case InteractionActionType.BEHAVIOUR_CHANGE_TO_WALK_PATH:
                    return new BehaviourChangeToWalkPath();
                case InteractionActionType.BEHAVIOUR_CHANGE_TO_WALK_RANDOM:
                    return new BehaviourChangeToWalkRandom();
                case InteractionActionType.ADVANCED_GOTO_ACTION:
                    return new GotoAction();
                case InteractionActionType.ADVANCED_JAVA_ACTION:
                    return new JavaAction();
                // ADVANCED_GOTO_LABEL_ACTION builds LabelAction, not a goto class.
                case InteractionActionType.ADVANCED_GOTO_LABEL_ACTION:
                    return new LabelAction();
                case InteractionActionType.ADVANCED_MACRO_ACTION:
                    return new MacroAction();
                case InteractionActionType.ACTOR_ADD:
                    return new ActorAdd();
                case InteractionActionType.ACTOR_ANIMATE:
                    return new ActorAnimate();
                case InteractionActionType.ACTOR_CHANGE_ACTIVATE:
                    return new ActorChangeActivate();
                case InteractionActionType.ACTOR_CHANGE_COLOR:
                    return new ActorChangeColor();
                case InteractionActionType.ACTOR_CHANGE_ENABLED:
                    return new ActorChangeEnabled();
                case InteractionActionType.ACTOR_CHANGE_ICON:
                    return new ActorChangeIcon();
                // ACTOR_CHANGE_MOVABLE builds ActorChangeMovability.
                case InteractionActionType.ACTOR_CHANGE_MOVABLE:
                    return new ActorChangeMovability();
                case InteractionActionType.ACTOR_CHANGE_OFFSET:
                    return new ActorChangeOffset();
                case InteractionActionType.ACTOR_CHANGE_OPAQUE:
                    return new ActorChangeOpaque();
                case InteractionActionType.ACTOR_CHANGE_ORIENTATION:
                    return new ActorChangeOrientation();
                case InteractionActionType.ACTOR_CHANGE_PERMANENT:
                    return new ActorChangePermanent();
                case InteractionActionType.ACTOR_CHANGE_POSITION:
                    return new ActorChangePosition();
                case InteractionActionType.ACTOR_CHANGE_REVERSE:
                    return new ActorChangeReverse();
                case InteractionActionType.ACTOR_CHANGE_SNEAK:
                    return new ActorChangeSneak();
                case InteractionActionType.ACTOR_CHANGE_SOLID:
                    return new ActorChangeSolid();
                case InteractionActionType.ACTOR_CHANGE_STATE:
                    return new ActorChangeState();
                case InteractionActionType.ACTOR_CHANGE_TEXTURE:
                    return new ActorChangeTexture();
                case InteractionActionType.ACTOR_CHANGE_TEXTURE_FRAME:
                    return new ActorChangeTextureFrame();
                case InteractionActionType.ACTOR_CHANGE_VISIBILITY:
                    return new ActorChangeVisibility();
                case InteractionActionType.ACTOR_FX_CHANGE_STATE:
                    return new ActorFxChangeState();
                case InteractionActionType.ACTOR_INPUT_MOVE_ACTION:
                    return new ActorInputMoveAction();
                case InteractionActionType.ACTOR_PACK_ANIMATE:
                    return new ActorPackAnimate();
                case InteractionActionType.ACTOR_PACK_RESET:
                    return new ActorPackReset();
                case InteractionActionType.ACTOR_PACK_SET:
                    return new ActorPackSet();
                case InteractionActionType.ACTOR_PACK_TEXTURE:
                    return new ActorPackTexture();
                case InteractionActionType.ACTOR_REMOVE:
                    return new ActorRemove();
            }

            // Reached for any enum value without a case, including numeric values parsed from
            // strings. A new InteractionActionType needs a case above, or it can never be built
            // here.
            return null;
        }

        //////////////////////////////////////////////////////////////////
        ////////////////////// INSTANCE METHODS //////////////////////////
        //////////////////////////////////////////////////////////////////
        public readonly InteractionActionType Type;

        /// <summary>
        /// The enum name, for example "OUTPUT_DIALOG", is passed up as the container's name, while
        /// Type keeps the enum itself for comparisons.
        /// </summary>
        public InteractionAction(InteractionActionType type) : base(type.ToString())
        {
            Type = type;
        }

        /// <summary>
        /// The nearest Map at or above this action, or null when the chain ends without one.
        /// </summary>
        public Map ParentMap => GetFirstParentInstanceOf<Map>();

        /// <summary>
        /// The nearest InteractionMacro, found the same way; null when the action is not inside a
        /// macro.
        /// </summary>
        public InteractionMacro ParentMacro => GetFirstParentInstanceOf<InteractionMacro>();

        public Actor ParentActor
        {
            get
            {
                // The actor comes from the nearest InteractiveObject in the chain, so an action
                // nested several containers deep still reaches the object that owns it.
                game.interactive.InteractiveObject interactiveObject = GetFirstParentInstanceOf<game.interactive.InteractiveObject>();
                // Null when no InteractiveObject is above this action, or when that object has no
                // Actor.
                return interactiveObject?.Actor;
            }
        }

        /// <summary>
        /// Walks from this container up through ParentContainer and returns the first one that is a
        /// T. It checks this object itself first, so calling it with T = InteractionAction returns
        /// this.
        /// </summary>
        public T GetFirstParentInstanceOf<T>() where T : InteractionContainer
        {
            T outInstance = default;
            InteractionContainer current = this;
            // The loop ends when a match is stored. Its other exits are the explicit return at the
            // root and the break from the catch.
            while (outInstance == null)
            {
                try
                {
                    if (current is T instance)
                    {
                        outInstance = instance;
                    }
                    else if (current.ParentContainer != null)
                    {
                        current = current.ParentContainer;
                    }
                    else
                    {
                        // The top of the chain was reached without a match.
                        return default(T);
                    }
                }
                catch (Exception)
                {
                    // Any exception while climbing stops the search. outInstance is still default
                    // at this point, because a match would already have ended the loop, so the
                    // method returns null.
                    break;
                }
            }

            return outInstance;
        }

        public override string ToString()
        {
            // Produces "ACTION - " followed by whatever InfoForLogs gives for this container.
            return $"ACTION - {InfoForLogs}";
        }
    }
}
