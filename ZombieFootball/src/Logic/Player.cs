/*
 * The player character, driven each frame by its own input group on the shared Stage timer. Update
 * turns stick and button input into body velocity and runs the dash state machine (Ready, Using,
 * Tired) and the charged-attack state machine (Ready, Charging, Tired). It also handles thrown
 * balls with combos and single-use primary and secondary power-ups. Thrown PlayerBall objects
 * report back through OnBallHit and OnBallHitPlayer, which update the counters that gate the next
 * throw. Damage applies the active reductions, and Die ends all per-frame logic; events report
 * each of these steps to listeners.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using FarseerPhysics;
using FarseerPhysics.Dynamics;

using Quasar.Global;
using Quasar.Input;

using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball.Logic
{
    class Player : Entity
    {
        /// <summary>
        /// Assigned as the BaseGlyph of this player's input group in the constructor.
        /// </summary>
        public const int BaseInputGlyph = 1000;

        /// <summary>
        /// Ready goes to Charging when Dash is pressed with the stick centred. Charging goes to
        /// Tired on release if at least one charge was gained, or back to Ready if none was. Tired
        /// leaves after ChargedAttackFreezeTime.
        /// </summary>
        public enum ChargeState
        {
            Ready,
            Charging,
            Tired,
        }

        /// <summary>
        /// Ready goes to Using when Dash is pressed while moving. Using goes to Tired after
        /// DashDuration or on leaving the arena. Tired goes back to Ready after DashTiredDuration.
        /// </summary>
        public enum DashState
        {
            Ready,
            Using,
            Tired,
        }

        /// <summary>
        /// The integer values serve as ids of the input lists in inputGroup, and the constructor
        /// binds one gamepad control and one keyboard key to each.
        /// </summary>
        public enum InputCodes
        {
            Move,
            Attack,
            Dash,
            PrimarySkill,
            SecondarySkill,
            Pause,
        }

        public enum PlayerState
        {
            Alive,
            Dead,
        }

        public delegate void PlayerHandler(Player player);
        public delegate void PlayerDamagedHandler(Player player, int damage);
        public delegate void PlayerHitHandler(Player player, Enemy enemy, EnemyAttackAttributes attack, int damage);
        public delegate void EnemyHitHandler(Enemy target, int comboCount);
        public delegate void PrimaryPowerUpHandler(Player player, PrimaryPowerUpType type);
        public delegate void SecondaryPowerUpHandler(Player player, SecondaryPowerUpType type);
        public delegate void ChargedAttackHitHandler(Enemy target, int chargeCount);

        /// <summary>
        /// Only Die sets Dead, and once dead Update skips all player logic and runs only
        /// base.Update.
        /// </summary>
        private PlayerState state = PlayerState.Alive;
        public bool IsAlive { get { return state == PlayerState.Alive; } }
        public PlayerState State { get { return state; } }

        private DashState dashState = DashState.Ready;
        public DashState Dash { get { return dashState; } }

        private ChargeState chargedAttackState = ChargeState.Ready;
        public ChargeState ChargedAttackState { get { return chargedAttackState; } }

        /// <summary>
        /// A unit vector captured when the dash starts; during Using the velocity follows it and
        /// ignores current stick input.
        /// </summary>
        private Vector2 dashDirection;
        /// <summary>
        /// Holds the dash start time while Using, then the cooldown start time while Tired.
        /// </summary>
        private long dashActivationTime = 0;
        public long DashActivationTime { get { return dashActivationTime; } }
        /// <summary>
        /// Only read in the Tired charge state, which is only entered after LaunchChargedAttack has
        /// set this to the launch time.
        /// </summary>
        private long lastChargeLaunchTime = -750;
        /// <summary>
        /// chargeStartTime times the first charge step; chargeAddTime is the time of the latest
        /// increment and times each later step.
        /// </summary>
        private long chargeStartTime = 0, chargeAddTime = 0;
        /// <summary>
        /// lastDamage is set on every non-lethal hit; lastEffectiveDamage only on unshielded ones,
        /// and it alone drives IsSlowedDueToDamage.
        /// </summary>
        private long lastDamage = -500, lastEffectiveDamage = -500;
        public long LastDamage { get { return lastDamage; } }
        /// <summary>
        /// Set when one of this player's balls hits an enemy; the throw combo window is measured
        /// from it.
        /// </summary>
        private long lastEnemyBallHit = 0;

        /// <summary>
        /// True for PlayerDamageSlowTime after an unshielded non-lethal hit, and Update then scales
        /// walking speed by PlayerDamageSlownessFactor.
        /// </summary>
        public bool IsSlowedDueToDamage { get { return Stage.Timer.TimeSince(lastEffectiveDamage) < GameGlobals.PlayerDamageSlowTime; } }

        /// <summary>
        /// Cleared on every throw and set again only in OnBallHit, so a combo follow-up needs the
        /// previous ball to have hit an enemy.
        /// </summary>
        bool comboAvailable = true;

        /// <summary>
        /// A fresh throw, one that is not a combo follow-up, needs ThrowFreezeTime to pass since
        /// this time.
        /// </summary>
        long lastBallSent = -500;
        /// <summary>
        /// Stays 0 until ChargedAttackFirstInterval passes, then rises by one each
        /// ChargedAttackInterval up to MaxCharge; at launch it selects both radius and damage.
        /// </summary>
        int chargeCount = 0;
        /// <summary>
        /// IsShieldActive compares the current time with this; StartShield moves it forward.
        /// </summary>
        long shieldEndTime = -100000;

        /// <summary>
        /// Power-ups are single use: Update clears the flag after firing one, and picking up
        /// another sets it again.
        /// </summary>
        private bool hasPrimaryPowerUp = false;
        private PrimaryPowerUpType primaryPowerUp;
        public bool HasPrimaryPowerUp { get { return hasPrimaryPowerUp; } }
        public PrimaryPowerUpType PrimaryPowerUp { get { return primaryPowerUp; } }

        private bool hasSecondaryPowerUp = false;
        private SecondaryPowerUpType secondaryPowerUp;
        public bool HasSecondaryPowerUp { get { return hasSecondaryPowerUp; } }
        public SecondaryPowerUpType SecondaryPowerUp { get { return secondaryPowerUp; } }

        /// <summary>
        /// Overwrites any held primary power-up, so power-ups never stack.
        /// </summary>
        public void PickUpPrimarySkill(PrimaryPowerUpType type)
        {
            hasPrimaryPowerUp = true;
            primaryPowerUp = type;
        }

        public void PickUpSecondarySkill(SecondaryPowerUpType type)
        {
            hasSecondaryPowerUp = true;
            secondaryPowerUp = type;
        }

        private PlayerAttributes attributes;
        public PlayerAttributes Attributes { get { return attributes; } }

        private PlayerIndex owner;
        public PlayerIndex Owner { get { return owner; } }

        /// <summary>
        /// totalBallsSent only grows; ballsSent goes up on each throw and down only in
        /// OnBallHitPlayer, and a fresh throw requires it to be 0.
        /// </summary>
        private int totalBallsSent = 0;
        private int ballsSent = 0;
        public int TotalBallsSent { get { return totalBallsSent; } }
        public int BallsSent { get { return ballsSent; } }

        /// <summary>
        /// currentComboCount is the index passed to each thrown ball and resets to 0 on a fresh
        /// throw. comboBroken is set when Attack is pressed but no throw qualifies, and it blocks
        /// follow-ups until the next fresh throw clears it.
        /// </summary>
        int currentComboCount = 0;
        bool comboBroken = false;

        public event PlayerHandler OnDeath;
        public event PlayerDamagedHandler OnDamaged;
        public event PlayerHandler OnChargeStart;
        public event PlayerHandler OnChargeLaunch;
        public event PlayerHandler OnChargeInterval;
        public event PlayerHandler OnThrowBall;
        public event PlayerHitHandler OnHit;
        public event EnemyHitHandler OnEnemyHit;
        public event PrimaryPowerUpHandler OnUsePrimaryPowerUp;
        public event SecondaryPowerUpHandler OnUseSecondaryPowerUp;
        public event ChargedAttackHitHandler OnChargedAttackHit;

        private InputGroup inputGroup;
        public InputGroup InputGroup { get { return inputGroup; } }

        /// <summary>
        /// Binds every action to a gamepad control for the owner plus a keyboard fallback, then
        /// rolls a random primary and secondary power-up.
        /// </summary>
        public Player(Stage stage, PlayerIndex owner)
            : base(stage, GameGlobals.PlayerRadius)
        {
            this.owner = owner;
            inputGroup = InputManager.Instance.CreateInputGroup();
            inputGroup.BaseGlyph = BaseInputGlyph;

            // Each action gets a list created with the owner's gamepad control, then a keyboard
            // input added to the same list, then the Xbox glyph to show for it.
            inputGroup.CreateInputList<Axis2InputState>((int)InputCodes.Move, owner,
                new GamepadAxis2Input(Stick.Left));
            inputGroup.AddInput<Axis2InputState>((int)InputCodes.Move,
                new KeyboardAxis2Input(Keys.Left, Keys.Right, Keys.Down, Keys.Up));

            inputGroup.GetInputList((int)InputCodes.Move).SetGlyph(DefaultXboxGamepadGroup.GetInputGlyph(DefaultXboxGamepadGroup.InputCodes.LeftThumbstick));

            inputGroup.CreateInputList<ButtonInputState>((int)InputCodes.Dash, owner,
                new GamepadButtonInput(Buttons.A));
            inputGroup.AddInput<ButtonInputState>((int)InputCodes.Dash,
                new KeyboardButtonInput(Keys.X));

            inputGroup.GetInputList((int)InputCodes.Dash).SetGlyph(DefaultXboxGamepadGroup.GetInputGlyph(DefaultXboxGamepadGroup.InputCodes.A));

            inputGroup.CreateInputList<ButtonInputState>((int)InputCodes.Attack, owner,
                new GamepadButtonInput(Buttons.X));
            inputGroup.AddInput<ButtonInputState>((int)InputCodes.Attack,
                new KeyboardButtonInput(Keys.Z));

            inputGroup.GetInputList((int)InputCodes.Attack).SetGlyph(DefaultXboxGamepadGroup.GetInputGlyph(DefaultXboxGamepadGroup.InputCodes.X));

            inputGroup.CreateInputList<ButtonInputState>((int)InputCodes.PrimarySkill, owner,
                new GamepadButtonInput(Buttons.Y));
            inputGroup.AddInput<ButtonInputState>((int)InputCodes.PrimarySkill,
                new KeyboardButtonInput(Keys.A));

            inputGroup.GetInputList((int)InputCodes.PrimarySkill).SetGlyph(DefaultXboxGamepadGroup.GetInputGlyph(DefaultXboxGamepadGroup.InputCodes.Y));

            inputGroup.CreateInputList<ButtonInputState>((int)InputCodes.SecondarySkill, owner,
                new GamepadButtonInput(Buttons.B));
            inputGroup.AddInput<ButtonInputState>((int)InputCodes.SecondarySkill,
                new KeyboardButtonInput(Keys.S));

            inputGroup.GetInputList((int)InputCodes.SecondarySkill).SetGlyph(DefaultXboxGamepadGroup.GetInputGlyph(DefaultXboxGamepadGroup.InputCodes.B));

            inputGroup.CreateInputList<ButtonInputState>((int)InputCodes.Pause, owner,
                new GamepadButtonInput(Buttons.Start));
            inputGroup.AddInput<ButtonInputState>((int)InputCodes.Pause,
                new KeyboardButtonInput(Keys.Escape));

            inputGroup.GetInputList((int)InputCodes.Pause).SetGlyph(DefaultXboxGamepadGroup.GetInputGlyph(DefaultXboxGamepadGroup.InputCodes.Start));

            attributes = new PlayerAttributes();

            // Random.Next(n) returns 0 to n-1, so the roll picks among the enum values below
            // Count.
            PickUpPrimarySkill((PrimaryPowerUpType)GameMath.Random.Next((int)PrimaryPowerUpType.Count));
            PickUpSecondarySkill((SecondaryPowerUpType)GameMath.Random.Next((int)SecondaryPowerUpType.Count));
        }

        protected override void InitPhysics(World world, float radius)
        {
            base.InitPhysics(world, radius);

            // A dynamic body lets the LinearVelocity set in Update move the player through the
            // Farseer simulation.
            Fixture.Body.BodyType = BodyType.Dynamic;
        }

        /// <summary>
        /// Runs in this order: velocity, throw, charge start, primary skill, secondary skill, dash
        /// transitions, charge transitions, base update. A dash started this frame therefore takes
        /// its dash velocity on the next frame.
        /// </summary>
        public override void Update()
        {
            if (state == PlayerState.Alive)
            {
                long currentTime = Stage.Timer.TotalTime;

                Vector2 movement = inputGroup.GetAxis2Value((int)InputCodes.Move);
                // Normalising only lengths above 1 keeps partial analog tilt as slower movement
                // while capping diagonals: keyboard input (1,1), of length about 1.41, becomes
                // (0.707,0.707).
                if (movement.LengthSquared() > 1.0f)
                {
                    movement.Normalize();
                }

                // While charging, no velocity is assigned and no throw or new charge can begin.
                if (chargedAttackState != ChargeState.Charging)
                {
                    switch (dashState)
                    {
                        case DashState.Ready:
                        case DashState.Tired:
                            float speedFactor = 1.0f;

                            if (IsSlowedDueToDamage)
                            {
                                speedFactor = GameGlobals.PlayerDamageSlownessFactor;
                            }

                            // Speed is also scaled by the stick length; for example, with Speed 5,
                            // a slowness factor of 0.5 and full tilt, the player moves at 2.5.
                            Body.LinearVelocity = movement * (dashState == DashState.Ready ? speedFactor * attributes.Speed : speedFactor*attributes.DashTiredSpeed);
                            // Each axis keeps its last non-zero value, so facing persists when the
                            // stick is released. Input (1,0) on an orientation of (0,1) gives
                            // (1,1).
                            orientation.X = movement.X != 0 ? movement.X : orientation.X;
                            orientation.Y = movement.Y != 0 ? movement.Y : orientation.Y;
                            break;

                        case DashState.Using:
                            Body.LinearVelocity = dashDirection * attributes.DashSpeed;
                            break;
                    }

                    // No throw or charge start is possible during a dash.
                    if (dashState != DashState.Using)
                    {
                        if (inputGroup.IsPressed((int)InputCodes.Attack))
                        {
                            // A follow-up needs the last ball to have hit, no broken chain, and a
                            // hit within ThrowComboTime. Because the check is <=, a chain with
                            // MaxThrowCombo 3 throws indices 0 through 3, four balls in all.
                            bool hasAdvanceInCombo = comboAvailable 
                                && !comboBroken 
                                && currentComboCount <= attributes.MaxThrowCombo && Stage.Timer.TimeSince(lastEnemyBallHit) < GameGlobals.ThrowComboTime;

                            // A fresh throw needs no balls outstanding and ThrowFreezeTime
                            // elapsed; a qualifying follow-up needs neither.
                            if ((ballsSent == 0 && Stage.Timer.TimeSince(lastBallSent) >= GameGlobals.ThrowFreezeTime) || hasAdvanceInCombo)
                            {
                                // Returns the nearest living enemy, or null, in which case nothing
                                // is thrown.
                                Enemy target = SelectEnemyTarget(ref movement);

                                // A fresh throw restarts the chain at index 0 and clears
                                // comboBroken, even when no target is found.
                                if (!hasAdvanceInCombo)
                                {
                                    comboBroken = false;
                                    currentComboCount = 0;
                                }

                                if (target != null)
                                {
                                    lastBallSent = currentTime;

                                    if (OnThrowBall != null)
                                    {
                                        OnThrowBall(this);
                                    }

                                    // The combo index given here comes back in OnBallHit as
                                    // bullet.ComboCount and sets the hit damage.
                                    PlayerBall ball = Stage.ThrowPlayerBall(target, currentComboCount);
                                    // These subscriptions route the ball's results back into this
                                    // player's combo and outstanding-ball counters.
                                    ball.OnHit += OnBallHit;
                                    ball.OnHitPlayer += OnBallHitPlayer;

                                    ballsSent++;
                                    totalBallsSent++;
                                    currentComboCount++;
                                    comboAvailable = false;
                                }
                            }
                            else
                            {
                                // For example, pressing Attack during the freeze time breaks the
                                // chain until the next fresh throw.
                                comboBroken = true;
                            }
                        }

                        // Dash and charge share one button: with the stick centred it charges, and
                        // with movement it dashes in the dash switch below.
                        if (chargedAttackState == ChargeState.Ready && movement.LengthSquared() == 0 && inputGroup.IsPressed((int)InputCodes.Dash))
                        {
                            StartChargedAttack();
                        }

                    }
                }

                // The Stage performs the effect. The event fires and the power-up is used up even
                // for a type that falls to the default case.
                if (hasPrimaryPowerUp && inputGroup.IsPressed((int)InputCodes.PrimarySkill))
                {
                    switch(primaryPowerUp)
                    {
                        case PrimaryPowerUpType.Bomb:
                            Stage.PerformExplodeBomb();
                            break;

                        case PrimaryPowerUpType.Missiles:
                            Stage.PerformLaunchMissiles();
                            break;

                        case PrimaryPowerUpType.Molotov:
                            Stage.PerformDropMolotov();
                            break;

                        case PrimaryPowerUpType.ProximityMine:
                            Stage.PerformDropProximityMine();
                            break;

                        case PrimaryPowerUpType.TeslaTurret:
                            Stage.PerformDropTeslaTurret();
                            break;

                        case PrimaryPowerUpType.TimeBomb:
                            Stage.PerformDropTimeBomb();
                            break;

                        case PrimaryPowerUpType.Turret:
                            Stage.PerformDropTurret();
                            break;

                        default:
                            break;
                    }

                    if (OnUsePrimaryPowerUp != null)
                    {
                        OnUsePrimaryPowerUp(this, primaryPowerUp);
                    }

                    hasPrimaryPowerUp = false;
                }

                // Works like the primary skill, except that Shield is handled locally by
                // StartShield.
                if (hasSecondaryPowerUp && inputGroup.IsPressed((int)InputCodes.SecondarySkill))
                {
                    switch (secondaryPowerUp)
                    {
                        case SecondaryPowerUpType.Earthquake:
                            Stage.PerformEarthquake();
                            break;

                        case SecondaryPowerUpType.FakeBomb:
                            Stage.PerformDropFakeBomb();
                            break;

                        case SecondaryPowerUpType.FakePlayer:
                            Stage.PerformDropFakePlayer();
                            break;

                        case SecondaryPowerUpType.HealthRegen:
                            Stage.PerformHealthRegen();
                            break;

                        case SecondaryPowerUpType.Shield:
                            StartShield();
                            break;

                        case SecondaryPowerUpType.IceShield:
                            Stage.PerformIceShield();
                            break;

                        default:
                            break;
                    }

                    if (OnUseSecondaryPowerUp != null)
                    {
                        OnUseSecondaryPowerUp(this, secondaryPowerUp);
                    }

                    hasSecondaryPowerUp = false;
                }

                switch (dashState)
                {
                    case DashState.Using:
                        // The arena is centred on the origin, so with ArenaSize.X 20 the dash ends
                        // early once |x| exceeds 10.
                        if (Stage.Timer.TimeSince(dashActivationTime) > attributes.DashDuration)
                        {
                            dashState = DashState.Tired;
                            dashActivationTime = currentTime;
                        }
                        else if (Body.Position.X > 0.5f * GameGlobals.ArenaSize.X || Body.Position.X < -0.5f * GameGlobals.ArenaSize.X ||
                                 Body.Position.Y > 0.5f * GameGlobals.ArenaSize.Y || Body.Position.Y < -0.5f * GameGlobals.ArenaSize.Y)
                        {
                            dashState = DashState.Tired;
                            dashActivationTime = currentTime;
                        }

                        break;

                    case DashState.Tired:
                        if (Stage.Timer.TimeSince(dashActivationTime) > attributes.DashTiredDuration)
                        {
                            dashState = DashState.Ready;
                        }
                        break;

                    // A dash needs non-zero movement; its direction is the movement scaled to
                    // length 1, and the owner's gamepad rumbles.
                    case DashState.Ready:
                        if (movement.LengthSquared() > 0 && inputGroup.IsPressed((int)InputCodes.Dash))
                        {
                            dashState = DashState.Using;
                            dashActivationTime = currentTime;
                            dashDirection = GameMath.VectorSetLength(movement, 1.0f);

                            Gamepad.Instance(owner).vibrateFor(0.2f, 0.7f, 500);
                        }
                        break;
                }

                switch (chargedAttackState)
                {
                    case ChargeState.Charging:
                        // For example, with a first interval of 500 and an interval of 300, the
                        // count becomes 1 at 500, 2 at 800 and 3 at 1100 after the charge starts,
                        // until MaxCharge.
                        if (chargeCount == 0)
                        {
                            if (currentTime - chargeStartTime >= GameGlobals.ChargedAttackFirstInterval)
                            {
                                chargeCount = 1;
                                chargeAddTime = currentTime;

                                if (OnChargeInterval != null)
                                {
                                    OnChargeInterval(this);
                                }
                            }
                        }
                        else
                        {
                            if (currentTime - chargeAddTime >= GameGlobals.ChargedAttackInterval)
                            {
                                // Once the count reaches MaxCharge, no more interval events are
                                // raised, though chargeAddTime keeps advancing.
                                if (OnChargeInterval != null && chargeCount < attributes.MaxCharge)
                                {
                                    OnChargeInterval(this);
                                }

                                chargeCount = Math.Min(chargeCount + 1, attributes.MaxCharge);
                                chargeAddTime = currentTime;
                            }
                        }

                        // Releasing Dash launches; a release before the first interval leaves
                        // chargeCount at 0, and the launch only returns the state to Ready.
                        if (inputGroup.GetInputState<ButtonInputState>((int)InputCodes.Dash).Released)
                        {
                            LaunchChargedAttack();
                        }

                        break;

                    // After the freeze, holding A on the owner's gamepad with no movement chains
                    // straight into a new charge; otherwise the state returns to Ready.
                    case ChargeState.Tired:
                        if (currentTime - lastChargeLaunchTime >= GameGlobals.ChargedAttackFreezeTime)
                        {
                            if (GameMath.ZeroLength(movement) && Gamepad.Instance(owner).ButtonStatus(Buttons.A))
                            {
                                StartChargedAttack();
                            }
                            else
                            {
                                chargedAttackState = ChargeState.Ready;
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

            base.Update();
        }

        /// <summary>
        /// OnChargeStart is raised before the timestamps and count are reset, so handlers still see
        /// the previous values.
        /// </summary>
        private void StartChargedAttack()
        {
            chargedAttackState = ChargeState.Charging;

            if (OnChargeStart != null)
            {
                OnChargeStart(this);
            }

            chargeAddTime = chargeStartTime = Stage.Timer.TotalTime;
            chargeCount = 0;
        }

        /// <summary>
        /// The comparison is inclusive, so the shield still counts on the exact end tick.
        /// </summary>
        public bool IsShieldActive { get { return Stage.Timer.TotalTime <= shieldEndTime; } }
        /// <summary>
        /// Duration depends on the shop's secondary skill level and is measured from now, not added
        /// to any remaining time.
        /// </summary>
        private void StartShield()
        {
            shieldEndTime = Stage.Timer.TotalTime + GameGlobals.PowerUp_ShieldDuration(ShopManager.Instance.SecondarySkillLevel);
        }

        /// <summary>
        /// With at least one charge, each entity in range takes charge-scaled damage and the state
        /// becomes Tired. Counters are reset and the gamepad rumbles in both branches.
        /// </summary>
        private void LaunchChargedAttack()
        {
            if (chargeCount > 0)
            {
                lastChargeLaunchTime = Stage.Timer.TotalTime;

                // Both the radius here and the damage below come from chargeCount through
                // GameGlobals.
                var targets = Stage.EntityHash.GetNearEntities(this, GameGlobals.ChargedAttackRadius(chargeCount));

                foreach(Enemy target in targets)
                {
                    target.Damage(GameGlobals.ChargedAttackDamage(chargeCount));

                    if (OnChargedAttackHit != null)
                    {
                        OnChargedAttackHit(target, chargeCount);
                    }
                }

                if (OnChargeLaunch != null)
                {
                    OnChargeLaunch(this);
                }

                chargedAttackState = ChargeState.Tired;
            }
            else
            {
                chargedAttackState = ChargeState.Ready;
            }

            chargeCount = 0;
            chargeAddTime = 0;
            chargeStartTime = 0;

            Gamepad.Instance(owner).vibrateFor(1.0f, 0.4f, 500);
        }

        /// <summary>
        /// A linear scan for the nearest living enemy; on equal distances the earlier enemy is
        /// kept, and it returns null when none is alive.
        /// </summary>
        private Enemy SelectEnemyTarget(ref Vector2 movement)
        {
            Enemy target = null;
            float minDist = float.MaxValue;

            foreach(Enemy enemy in Stage.Enemies)
            {
                if (enemy.State == Enemy.EnemyState.Alive)
                {
                    float currentDist = Vector2.Distance(enemy.Position, Position);

                    if (target == null || currentDist < minDist)
                    {
                        target = enemy;
                        minDist = currentDist;
                    }
                }
            }

            return target;
        }

        /// <summary>
        /// The only place ballsSent decreases, which is what lets a fresh throw happen again once
        /// it reaches 0.
        /// </summary>
        void OnBallHitPlayer(PlayerBall bullet)
        {
            ballsSent--;
        }

        /// <summary>
        /// OnHit receives the raw damage. Charge, dash, shield and Protection factors then apply in
        /// turn, each truncating to int: 10 with a shield factor of 0.5 and Protection 0.9 gives 5,
        /// then 4.
        /// </summary>
        public void Damage(Enemy enemy, EnemyAttackAttributes attack, int damage)
        {
            if (OnHit != null)
            {
                OnHit(this, enemy, attack, damage);
            }

            if (chargedAttackState == ChargeState.Charging)
            {
                damage = (int)(damage * attributes.ChargeProtection);
            }

            if (dashState == DashState.Using)
            {
                damage = (int)(damage * attributes.DashProtection);
            }

            if (IsShieldActive)
            {
                damage = (int)(damage * GameGlobals.PowerUp_ShieldProtection);
            }

            damage = (int)(damage * attributes.Protection);

            // Damage equal to current health is lethal. OnDamaged still fires before Die sets
            // health to zero.
            if (attributes.Health <= damage)
            {
                if (OnDamaged != null)
                {
                    OnDamaged(this, damage);
                }

                Die();
            }
            else
            {
                lastDamage = Stage.Timer.TotalTime;

                // Shielded hits still update lastDamage but do not cause the damage slowdown.
                if (!IsShieldActive)
                {
                    lastEffectiveDamage = Stage.Timer.TotalTime;
                }

                attributes.IncHealth(-damage);
                Gamepad.Instance(owner).vibrateFor(0.5f, 0.5f, 500);

                if (OnDamaged != null)
                {
                    OnDamaged(this, damage);
                }
            }
        }

        /// <summary>
        /// Goes straight to IncHealth, skipping the reductions, events and death handling of
        /// Damage.
        /// </summary>
        public void AddHealth(int health)
        {
            attributes.IncHealth(health);
        }

        private void Die()
        {
            // The guard makes death effects and OnDeath happen only once.
            if(state != PlayerState.Dead)
            {
                // Subtracting the current health brings it to exactly zero.
                attributes.IncHealth(-attributes.Health);
                Gamepad.Instance(owner).vibrateFor(0.7f, 0.7f, 1250);
                Body.LinearVelocity = Vector2.Zero;

                state = PlayerState.Dead;

                if(OnDeath != null)
                {
                    OnDeath(this);
                }
            }
        }

        /// <summary>
        /// Only Enemy targets count. The hit damages the enemy by its combo index, then reopens the
        /// combo window and availability for the next follow-up throw.
        /// </summary>
        void OnBallHit(PlayerBall bullet, Entity target)
        {
            Enemy enemy = target as Enemy;

            if (enemy != null)
            {
                if (OnEnemyHit != null)
                {
                    OnEnemyHit(enemy, bullet.ComboCount);
                }

                enemy.Damage(GameGlobals.PlayerBulletDamage(bullet.ComboCount));

                lastEnemyBallHit = Stage.Timer.TotalTime;
                comboAvailable = true;
            }
        }
    }
}
