/*
 * Gives each fake-bomb power-up entity a timed life. AttachToPowerUp records the stage time in a
 * pooled record keyed by entity Id. Update removes the entity from the stage once the lifespan for
 * the current secondary skill level has passed. DetachFromPowerUp returns the record to the pool
 * and forgets the Id. One AI instance can hold records for several entities at once.
 */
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

namespace ZombieFootball.Logic.PowerUp
{
    class FakeBombAI : PowerUpAI
    {
        class FakeBombData
        {
            public long startTime;

            public void Initialize(long startTime)
            {
                this.startTime = startTime;
            }
        }

        Dictionary<int, FakeBombData> entityData = new Dictionary<int, FakeBombData>(10);

        public FakeBombAI()
        {

        }

        public override void AttachToPowerUp(PowerUpEntity entity, object parameters)
        {
            FakeBombData data = Pool<FakeBombData>.Fetch();
            data.Initialize(entity.Stage.Timer.TotalTime);

            // Dictionary.Add throws if the same Id is attached twice without a detach in between.
            entityData.Add(entity.Id,data);
            base.AttachToPowerUp(entity, parameters);
        }

        public override void DetachFromPowerUp(PowerUpEntity entity)
        {
            FakeBombData data;
            // An Id that was never attached is skipped without error.
            if (entityData.TryGetValue(entity.Id, out data))
                Pool<FakeBombData>.Insert(data);
            entityData.Remove(entity.Id);
            base.DetachFromPowerUp(entity);
        }

        public override void Update(PowerUpEntity entity)
        {
            // The indexer throws KeyNotFoundException if Update runs for an entity that was never
            // attached.
            FakeBombData data = entityData[entity.Id];

            // The skill level is read on every update, so a level change alters the lifespan of
            // bombs already placed.
            if (entity.Stage.Timer.TimeSince(data.startTime) > GameGlobals.PowerUp_FakeBombLifespan(ShopManager.Instance.SecondarySkillLevel))
                entity.Stage.RemovePowerUpEntity(entity);
        }
    }
}
