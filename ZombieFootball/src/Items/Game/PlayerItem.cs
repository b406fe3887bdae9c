/*
 * Presents the stage's player as a camera-facing animated sprite with particle effects and sounds.
 * The constructor loads every effect with its emitters mostly off and subscribes to the player's
 * events. Those event handlers fire one-off reactions: throw and charge animations, bursts, hurt
 * and combo sounds, and shutting everything down on death. DoUpdate runs each frame. It moves the
 * item to the player, toggles the shield effects, picks the looping run, dash or idle animation
 * and advances the animation clock. Every animation change goes through setAnimation, so its
 * priority rule decides whether an event-driven animation can be overridden by the per-frame
 * choice.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Animation;
using Quasar.Audios;
using Quasar.Behaviors;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Particles;
using Quasar.Textures;
using ZombieFootball.Logic;

namespace ZombieFootball.Items.Game
{
    class PlayerItem : RenderItem
    {
        GroupedAudio throwSound;
        SpriteAnimationSet animationSet;
        SpriteAnimationState currentAnimationState;
        SpriteAnimationMesh animationMesh;
        Player player;
        ParticleSystem walkingDustParticles;
        ParticleSystem chargeParticles;
        ParticleSystem explodeParticles;
        ParticleSystem dashRightParticles;
        ParticleSystem dashLeftParticles;
        ParticleSystem shieldParticles;
        SimpleAudio dashAudio;
        SimpleAudio explosionAudio;
        SimpleAudio chargeStartAudio;
        SimpleAudio chargeLoopAudio;
        SimpleAudio shieldAudio;
        GroupedAudio fullComboAudio;
        GroupedAudio hurtAudio;

        public PlayerItem( Stage stage)
        {
            player = stage.Player;
            animationSet = SpriteAnimationSet.Load( "Player");
            animationMesh = new SpriteAnimationMesh(animationSet, TextureManager.Textures["Player"], new Vector2(1.0f, 1.0f));
            animationMesh.FirstMaterial.AlphaTest = 0.2f;

            // The billboard behaviour sits on a child element, so this item's own transform only
            // carries the player's position set in DoUpdate.
            var element = new RenderItem(animationMesh);
            element.addBehavior(new SphericalBillboardBehavior());
            addChild(element);
            animationMesh.Offset = new Vector2(0, 0.5f);

            // Starts facing right at idle. Later changes must pass setAnimation's priority check
            // against this state.
            currentAnimationState = new SpriteAnimationState(animationSet.GetAnimation("idle_right"));

            animationMesh.FirstMaterial.SetForcedAlpha(true);

            // Walking dust, charge, dash and shield emitters start off and are switched on only
            // while their condition holds. Explode is used through Burst.
            walkingDustParticles = ParticleSystem.Load("DustWalk");
            walkingDustParticles.EnableEmitters = false;
            addChild(walkingDustParticles);

            chargeParticles = ParticleSystem.Load("Charge");
            addChild(chargeParticles);
            chargeParticles.EnableEmitters = false;

            explodeParticles = ParticleSystem.Load("Explode");
            addChild(explodeParticles);

            dashRightParticles = ParticleSystem.Load("Dash");
            addChild(dashRightParticles);
            dashRightParticles.EnableEmitters = false;

            dashLeftParticles = ParticleSystem.Load("DashLeft");
            addChild(dashLeftParticles);
            dashLeftParticles.EnableEmitters = false;

            shieldParticles = ParticleSystem.Load("Shield");
            addChild(shieldParticles);
            shieldParticles.EnableEmitters = false;

            throwSound = new GroupedAudio();
            throwSound.AddAudio(SoundEffectManager.SoundEffects["Player/throw1"]);
            throwSound.AddAudio(SoundEffectManager.SoundEffects["Player/throw2"]);
            throwSound.AddAudio(SoundEffectManager.SoundEffects["Player/throw3"]);
            throwSound.AddAudio(SoundEffectManager.SoundEffects["Player/throw4"]);
            throwSound.AddAudio(SoundEffectManager.SoundEffects["Player/throw5"]);

            hurtAudio = new GroupedAudio();
            hurtAudio.AddAudio(SoundEffectManager.SoundEffects["Player/Hurt4"]);
            hurtAudio.AddAudio(SoundEffectManager.SoundEffects["Player/Hurt6"]);
            hurtAudio.AddAudio(SoundEffectManager.SoundEffects["Player/Hurt7"]);

            dashAudio = new SimpleAudio(SoundEffectManager.SoundEffects[ "Player/Dash"]);
            chargeStartAudio = new SimpleAudio(SoundEffectManager.SoundEffects[ "Player/Charge"]);
            chargeLoopAudio = new SimpleAudio(SoundEffectManager.SoundEffects[ "Player/ChargeLoop"]);
            // The charge loop and shield sounds repeat until explicitly stopped. That is why
            // death, DoUpdate and charge launch each call Stop on them.
            chargeLoopAudio.Loop = true;
            explosionAudio = new SimpleAudio(SoundEffectManager.SoundEffects[ "Explosion"]);
            shieldAudio = new SimpleAudio(SoundEffectManager.SoundEffects[ "Powerups/Shield"]);
            shieldAudio.Loop = true;

            fullComboAudio = new GroupedAudio();
            fullComboAudio.AddAudio(SoundEffectManager.SoundEffects["Player/Boo"]);
            fullComboAudio.AddAudio(SoundEffectManager.SoundEffects["Player/Booya"]);
            fullComboAudio.AddAudio(SoundEffectManager.SoundEffects["Player/Hooray"]);
            fullComboAudio.AddAudio(SoundEffectManager.SoundEffects["Player/Bingo"]);

            // These subscriptions drive all the one-off reactions. Continuous state such as
            // dashing, moving and the shield is polled in DoUpdate instead.
            player.OnDeath += player_OnDeath;
            player.OnChargeStart += player_OnChargeStart;
            player.OnChargeLaunch += player_OnChargeLaunch;
            player.OnThrowBall += player_OnThrowBall;
            player.OnChargeInterval += player_OnChargeInterval;
            player.OnEnemyHit += player_OnEnemyHit;
            player.OnDamaged += player_OnDamaged;
        }

        void player_OnDamaged(Player player, int damage)
        {
            hurtAudio.Start();
        }

        void player_OnEnemyHit(Enemy target, int comboCount)
        {
            // Plays only when the combo reaches the shop's maximum, with chance ThrowComboLevel /
            // 8 + 0.4; the 8.0f makes this float division. For example, level 2 gives 0.65 and
            // level 4 gives 0.9.
            if (comboCount == Logic.Mode.Arcade.ShopManager.Instance.MaxThrowCombo &&
                GameMath.Random.NextFloat() < Logic.Mode.Arcade.ShopManager.Instance.ThrowComboLevel / 8.0f + 0.4f)
            {
                fullComboAudio.Start();
            }
        }

        void player_OnChargeInterval(Player player)
        {
            chargeParticles.Burst();
        }

        void player_OnThrowBall(Player player)
        {
            throwSound.Start();

            // An X orientation of exactly zero counts as facing right, here and in every other
            // left/right choice in this class.
            if (player.Orientation.X >= 0.0f)
            {
                // Picks a throw or kick animation at random. setAnimation may still refuse it if
                // the current animation has a higher priority.
                if (GameMath.Random.NextBool())
                {
                    setAnimation("throw_right");
                }
                else
                {
                    setAnimation("kick_right");
                }
            }
            else
            {
                if (GameMath.Random.NextBool())
                {
                    setAnimation("throw_left");
                }
                else
                {
                    setAnimation("kick_left");
                }
            }
        }

        void player_OnChargeLaunch(Player player)
        {
            chargeLoopAudio.Stop();
            chargeParticles.EnableEmitters = false;
            explodeParticles.Burst();

            // Stopping first makes a launch restart the explosion sound rather than leave an
            // earlier one playing.
            explosionAudio.Stop();
            explosionAudio.Start();
        }

        void player_OnChargeStart(Player player)
        {
            chargeStartAudio.Start();
            chargeLoopAudio.Start();
            // Dust is turned off because DoUpdate skips its movement handling while charging, so
            // nothing else would clear it.
            walkingDustParticles.EnableEmitters = false;
            chargeParticles.EnableEmitters = true;

            if (player.Orientation.X >= 0.0f)
            {
                setAnimation("charge_right");
            }
            else
            {
                setAnimation("charge_left");
            }
        }

        /// <summary>
        /// Requesting the animation already running is ignored, so a looping animation is not
        /// restarted every frame. A new animation replaces the current one only if it exists and
        /// its priority is at least the current one's. For example, if throw_right outranked
        /// run_right, the per-frame run request would be rejected while the throw state is current.
        /// </summary>
        void setAnimation(string animName)
        {
            if (animName == currentAnimationState.Id)
                return;
            var newAnim = animationSet.GetAnimation(animName);
            if (newAnim != null && newAnim.Priority >= currentAnimationState.Priority)
            {
                // A new state starts the animation from its beginning.
                currentAnimationState = new SpriteAnimationState(animationSet.GetAnimation(animName));
            }
        }

        /// <summary>
        /// Shuts down every looping sound and emitter, because DoUpdate stops managing them once
        /// the player is no longer alive.
        /// </summary>
        void player_OnDeath(Player player)
        {
            shieldAudio.Stop();
            chargeLoopAudio.Stop();
            dashRightParticles.EnableEmitters = false;
            dashLeftParticles.EnableEmitters = false;
            walkingDustParticles.EnableEmitters = false;
            chargeParticles.EnableEmitters = false;
            shieldParticles.EnableEmitters = false;

            if (player.Orientation.X >= 0.0f)
            {
                setAnimation("die_right");
            }
            else
            {
                setAnimation("die_left");
            }
        }

        protected override void DoUpdate()
        {
            Transform.Translation = player.WorldPosition;

            // Evaluated every frame. Start and Stop are therefore called repeatedly while the
            // condition holds, and the shield effects stop as soon as the player dies or the
            // shield ends.
            if (player.IsAlive == true &&
                player.IsShieldActive == true)
            {
                shieldAudio.Start();
                shieldParticles.EnableEmitters = true;
            }
            else
            {
                shieldAudio.Stop();
                shieldParticles.EnableEmitters = false;
            }

            // Only a living player chooses animations here; once dead, the death animation set by
            // its event runs on without being replaced.
            if (player.State == Player.PlayerState.Alive)
            {
                // While charging, this block is skipped so the charge particles and loop started
                // by the charge event keep running. In every other frame they are stopped.
                if (player.ChargedAttackState != Player.ChargeState.Charging)
                {
                    chargeParticles.EnableEmitters = false;
                    chargeLoopAudio.Stop();
                    chargeStartAudio.Stop();

                    walkingDustParticles.EnableEmitters = false;

                    string animName;

                    if (player.Dash == Player.DashState.Using)
                    {
                        // The speed is re-randomised, to between 0.7 and 1.1 of normal, only when
                        // the sound is not already playing, so one dash keeps a single pitch.
                        if (!dashAudio.Playing)
                            dashAudio.Speed = 1.0f + GameMath.Random.NextFloat(-0.3f, 0.1f);
                        dashAudio.Start();

                        if (player.Orientation.X >= 0.0f)
                        {
                            animName = "dash_right";
                            dashRightParticles.EnableEmitters = true;
                        }
                        else
                        {
                            animName = "dash_left";
                            dashLeftParticles.EnableEmitters = true;
                        }
                    }
                    else
                    {
                        // Leaving a dash turns off both dash emitters, since only the one for the
                        // current facing was on.
                        dashRightParticles.EnableEmitters = false;
                        dashLeftParticles.EnableEmitters = false;

                        if (player.Moving == true)
                        {
                            // Dust was switched off above and is re-enabled only while running, so
                            // it stops on the first frame the player stands still.
                            walkingDustParticles.EnableEmitters = true;

                            if (player.Orientation.X >= 0.0f)
                            {
                                animName = "run_right";
                            }
                            else
                            {
                                animName = "run_left";
                            }
                        }
                        else
                        {
                            if (player.Orientation.X >= 0.0f)
                            {
                                animName = "idle_right";
                            }
                            else
                            {
                                animName = "idle_left";
                            }
                        }
                    }

                    setAnimation(animName);
                }
            }

            // Advanced every frame, including after death, so the death animation set by its event
            // still plays out.
            currentAnimationState.Update(Timer.DefaultTimer.LastInterval);
            animationMesh.UpdateAnimation(ref currentAnimationState);

            base.DoUpdate();
        }

        protected override void DoRender()
        {
            base.DoRender();
        }
    }
}
