/*
 * Renders the stage's player camera. Each update it clamps the player's position into a framing
 * range and eases a camera point and a look-at point toward it at different rates. It then builds
 * the view from those two points and adds a random shake, which damage sets to full and which then
 * decays.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Shaders;
using ZombieFootball.Logic;

namespace ZombieFootball.Items.Game
{
    class GameCamera : Camera
    {
        Stage stage;
        float tremble;
        Vector3 cameraPos;
        Vector3 targetPos;

        public GameCamera(Stage stage)
        {
            this.stage = stage;
            stage.Player.OnDamaged += OnDamaged;

            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, Engine.AspectRatio, 0.1f, 10000.0f);
        }

        void OnDamaged(Player player, int damage)
        {
            tremble = 1.0f;
        }

        protected override void DoUpdate()
        {
            var playerPosition = stage.Player.WorldPosition;
            var correctedPlayerPosition = playerPosition;
            correctedPlayerPosition.X = GameMath.Clamp(-7.5f, 7.5f, correctedPlayerPosition.X);
            // Z is half the arena depth plus half the player's Z, clamped between minus a quarter
            // of the depth and zero. With a depth of 20, a player at Z -4 gives 10 + (-2) = 8, and
            // this goal always stays within 5 to 10.
            correctedPlayerPosition.Z = GameGlobals.ArenaSize.Y * 0.5f + GameMath.Clamp( -GameGlobals.ArenaSize.Y * 0.25f, 0.0f, playerPosition.Z * 0.5f);
            // A zero vector means unset, so the first update snaps to the goal instead of easing.
            if (cameraPos == Vector3.Zero)
            {
                cameraPos = correctedPlayerPosition;
            }
            else
            {
                // Keeps 96.5% of the old position, so the camera moves 3.5% of the way to the goal
                // each update.
                cameraPos = Vector3.Lerp(correctedPlayerPosition, cameraPos, 0.965f);
            }

            correctedPlayerPosition.Z = GameGlobals.ArenaSize.Y * 0.25f + GameMath.Clamp(-GameGlobals.ArenaSize.Y * 0.25f, GameGlobals.ArenaSize.Y * 0.25f, playerPosition.Z * 0.5f);
            if (targetPos == Vector3.Zero)
            {
                targetPos = correctedPlayerPosition;
            }
            else
            {
                targetPos = Vector3.Lerp(correctedPlayerPosition, targetPos, 0.95f);
            }

            cameraTransform.Matrix = Matrix.CreateLookAt(cameraPos + new Vector3(0, 4.25f, 4.25f), targetPos + new Vector3(0, 0, -3.5f), Vector3.Up);

            // The shake offset is added after the look-at matrix is written, so it sits on top of
            // the view. It stops once the decayed value falls to 0.1 or below, unless an
            // earthquake holds it at full.
            tremble = GameMath.Damping( tremble, 0.0f, 0.95f);
            float trembleScale = tremble;

            if (stage.IsEarthquakeGoingOn == true)
                trembleScale = 1.0f;

            if (trembleScale > 0.1f)
            {
                cameraTransform.Translation += (GameMath.RandomVector3() - Vector3.One * 0.5f) * trembleScale * 0.1f;
            }

            base.DoUpdate();
        }
    }
}
