/*
 * Draws the ball that follows a PlayerBall. A billboarded shadow quad stays at this item's ground
 * position, while a child mesh item is lifted along a sine arc and spun. This item's own
 * translation follows the ball's world position on each update. SetBall and ClearBall turn that
 * tracking on and off, and with no ball the item keeps its last transforms.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Behaviors;
using Quasar.Items;
using ZombieFootball.Logic;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;

namespace ZombieFootball.Items.Game
{
    class PlayerBallItem : RenderItem
    {
        private PlayerBall ball;
        private RenderItem ballItem;
        
        public PlayerBallItem(Stage stage)
        {
            Sized2DRectangleMesh ballShadowMesh = new Sized2DRectangleMesh(new Vector2(0.5f, 0.25f), TextureManager.Textures["BallShadow"]);
            // Shifts the shadow quad by half of its 0.25 height.
            ballShadowMesh.Offset = new Vector2(0, 0.125f);

            RenderItem ballShadowItem = new RenderItem(ballShadowMesh);
            ballShadowItem.addBehavior(new SphericalBillboardBehavior());

            this.addChild(ballShadowItem);

            Mesh ballMesh = MeshManager.Meshes["Ball/ball"];
            ballMesh.Diffuse = Vector3.One;
            ballMesh.Shader = ShaderManager.Shaders["Ball"];

            ballItem = new RenderItem(ballMesh);
            this.addChild(ballItem);
            // A rest height of 0.5 is the same base that DoUpdate adds the arc height to.
            ballItem.Transform.Translation = new Vector3(0, 0.5f, 0);
        }

        public void SetBall(PlayerBall ball)
        {
            this.ball = ball;            
        }

        public void ClearBall()
        {
            this.ball = null;
        }
        
        protected override void DoUpdate()
        {
            if (ball != null)
            {
                this.Transform.Translation = ball.WorldPosition;

                // Compute the travel height
                float distance = Math.Max(0.01f, ball.DistanceTravelled + ball.RemainingDistance);
                float progress = ball.DistanceTravelled / distance;
                // The arc peaks at progress 0.5. For example, a 10-unit flight gives
                // sin(π/2)·10·0.2 = 2 at its midpoint, which puts the mesh at y 2.5. When
                // TravelState is false, the height stays 0.
                float height = (ball.TravelState == true ? (float)Math.Sin(progress * MathHelper.Pi) * distance * 0.2f : 0);

                ballItem.Transform.Translation = new Vector3(0, 0.5f + height, 0);
                Vector3 travelVector = (ball.TargetWorldPosition - ball.WorldPosition);

                travelVector.Z = -travelVector.Z;

                // Combines three rotations: a heading that looks along the travel vector, a pitch
                // that sweeps from -0.5 to +0.5 radians across the flight, and a spin of 20
                // radians per second of total time.
                ballItem.Transform.Rotation = 
                    Quaternion.CreateFromRotationMatrix(Matrix.CreateLookAt(Vector3.Zero, travelVector, Vector3.UnitY)) *
                    Quaternion.CreateFromAxisAngle(Vector3.UnitX, progress - 0.5f) *
                    Quaternion.CreateFromAxisAngle(Vector3.UnitZ, Timer.DefaultTimer.TotalTimeSeconds * 20);
            }
            
            base.DoUpdate();
        }

        protected override void DoRender()
        {
            base.DoRender();
        }
    }
}
