using ZombieFootball.Scores;
using ZombieFootball.Logic;
using ZombieFootball.Logic.Mode.Arcade;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Elements.Cameras;
using Quasar.Global;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Scores;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;
using ZombieFootball.Template;

namespace ZombieFootball.Items.Game.HUD
{
	class ArcadeHUD : RenderItem
	{
		private Stage stage;

		private TextMesh healthTitleText;
		private HealthBar healthBar;

		private TextMesh scoreTitleText, scoreText;

		private RenderItem primaryPowerUp, secondaryPowerUp;
		private Sized2DRectangleMesh primaryPowerUpIcon, secondaryPowerUpIcon;

		// worldPosition
		private TextMesh  worldPositionTitleText;
		private TextMesh worldPositionText;

		public ArcadeHUD( Stage stage )
		{
			this.stage = stage;

			scoreTitleText = new TextMesh( ExtendedGameTemplate.HUDFont,
				new TextDrawProperties( 1f,
					new Vector2( Camera2D.PseudoBackBufferWidth * 0.4f - 30 + 0.5f, Camera2D.PseudoBackBufferHeight * 0.4f - 15 + 0.5f ), HorizontalAlignment.Right )
			, 30 );
			scoreTitleText.Text = "SCORE".Translate();
			scoreTitleText.Diffuse = new Color(127, 175, 255).ToVector3();
			this.addMesh( scoreTitleText );
			
			scoreText = new TextMesh( ExtendedGameTemplate.HUDFont,
				new TextDrawProperties( 1f,
					new Vector2( Camera2D.PseudoBackBufferWidth * 0.4f - 30 + 0.5f, Camera2D.PseudoBackBufferHeight * 0.4f - 45 + 0.5f ), HorizontalAlignment.Right ),
				30, true );
			scoreText.StringBuilder.Append( "0" );
			this.addMesh( scoreText );

			healthTitleText = new TextMesh( ExtendedGameTemplate.HUDFont,
				new TextDrawProperties( 1f,
					new Vector2( -Camera2D.PseudoBackBufferWidth * 0.4f + 30 + 0.5f, Camera2D.PseudoBackBufferHeight * 0.4f - 15 + 0.5f ), HorizontalAlignment.Left )
			,30);
			healthTitleText.Text = "HEALTH".Translate();
			healthTitleText.Diffuse = new Color(127, 175, 255).ToVector3();
			this.addMesh( healthTitleText );

			healthBar = new HealthBar( stage,
				new Vector2( -Camera2D.PseudoBackBufferWidth * 0.4f + 30 - 8, Camera2D.PseudoBackBufferHeight * 0.4f + 0.5f - 45 ) );
			this.addChild( healthBar );

			primaryPowerUp = new RenderItem();
			primaryPowerUp.Transform.Translation = new Vector3( -Camera2D.PseudoBackBufferWidth * 0.4f + 30, Camera2D.PseudoBackBufferHeight * 0.4f + 0.5f - 110, 0 );
			primaryPowerUpIcon = new Sized2DRectangleMesh( new Vector2(54), TextureManager.Textures[("HUD/PowerUps/Bomb")] )
			{
				Offset = new Vector2(48, 0)
			};
			primaryPowerUp.addMesh( primaryPowerUpIcon );
			string primaryTexture = "HUD/Primary";
			string secondaryTexture = "HUD/Secondary";
			#if PC
				primaryTexture = "HUD/Primary_PC";
				secondaryTexture = "HUD/Secondary_PC";
			#endif
			Sized2DRectangleMesh primaryOverlay = new Sized2DRectangleMesh( new Vector2( 96 ), TextureManager.Textures[primaryTexture] )
			{
				Offset = new Vector2(48, 0)
			};
			primaryPowerUp.addMesh( primaryOverlay );
			this.addChild( primaryPowerUp );

			secondaryPowerUp = new RenderItem();
			secondaryPowerUp.Transform.Translation = new Vector3( -Camera2D.PseudoBackBufferWidth * 0.4f + 30 + 86, Camera2D.PseudoBackBufferHeight * 0.4f + 0.5f - 110, 0 );
			secondaryPowerUpIcon = new Sized2DRectangleMesh( new Vector2( 54 ), TextureManager.Textures[("HUD/PowerUps/Bomb")] )
			{
				Offset = new Vector2(48, 0)
			};
			secondaryPowerUp.addMesh( secondaryPowerUpIcon );
			Sized2DRectangleMesh secondaryOverlay = new Sized2DRectangleMesh( new Vector2(96), TextureManager.Textures[secondaryTexture] )
			{
				Offset = new Vector2(48, 0)
			};
			secondaryPowerUp.addMesh( secondaryOverlay );
			this.addChild( secondaryPowerUp );


			worldPositionTitleText = new TextMesh( ExtendedGameTemplate.HUDFont,
				new TextDrawProperties( 1f,
					new Vector2( Camera2D.PseudoBackBufferWidth * 0.4f - 30 + 0.5f, -Camera2D.PseudoBackBufferHeight * 0.4f + 15 + 0.5f ), HorizontalAlignment.Right )
			, 30 );
			worldPositionTitleText.Text = "WORLD_RANKING".Translate();
			worldPositionTitleText.Diffuse = new Color(127, 175, 255).ToVector3();
			this.addMesh( worldPositionTitleText );
			
			worldPositionText = new TextMesh( ExtendedGameTemplate.HUDFont,
				new TextDrawProperties( 1f,
					new Vector2( Camera2D.PseudoBackBufferWidth * 0.4f - 30 + 0.5f, -Camera2D.PseudoBackBufferHeight * 0.4f + 45 + 0.5f ), HorizontalAlignment.Right ),
				30, true );
			worldPositionText.StringBuilder.Append( "0" );
			this.addMesh( worldPositionText );
		}

		private Texture2D TextureFor( PrimaryPowerUpType type )
		{
			switch ( type )
			{
				case PrimaryPowerUpType.Bomb:
					return TextureManager.Textures["HUD/PowerUps/Bomb"];

				case PrimaryPowerUpType.Missiles:
					return TextureManager.Textures["HUD/PowerUps/Missiles"];

				case PrimaryPowerUpType.Molotov:
					return TextureManager.Textures["HUD/PowerUps/Molotov"];

				case PrimaryPowerUpType.ProximityMine:
					return TextureManager.Textures["HUD/PowerUps/ProximityMine"];

				case PrimaryPowerUpType.TeslaTurret:
					return TextureManager.Textures["HUD/PowerUps/TeslaTurret"];

				case PrimaryPowerUpType.TimeBomb:
					return TextureManager.Textures["HUD/PowerUps/TimeBomb"];

				case PrimaryPowerUpType.Turret:
					return TextureManager.Textures["HUD/PowerUps/Turret"];

			}

			return TextureManager.Textures[""];
		}

		private Texture2D TextureFor( SecondaryPowerUpType type )
		{
			switch ( type )
			{
				case SecondaryPowerUpType.Earthquake:
					return TextureManager.Textures["HUD/PowerUps/Earthquake"];

				case SecondaryPowerUpType.FakeBomb:
					return TextureManager.Textures["HUD/PowerUps/FakeBomb"];

				case SecondaryPowerUpType.FakePlayer:
					return TextureManager.Textures["HUD/PowerUps/FakePlayer"];

				case SecondaryPowerUpType.HealthRegen:
					return TextureManager.Textures["HUD/PowerUps/HealthRegen"];

				case SecondaryPowerUpType.IceShield:
					return TextureManager.Textures["HUD/PowerUps/IceShield"];

				case SecondaryPowerUpType.Shield:
					return TextureManager.Textures["HUD/PowerUps/Shield"];

			}

			return TextureManager.Textures[""];
		}

		private long lastScore;
		private int lastPosition = -1;

		protected override void DoUpdate()
		{
			Visible = stage.StageState != StageState.Finished;
			if ( Visible )
			{
				ArcadeGameData data = (ArcadeGameData) GameManager.CurrentGame;
				
				long score = data.Score.Score;
				if ( lastScore != score )
				{
					scoreText.StringBuilder.Length = 0;
					scoreText.StringBuilder.AppendNumber( data.Score.Score );
					scoreText.Scale = 1.3f;

					lastScore = score;
				}
				else
				{
					scoreText.Scale = scoreText.Scale.Damping( 1, 0.99f );
				}

				bool hasPrimaryPowerUp = stage.Player.HasPrimaryPowerUp;
				primaryPowerUp.Visible = hasPrimaryPowerUp;
				if ( hasPrimaryPowerUp )
				{
					primaryPowerUpIcon.Texture = TextureFor( stage.Player.PrimaryPowerUp );
				}

				bool hasSecondaryPowerUp = stage.Player.HasSecondaryPowerUp;
				secondaryPowerUp.Visible = hasSecondaryPowerUp;
				if ( hasSecondaryPowerUp )
				{
					secondaryPowerUp.Transform.Translation = new Vector3( -Camera2D.PseudoBackBufferWidth * 0.4f + 30 + (hasPrimaryPowerUp ? 86 : 0), Camera2D.PseudoBackBufferHeight * 0.4f + 0.5f - 110, 0 );
					secondaryPowerUpIcon.Texture = TextureFor( stage.Player.SecondaryPowerUp );
				}

				int worldPosition = GameScoreManager.Instance.ScoreOrganizer.PositionForScore( data.Score.Score, ScorePeriod.Daily ) + 1;
				if ( lastPosition != worldPosition )
				{
					worldPositionText.StringBuilder.Length = 0;
					worldPositionText.StringBuilder.AppendNumber( worldPosition );
					GameMath.OrdinalFor( worldPosition, worldPositionText.StringBuilder );
					worldPositionText.Scale = 1.3f;

					lastPosition = worldPosition;
				}
				else
				{
					worldPositionText.Scale = worldPositionText.Scale.Damping( 1, 0.99f );
				}
			}

			base.DoUpdate();
		}
	}
}
