/*
 * Holds a being's behaviour settings (mood, sight, speed and a walk strategy) as an Interaction
 * whose Resolve does nothing. The constructor sets defaults: a still walk, FRIEND mood, MEDIUM
 * sight and NORMAL speed. GetBehaviour replaces the walk with one built for a WalkType.
 * ImportFromXmlAttributes then overrides the settings from XML attributes and hands the same node
 * to the walk.
 */
using System;
using game.actor;
using game.xml;
namespace game.interaction.behaviour
{
	public class Behaviour : Interaction
	{
		public static readonly string BEHAVIOUR = "behaviour";
		readonly Being parentBeing;
		Walk walk; 
		MoodType moodType;
		SightType sightType;
		SpeedType speedType;

		public Behaviour(Being parentBeing) : base(BEHAVIOUR)
		{
			this.walk = new WalkStill();
			this.parentBeing = parentBeing;
			moodType = MoodType.FRIEND;
			sightType = SightType.MEDIUM;
			speedType = SpeedType.NORMAL;
		}

		public static Behaviour GetBehaviour(Being parentBeing, WalkType walkType)
		{
			return new Behaviour(parentBeing)
			{
				walk = Walk.GetWalk(walkType)
			};
		}

		public override void Resolve(Actor activator, Actor activated)
		{

		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			if (node != null)
			{
				string mood = node.GetAttribute("mood_type");
				if (mood != null)
				{
					// If parsing fails, TryParse still writes the out field, setting it to the
					// enum's default value, so moodType does not keep its earlier value. The same
					// applies to sightType below.
					Enum.TryParse<MoodType>(mood.ToUpperInvariant(), out this.moodType);
				}

				string sight = node.GetAttribute("sight_type");
				if (sight != null)
				{
					Enum.TryParse<SightType>(sight.ToUpperInvariant(), out this.sightType);
				}

				string speed = node.GetAttribute("speed_type");
				if (speed != null)
				{
					this.speedType = SpeedType.Get(speed);
				}

				// The walk reads its own settings from the same node, so walk-specific attributes
				// sit on the behaviour element.
				if (walk != null)
				{
					this.walk.ImportFromXmlAttributes(node);
				}
			}
		}

		public MoodType MoodType
		{
			get { return this.moodType; }
			set { this.moodType = value; }
		}

		public SightType SightType
		{
			get { return this.sightType; }
			set { this.sightType = value; }
		}

		public SpeedType SpeedType
		{
			get { return this.speedType; }
			set { this.speedType = value; }
		}

		public WalkType WalkType
		{
			// Reads through the current walk, which the Walk setter can replace at any time.
			get { return this.walk.WalkType; }
		}

		public Being ParentBeing
		{
			get { return parentBeing; }
		}

		public Walk Walk
		{
			get { return this.walk; }
			set { this.walk = value; }
		}
	}
}
