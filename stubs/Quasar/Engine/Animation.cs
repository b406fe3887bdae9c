// Stand-in for the Quasar engine: only the members Zombie Football calls (sprite animations, without frames).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes;

namespace Quasar.Animation
{
    /// <summary>
    /// A named clip. There is no art, so the clips are placeholders made from the name:
    /// "die*" has priority 2 and holds its last frame (never ends); "attack*", "throw*" and
    /// "kick*" have priority 1 and end after 500 ms; any other name (run, idle, dash, charge...)
    /// has priority 0 and loops.
    /// </summary>
    public class SpriteAnimation
    {
        private const long OneShotDuration = 500;

        public SpriteAnimation(string name)
        {
            Name = name;
            if (name.StartsWith("die", StringComparison.Ordinal))
            {
                Priority = 2;
            }
            else if (name.StartsWith("attack", StringComparison.Ordinal) || name.StartsWith("throw", StringComparison.Ordinal)
                || name.StartsWith("kick", StringComparison.Ordinal))
            {
                Priority = 1;
                Duration = OneShotDuration;
            }
        }

        public string Name { get; private set; }

        public int Priority { get; private set; }

        /// <summary>
        /// Milliseconds until a one-shot clip ends; 0 for clips that never end.
        /// </summary>
        public long Duration { get; private set; }
    }

    /// <summary>
    /// The playback of one clip. Once a one-shot clip has ended its priority drops to 0, so
    /// run or idle can replace it.
    /// </summary>
    public struct SpriteAnimationState
    {
        private readonly SpriteAnimation animation;
        private long elapsed;

        public SpriteAnimationState(SpriteAnimation animation)
        {
            this.animation = animation;
            elapsed = 0;
        }

        public string Id { get { return animation == null ? null : animation.Name; } }

        public int Priority
        {
            get
            {
                if (animation == null || (animation.Duration > 0 && elapsed >= animation.Duration))
                    return 0;
                return animation.Priority;
            }
        }

        /// <summary>
        /// Advances the clip by the given milliseconds.
        /// </summary>
        public void Update(long milliseconds)
        {
            elapsed += milliseconds;
        }
    }

    /// <summary>
    /// A set of clips by name; any name gives a placeholder clip (the same object each time).
    /// </summary>
    public class SpriteAnimationSet
    {
        private readonly Dictionary<string, SpriteAnimation> animations = new Dictionary<string, SpriteAnimation>();

        private SpriteAnimationSet(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public static SpriteAnimationSet Load(string name)
        {
            return new SpriteAnimationSet(name);
        }

        public SpriteAnimation GetAnimation(string name)
        {
            SpriteAnimation animation;
            if (!animations.TryGetValue(name, out animation))
            {
                animation = new SpriteAnimation(name);
                animations.Add(name, animation);
            }
            return animation;
        }
    }

    /// <summary>
    /// Sets by name, loaded once through SpriteAnimationSet.Load.
    /// </summary>
    public static class SpriteAnimationManager
    {
        private static readonly Dictionary<string, SpriteAnimationSet> sets = new Dictionary<string, SpriteAnimationSet>();
        private static readonly NamedLookup<SpriteAnimationSet> lookup = new NamedLookup<SpriteAnimationSet>(Get);

        public static NamedLookup<SpriteAnimationSet> Sets { get { return lookup; } }

        private static SpriteAnimationSet Get(string name)
        {
            SpriteAnimationSet set;
            if (!sets.TryGetValue(name, out set))
            {
                set = SpriteAnimationSet.Load(name);
                sets.Add(name, set);
            }
            return set;
        }
    }

    /// <summary>
    /// A quad showing the current frame of a sprite sheet; keeps the last state it was given.
    /// </summary>
    public class SpriteAnimationMesh : Mesh
    {
        private SpriteAnimationState state;

        public SpriteAnimationMesh(SpriteAnimationSet set, Texture2D sheet, Vector2 size)
        {
            Set = set;
            FirstMaterial.Texture = sheet;
            Size = size;
        }

        public SpriteAnimationSet Set { get; private set; }

        public Vector2 Size { get; private set; }

        public void UpdateAnimation(ref SpriteAnimationState state)
        {
            this.state = state;
        }
    }
}
