/*
 * A ball that flies from an origin to an enemy or a fixed point, then flies back to the player.
 * Init arms the outbound leg. Each Update moves the ball by speed times the last frame interval;
 * on arrival it fires OnHit and switches to the return leg, which ends with OnHitPlayer and a true
 * result. ClearTarget lets the ball keep flying to where its enemy last stood, and Release drops
 * handlers and target; both speeds depend on the combo count.
 */
using System;
using System.Collections.Generic;
using Quasar.Particles;
using Quasar;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.GameUtils.Logic;
using ZombieFootball.Logic;
using Quasar.Global;
using Quasar.Audios;
using Microsoft.Xna.Framework.Audio;
using Quasar.Physics;
using Quasar.Textures;
using Quasar.Scenes;
using Quasar.Language;
using Quasar.Input;
using Quasar.Elements.Cameras;
using Microsoft.Xna.Framework.Input;
using Quasar.GUI.Controls;
using Quasar.GUI;
using System.Threading;
using FarseerPhysics.Dynamics;
using ZombieFootball.Template;
using ZombieFootball.Config;
using Quasar.GUI.Controls.GroupControls;
using ZombieFootball.Sections;
using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball.Logic
{
    class PlayerBall
    {
        public int Id
        {
            get { return id; }
        }

        public bool Released
        {
            get { return released; }
        }
        public delegate void BallHandler(PlayerBall ball);
        public delegate void BallHitHandler(PlayerBall ball, Entity target);

        int id;
        bool released = false;

        /// <summary>
        /// True on the outbound leg, false once the ball has hit and is returning.
        /// </summary>
        bool travelState = true;
        Stage stage;

        public PlayerBall(Stage stage)
        {
            this.stage = stage;
        }


        public bool TravelState
        {
            get { return travelState; }
        }

        public event BallHitHandler OnHit;

        public event BallHandler OnHitPlayer;


        public Stage Stage
        {
            get { return stage; }
        }

        float distanceTravelled;
        float remainingDistance;
        Vector2 position;
        Vector2 targetPosition;

        Enemy target;

        int comboCount;

        public float DistanceTravelled
        {
            get { return distanceTravelled; }
        }

        public float RemainingDistance
        {
            get { return remainingDistance; }
        }

        public Vector2 Position
        {
            get { return position; }
        }

        /// <summary>
        /// Gives the current end of the leg: the player while returning, otherwise the live enemy
        /// position or the stored point.
        /// </summary>
        public Vector2 TargetPosition
        {
            get
            {
                if (!travelState)
                    return Stage.Player.Position;

                if (target == null)
                    return targetPosition;

                return target.Position;
            }
        }

        public Vector3 TargetWorldPosition
        {
            get { return stage.WorldPosition(TargetPosition); }
        }

        public Enemy Target
        {
            get { return target; }
        }

        public int ComboCount { get { return comboCount; } }

        public void Init(Vector2 origin, int id, int comboCount, Enemy target)
        {
            this.position = origin;
            this.comboCount = comboCount;
            this.id = id;
            this.target = target;
            this.travelState = true;
            this.released = false;
            this.distanceTravelled = 0;
            // With no enemy, the stored targetPosition is the destination; Update measures the
            // distance again on every frame anyway.
            this.remainingDistance = Vector2.Distance(this.position, (target != null) ? target.Position : this.targetPosition);
        }


        public void Release()
        {
            OnHit = null;
            OnHitPlayer = null;
            target = null;
            released = true;
        }

        /// <summary>
        /// Requires a non-null target; copies its position so the ball goes on to that spot instead
        /// of following the enemy.
        /// </summary>
        public void ClearTarget()
        {
            this.targetPosition = target.Position;
            this.target = null;
        }


        /// <summary>
        /// Gets the world position of this
        /// </summary>
        public Vector3 WorldPosition
        {
            get { return stage.WorldPosition(Position); }
        }

        /// <summary>
        /// Returns true only on the frame the ball reaches the player. Distance is measured again
        /// each frame because the enemy and the player can move between frames.
        /// </summary>
        public virtual bool Update()
        {
            float elapsedTime = this.Stage.Timer.LastIntervalSeconds;

            if (travelState)
            {
                // For example, a 0.016 s frame at a speed of 500 gives a step of 8; a target 5
                // away is then reached this frame, and the ball snaps onto it instead of
                // overshooting.
                float step = elapsedTime * GameGlobals.PlayerBallSpeed(comboCount);

                Vector2 targetPos = ((target != null) ? target.Position : targetPosition);

                Vector2 diff = (targetPos - position);
                remainingDistance = diff.Length();

                if (remainingDistance <= step)
                {
                    // Reached target
                    remainingDistance = 0f;
                    // DistanceTravelled counts only the current leg, so it restarts at zero when
                    // the outbound leg ends.
                    distanceTravelled = 0f;
                    this.position = targetPos;

                    // target is null here when the ball was sent at a fixed point or ClearTarget
                    // was called.
                    if (OnHit != null)
                        OnHit(this, target);

                    // From the next Update on, the ball heads back to the player.
                    travelState = false;
                }
                else
                {
                    // Hasnt reached target
                    this.position += GameMath.VectorSetLength(diff, step);

                    distanceTravelled += step;
                    remainingDistance -= step;
                }
            }
            else
            {
                // The return leg has its own combo-dependent speed and chases the player's current
                // position.
                float step = elapsedTime * GameGlobals.PlayerBallReturnSpeed(comboCount);
                Vector2 targetPos = Stage.Player.Position;

                Vector2 diff = (targetPos - position);
                remainingDistance = diff.Length();

                if (remainingDistance <= step)
                {
                    // Reached target
                    remainingDistance = 0f;
                    distanceTravelled = 0f;
                    this.position = targetPos;

                    if (OnHitPlayer != null)
                        OnHitPlayer(this);

                    return true;
                }
                else
                {
                    // Hasnt reached target
                    this.position += GameMath.VectorSetLength(diff, step);
                    distanceTravelled += step;
                    remainingDistance -= step;
                }
            }
            return false;
        }
    }

}
