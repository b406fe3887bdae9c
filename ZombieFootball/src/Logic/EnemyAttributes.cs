/*
 * Builds one enemy type's attributes from an XML element: Parse reads the scalar attributes,
 * prefixes the texture with the enemies directory, and turns each child of an optional Attacks
 * element into an EnemyAttackAttributes, kept in document order. Values are read-only afterwards,
 * but Attacks returns the live list rather than a copy.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar.Global;
using ZombieFootball.Logic.AI;

namespace ZombieFootball.Logic
{
	/// <summary>
	/// Holds attributes of an enemy in the game.
	/// </summary>
	class EnemyAttributes
	{
		private const string TEXTURES_DIR = "Enemies/";

		private string name;

		private EnemyAIMode aiMode;

		private float size;

		private string texture;
		private string spriteAnim;

		private int startingHealth;

		private float walkSpeed;

		private string appearSound;
		private string growlSound;
		private string dieSound;

		private int score;

		private List<EnemyAttackAttributes> attacks = new List<EnemyAttackAttributes>(4);

		public string Name { get { return name; } }
		public EnemyAIMode AIMode { get { return aiMode; } }
		public float Size { get { return size; } }
		public string Texture { get { return texture; } }
		public string SpriteAnimation { get { return spriteAnim; } }
		public int StartingHealth { get { return startingHealth; } }
		public float WalkSpeed { get { return walkSpeed; } }
		public bool HasAppearSound { get { return appearSound.Length > 0; } }
		public string AppearSound { get { return appearSound; } }
		public bool HasGrowlSound { get { return growlSound.Length > 0; } }
		public string GrowlSound { get { return growlSound; } }
		public bool HasDieSound { get { return dieSound.Length > 0; } }
		public string DieSound { get { return dieSound; } }
		public int Score { get { return score; } }
		public List<EnemyAttackAttributes> Attacks { get { return attacks; } }

		/// <summary>
		/// Private, so instances come only from Parse.
		/// </summary>
		private EnemyAttributes( string name )
		{
			this.name = name;
		}

		public static EnemyAttributes Parse( XElement xe )
		{
			EnemyAttributes ea = new EnemyAttributes( XDocHelper.GetAttribute( xe, "name" ) );

			// The integer is cast straight to the enum; C# accepts a number with no matching
			// member without error.
			ea.aiMode = ( EnemyAIMode ) XDocHelper.ParseIntAttribute( xe, "ai" );
			ea.startingHealth = XDocHelper.ParseIntAttribute( xe, "health" );
			ea.texture = TEXTURES_DIR + XDocHelper.GetAttribute( xe, "texture" );
			ea.spriteAnim = XDocHelper.GetAttribute( xe, "animation" );
			// Size defaults to 1 when the attribute is missing.
			ea.size = XDocHelper.ParseFloatAttribute( xe, "size", 1 );
			ea.walkSpeed = XDocHelper.ParseFloatAttribute( xe, "walkSpeed" );

			ea.appearSound = XDocHelper.GetAttribute( xe, "appearSound" );
			ea.dieSound = XDocHelper.GetAttribute( xe, "dieSound" );
			ea.growlSound = XDocHelper.GetAttribute( xe, "growlSound" );

			ea.score = XDocHelper.ParseIntAttribute( xe, "score" );

			XElement attacksElement = xe.Element( "Attacks" );

			// Without an Attacks element the enemy keeps an empty attack list.
			if( attacksElement != null )
			{
				// Every child element is parsed as an attack, whatever its name.
				foreach( XElement attackElement in attacksElement.Elements() )
				{
					EnemyAttackAttributes eaa = EnemyAttackAttributes.Parse( attackElement );
					ea.attacks.Add( eaa );
				}
			}

			return ea;
		}
	}
}
