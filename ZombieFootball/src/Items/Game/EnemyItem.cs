/*
 * Draws one Enemy as a camera-facing animated sprite and keeps it in step with that enemy. The
 * constructor builds the mesh from the enemy's attributes and subscribes to its attack and death
 * events, and those handlers request one-off animations. DoUpdate runs each frame. It follows the
 * enemy's position, picks a run or idle animation for the facing side, advances the current
 * animation and tints the sprite while the enemy is frozen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Animation;
using Quasar.Behaviors;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Shaders;
using Quasar.Textures;
using ZombieFootball.Logic;

namespace ZombieFootball.Items.Game
{
    class EnemyItem : RenderItem
    {
        private SpriteAnimationState currentAnimationState;

        private SpriteAnimationMesh animationMesh;

        private Enemy enemy;
        private SpriteAnimationSet animationSet;

        /// <summary>
        /// Smoothed horizontal facing. Only its sign is used, and 0 or above counts as right.
        /// </summary>
        private float orientation;

        public EnemyItem(Stage stage, Enemy enemy)
        {
            this.enemy = enemy;

            enemy.OnAttack += OnAttack;
            enemy.OnDeath += OnDeath;

            this.animationSet = SpriteAnimationManager.Sets[enemy.Attributes.SpriteAnimation];

            this.animationMesh = new SpriteAnimationMesh(animationSet, TextureManager.Textures[enemy.Attributes.Texture],
                new Vector2(enemy.Attributes.Size * enemy.Modifier.SizeFactor));
            // The mesh is square with side Size × SizeFactor, and it is lifted by half that side.
            this.animationMesh.Offset = new Vector2(0, 0.5f * enemy.Attributes.Size * enemy.Modifier.SizeFactor);
            this.animationMesh.FirstMaterial.AlphaTest = 0.2f;

            this.currentAnimationState = new SpriteAnimationState(animationSet.GetAnimation("run_right"));

            this.animationMesh.FirstMaterial.SetForcedAlpha(true);
            this.addMesh(this.animationMesh);

            this.addBehavior(new SphericalBillboardBehavior());
        }

        private void OnDeath(Enemy enemy)
        {
            this.orientation = enemy.Orientation.X;

            if (this.orientation >= 0)
                this.setAnimation("die_right");
            else
                this.setAnimation("die_left");
        }

        /// <summary>
        /// Asks for an animation; the request is ignored if that animation is already playing or is
        /// missing from the set. A different one replaces the current state only when its Priority
        /// is at least the current one's, so whether DoUpdate's run/idle requests can cut off an
        /// attack or death depends on the set's priorities.
        /// </summary>
        private void setAnimation(String animName)
        {
            if (animName == this.currentAnimationState.Id)
                return;

            SpriteAnimation anim = this.animationSet.GetAnimation(animName);
            if (anim != null && anim.Priority >= this.currentAnimationState.Priority)
                this.currentAnimationState = new SpriteAnimationState(this.animationSet.GetAnimation(animName));
        }

        private void OnAttack(Enemy enemy, EnemyAttackAttributes attack)
        {
            // Facing snaps straight to the enemy's value here, instead of being smoothed, so the
            // attack plays toward its real side.
            this.orientation = enemy.Orientation.X;

            if (this.orientation >= 0)
                this.setAnimation("attack_right");
            else
                this.setAnimation("attack_left");
        }

        protected override void DoUpdate()
        {
            this.Transform.Translation = enemy.WorldPosition;

            String animName = "run_right";

            // Blended toward the enemy's current facing with factor 0.93, so brief flips of sign
            // do not swap left and right at once.
            this.orientation = GameMath.Damping(this.orientation, enemy.Orientation.X, 0.93f);

            if (enemy.Moving)
            {
                if (this.orientation >= 0)
                    animName = "run_right";
                else
                    animName = "run_left";
            }
            else
            {
                if (this.orientation >= 0)
                    animName = "idle_right";
                else
                    animName = "idle_left";
            }

            this.setAnimation(animName);

            // The state has to advance before it is pushed into the mesh, or the frame shown would
            // lag one update behind.
            this.currentAnimationState.Update(Quasar.Global.Timer.DefaultTimer.LastInterval);
            this.animationMesh.UpdateAnimation(ref currentAnimationState);

            this.animationMesh.Diffuse = enemy.IsFrozen ? GameMath.RGBToVector(116, 222, 255) : Vector3.One;
            
            base.DoUpdate();
        }

        protected override void DoRender()
        {
            base.DoRender();
        }
    }
}
