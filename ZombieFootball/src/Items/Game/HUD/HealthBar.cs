/*
 * Draws the player's health as a fill over a bordered background, both sized once from MaxHealth
 * in the constructor, with the fill resized on each update from the current health fraction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Meshes;
using Quasar.Textures;
using System;
using System.Linq;

namespace ZombieFootball.Items.Game.HUD
{
	class HealthBar :RenderItem
	{
		private ZombieFootball.Logic.Stage stage;		
		private BorderedRectangle bgRectangle;
		private Sized2DRectangleMesh bar;		
		float maxWidth;		

        public HealthBar(ZombieFootball.Logic.Stage stage, Vector2 position)
		{
			this.stage = stage;			
			this.Transform.Translation = new Vector3(position, 0);
			// One unit of width per four health points: MaxHealth 400 gives maxWidth 100, and the
			// background is 124 wide to leave room for its borders.
			maxWidth = stage.Player.Attributes.MaxHealth * 256f / 1024f;
			bgRectangle = new BorderedRectangle(TextureManager.Textures["HUD/HealthBarBG"], new Vector2(maxWidth + 24, 34), 11, 10, 13, 11);
			bgRectangle.Offset = new Vector2(11 + maxWidth * 0.5f, 0);
			this.addMesh(bgRectangle);
			bar = new Sized2DRectangleMesh(new Vector2(1, 32), Vector3.UnitX);
			bar.Offset = new Vector2(11, 0);
			this.addMesh(bar);			
		}

		protected override void DoUpdate()
		{		
			float healthFraction = (float)stage.Player.Attributes.Health / stage.Player.Attributes.MaxHealth;
			float size = healthFraction * maxWidth;
			// The fill is 6 narrower than the scaled health and clamped at 0; with maxWidth 100 at
			// full health, size is 100, so the width is 94 and the offset 13 + 47 = 60.
			bar.Size = new Vector2(Math.Max(0, size - 6), 7);
			bar.Offset = new Vector2(13 + (size - 6) * 0.5f, 0);
			base.DoUpdate();
		}
	}	
}
