/*
 * A pickup entity that a stage places, times out and reuses. GetRandomDropType picks a category by
 * weighted roll. Init stamps the spawn time, id and category, and rolls a skill subtype for skill
 * drops. Update removes the drop through the stage once its lifespan has passed. The physics
 * fixture reports player contacts through OnPickUp, and Release clears that event and the id
 * before the entity is reused.
 */
using Microsoft.Xna.Framework;
using Quasar.Global;
using System;
using System.Collections.Generic;
using ZombieFootball.Config;
using FarseerPhysics.Dynamics;

namespace ZombieFootball.Logic
{
    class ItemDrop : ReusableEntity
    {
        public enum DropType
        {
            Score,
            Money,
            Health,
            PrimarySkill,
            SecondarySkill
        }

        /// <summary>
        /// Treats the five weights as a cumulative table: the roll is tested against each weight in
        /// order and reduced by it whenever it is not below. With a score weight of 2 and a money
        /// weight of 1, a roll of 2.5 skips Score, drops to 0.5 and returns Money. A roll still
        /// left after all five weights gives Health.
        /// </summary>
        public static DropType GetRandomDropType()
        {
            float totalValue = 7.55f;
            float value = GameMath.Random.NextFloat(totalValue);

            if (value < GameGlobals.RandomDropScoreWeight)
                return DropType.Score;

            value -= GameGlobals.RandomDropScoreWeight;
            if(value < GameGlobals.RandomDropMoneyWeight)
                return DropType.Money;

            value -= GameGlobals.RandomDropMoneyWeight;
            if (value < GameGlobals.RandomDropHealthWeight)
                return DropType.Health;

            value -= GameGlobals.RandomDropHealthWeight;
            if (value < GameGlobals.RandomDropPrimarySkillWeight)
                return DropType.PrimarySkill;

            value -= GameGlobals.RandomDropPrimarySkillWeight;
            if (value < GameGlobals.RandomDropSecondarySkillWeight)
                return DropType.SecondarySkill;

            return DropType.Health;
        }

        DropType itemType;
        PrimaryPowerUpType primarySkillType;
        SecondaryPowerUpType secondarySkillType;
        long appearTime;
        int id;

        public DropType ItemType
        {
            get { return itemType; }
        }

        public PrimaryPowerUpType PrimarySkillType
        {
            get { return primarySkillType; }
        }

        public SecondaryPowerUpType SecondarySkillType
        {
            get { return secondarySkillType; }
        }

        public int Id
        {
            get { return id; }
        }

        public delegate void ItemDropHandler(ItemDrop drop, Player player);

        public event ItemDropHandler OnPickUp;

        public ItemDrop(Stage stage)
            : base(stage, GameGlobals.ItemDropRadius)
        {
        }

        protected override void InitPhysics(FarseerPhysics.Dynamics.World world, float radius)
        {
            base.InitPhysics(world, radius);
            // Must follow the base call, which sets up the Fixture this handler is attached to.
            Fixture.OnCollision += OnCollision;
        }

        /// <summary>
        /// Returning false makes Farseer ignore the contact, so only fixtures whose UserData is a
        /// Player collide with the drop and raise OnPickUp.
        /// </summary>
        bool OnCollision(Fixture f1, Fixture f2, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            Player player = f2.UserData as Player;
            if (player == null)
                return false;

            if (OnPickUp != null)
                OnPickUp(this, player);

            return true;
        }

        public void Init(Vector2 position, int id, DropType itemType)
        {
            Init(position);

            appearTime = Stage.Timer.TotalTime;
            this.id = id;
            this.itemType = itemType;

            // Count bounds the roll, so the subtype is one of the enum values below Count; each
            // skill field is set only for its matching drop type.
            if (itemType == DropType.PrimarySkill)
                this.primarySkillType = (PrimaryPowerUpType)GameMath.Random.Next((int)PrimaryPowerUpType.Count);

            if (itemType == DropType.SecondarySkill)
                this.secondarySkillType = (SecondaryPowerUpType)GameMath.Random.Next((int)SecondaryPowerUpType.Count);
        }

        public override void Update()
        {
            // Expiry is checked before base.Update, which still runs on the frame the drop is
            // removed.
            if (Stage.Timer.TimeSince(appearTime) > GameGlobals.ItemDropLifespan)
                Stage.RemoveDropItem(this);

            base.Update();
        }

        public override void Release()
        {
            // Clearing subscribers stops a reused drop from notifying the listeners of its
            // previous use.
            OnPickUp = null;
            id = 0;
            base.Release();
        }
    }
}
