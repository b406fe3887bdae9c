/*
 * Shows floating "x" combo labels above enemies the player hits while a combo is running. The
 * constructor builds a fixed ring of ComboEntry children and subscribes to the player's OnEnemyHit
 * event. Each hit with a positive combo count restarts the next entry in the ring, so up to ten
 * labels can animate at once and the eleventh hit reuses the oldest. Each entry then animates
 * itself in DoUpdate from the timer value recorded by Reset: it rises, pulses in size and fades
 * out over its fixed lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Behaviors;
using Quasar.Global;
using Quasar.Meshes.Text;
using ZombieFootball.Logic;
using ZombieFootball.Logic.Mode.Arcade;
using ZombieFootball.Template;

namespace ZombieFootball.Items.Game
{
    class ComboItem : RenderItem
    {
        private const int Entries = 10;
        private int nextIndex;

        public ComboItem(Stage stage)
        {
            // One billboard behavior instance is shared by every entry, so all labels face the
            // camera the same way.
            SphericalBillboardBehavior billboard = new SphericalBillboardBehavior();

            for (int i = 0; i < Entries; i++)
            {
                ComboEntry entry = new ComboEntry();
                entry.addBehavior(billboard);
                entries.Add(entry);
                this.addChild(entry);
            }

            stage.Player.OnEnemyHit += OnEnemyHit;
        }

        private void OnEnemyHit(Enemy target, int comboCount)
        {
            if (comboCount > 0)
            {
                // The label shows comboCount + 1, so a count of 1 is displayed as "x2"; a count of
                // zero or less shows nothing.
                entries[nextIndex].Reset(target, comboCount + 1);
                // Wraps 9 back to 0, so entries are reused round-robin.
                nextIndex = (nextIndex + 1) % Entries;
            }
        }

        public override void Dispose()
        {
            if (this.entries != null)
            {
                this.entries.Clear();
                this.entries = null;
            }

            base.Dispose();
        }

        private class ComboEntry : RenderItem
        {
            private const long Duration = 500;

            private long activationTime;
            private TextMesh text;

            public ComboEntry()
            {
                text = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(HorizontalAlignment.Center),
                    Entries, true);
                text.Scale = 0.0175f;
                text.FirstMaterial.SetForcedAlpha(true);
                text.Diffuse = new Vector3(1, 1, 0);
                this.addMesh(text);

                // -1 marks an entry that was never started, and DoUpdate keeps it hidden until
                // Reset sets a real start time.
                activationTime = -1;
            }

            protected override void DoUpdate()
            {
                long delta = Quasar.Global.Timer.DefaultTimer.TotalTime - activationTime;
                this.Visible = activationTime != -1 && delta <= Duration;

                if (this.Visible)
                {
                    // Offset climbs 1.2 per 1000 timer units, so at delta 500 the label has risen
                    // 0.6.
                    text.Offset = new Vector2(0, 1.2f * delta * 0.001f);

                    float percent = (float)(delta) / Duration;
                    // Alpha stays 1 for the first half, then falls linearly: at delta 375, percent
                    // is 0.75 and alpha is 1 - 0.5 = 0.5, and at delta 500 it reaches 0.
                    float alpha = 1 - Math.Max(0, (percent - 0.5f) * 2);
                    text.Alpha = alpha;

                    //scale up and then down fast.
                    if (percent < 0.25f)
                    {
                        // The first quarter (delta up to 125) feeds GameMath.Interpolate a 0-to-1
                        // fraction from 0.0175 to 0.025, and the remaining three quarters feed a
                        // second 0-to-1 fraction back down.
                        text.Scale = GameMath.Interpolate(0.0175f, 0.025f, percent / 0.25f);
                    }
                    else
                    {
                        text.Scale = GameMath.Interpolate(0.025f, 0.0175f, (percent -0.25f) / 0.75f);
                    }
                }

                base.DoUpdate();
            }

            public void Reset(Enemy target, int combo)
            {
                this.activationTime = Quasar.Global.Timer.DefaultTimer.TotalTime;
                // Places the label at the target, raised by 0.9 of its size plus a term based on
                // the font's line height, and 0.1 forward on z.
                this.Transform.Translation = target.WorldPosition + new Vector3(0, target.Attributes.Size * 0.9f + ExtendedGameTemplate.HUDFont.FontInfo.LineHeight * 0.02f * 0.45f, 0.1f);
                // Setting Length to 0 clears and reuses the mesh's StringBuilder instead of
                // building a new string.
                text.StringBuilder.Length = 0;
                text.StringBuilder.Append("x");
                text.StringBuilder.AppendNumber(combo);
                // Combo 1 is yellow, and the colour reaches red at the top ThrowCombo level.
                text.Diffuse = Vector3.Lerp(new Vector3(1, 1, 0), new Vector3(1, 0, 0), (combo - 1f) / (GameGlobals.MaxThrowCombo(ShopManager.MAX_LEVEL) - 1));
            }
        }

        private List<ComboEntry> entries = new List<ComboEntry>(Entries);
    }
}
