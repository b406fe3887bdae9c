/*
 * Builds the 2D heads-up layer for a stage with a static camera and, only in ArcadeSolo mode, adds
 * the instructions, arcade HUD, wave-start and wave-results items. ShowResults adds a results node
 * whose confirmation is forwarded through OnFinishConfirm, so the scene's owner learns whether
 * retry, continue, shop or exit was chosen. In any other game mode the HUD stays empty and
 * ShowResults adds nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Quasar;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Scenes;
using Quasar.Textures;
using ZombieFootball.Items.Game.HUD;
using ZombieFootball.Logic;

namespace ZombieFootball.Scenes
{
	class HUDScene : Scene2D
	{	
		public enum EFinishAction { Retry, Continue, Shop, Exit };

		public delegate void FinishConfirmation(EFinishAction action);

		public event FinishConfirmation OnFinishConfirm;

		protected Stage stage;

        public const uint GameEndLingerTime = 3000;

        private ArcadeWaveResults arcadeWaveResults;
        
		public HUDScene(Stage stage)
		{
			this.stage = stage;			

			this.Camera = new StaticCamera2D();            
			
			switch ((ZombieFootball.Logic.Mode.GameMode) GameManager.GameMode)
			{
				case ZombieFootball.Logic.Mode.GameMode.ArcadeSolo:
                    this.Add(new GameInstructions(stage));
                    this.Add(new Items.Game.HUD.ArcadeHUD(stage));
                    this.Add(new Items.Game.HUD.ArcadeWaveStart(stage));
					arcadeWaveResults = new ArcadeWaveResults(stage);
					this.Add(arcadeWaveResults);
			        break;
			}            
		}		

		protected void InvokeFinishConfirm(EFinishAction action)
		{
			// Raising with no subscribers does nothing.
			if (OnFinishConfirm != null) OnFinishConfirm(action);
		}

		private void OnConfirm(EFinishAction action)
		{
			InvokeFinishConfirm(action);
		}

        public void ShowResults()
        {            
            switch ((ZombieFootball.Logic.Mode.GameMode) GameManager.GameMode)
            {
                case ZombieFootball.Logic.Mode.GameMode.ArcadeSolo:
                    // A new node is created and added on each call, so calling ShowResults twice
                    // adds two results nodes.
                    ArcadeResultsNode arcadeResults = new ArcadeResultsNode(stage);
					arcadeResults.OnConfirm += OnConfirm;
                    arcadeResults.Show();
                    this.Add(arcadeResults);
                    break;
            }
        }
	}
}
