// Stand-in for the Quasar engine: only the members Zombie Football calls (placeholder assets: particles, sounds, textures, shaders, XML source).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;

namespace Quasar.Particles
{
    /// <summary>
    /// A particle system element; nothing is emitted or drawn.
    /// </summary>
    public class ParticleSystem : Element
    {
        public ParticleSystem(string name)
        {
            Name = name;
            EnableEmitters = true;
        }

        public string Name { get; private set; }

        public bool EnableEmitters { get; set; }

        /// <summary>
        /// A new system for any name.
        /// </summary>
        public static ParticleSystem Load(string name)
        {
            return new ParticleSystem(name);
        }

        public void Burst()
        {
        }

        public void Burst(Vector3 position)
        {
        }
    }
}

namespace Quasar.Audios
{
    /// <summary>
    /// One voice of a sound effect (the effect may be null).
    /// </summary>
    public class SimpleAudio : Audio
    {
        public SimpleAudio(SoundEffect soundEffect)
        {
            SoundEffect = soundEffect;
        }

        public SoundEffect SoundEffect { get; private set; }
    }

    /// <summary>
    /// A sound effect on a number of voices (the effect may be null).
    /// </summary>
    public class PooledAudio : Audio
    {
        public PooledAudio(SoundEffect soundEffect)
            : this(soundEffect, 1)
        {
        }

        public PooledAudio(SoundEffect soundEffect, int voices)
        {
            SoundEffect = soundEffect;
            Voices = voices;
        }

        public SoundEffect SoundEffect { get; private set; }

        public int Voices { get; private set; }
    }

    /// <summary>
    /// Plays one of its effects, chosen at random, on each Start.
    /// </summary>
    public class GroupedAudio : Audio
    {
        private readonly List<SoundEffect> soundEffects = new List<SoundEffect>();

        public void AddAudio(SoundEffect soundEffect)
        {
            soundEffects.Add(soundEffect);
        }
    }

    /// <summary>
    /// Sound effects by name: there are no sounds, so every name gives null.
    /// </summary>
    public static class SoundEffectManager
    {
        private static readonly NamedLookup<SoundEffect> soundEffects = new NamedLookup<SoundEffect>(name => null);

        public static NamedLookup<SoundEffect> SoundEffects { get { return soundEffects; } }
    }
}

namespace Quasar.Textures
{
    /// <summary>
    /// Textures by name: every name gives one shared blank 1x1 texture while
    /// Engine.GraphicsDevice is set, else null.
    /// </summary>
    public static class TextureManager
    {
        private static readonly NamedLookup<Texture2D> textures = new NamedLookup<Texture2D>(name => Placeholder());
        private static Texture2D placeholder;

        public static NamedLookup<Texture2D> Textures { get { return textures; } }

        private static Texture2D Placeholder()
        {
            GraphicsDevice device = Engine.GraphicsDevice;
            if (device == null)
                return null;
            if (placeholder == null || placeholder.IsDisposed || placeholder.GraphicsDevice != device)
            {
                placeholder = new Texture2D(device, 1, 1);
                placeholder.SetData(new[] { Color.White });
            }
            return placeholder;
        }
    }
}

namespace Quasar.Shaders
{
    /// <summary>
    /// A placeholder shader; it only has its name.
    /// </summary>
    public class Shader
    {
        public Shader(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Shaders by name; any name gives a placeholder, the same one for the same name.
    /// </summary>
    public static class ShaderManager
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly NamedLookup<Shader> lookup = new NamedLookup<Shader>(Get);

        public static NamedLookup<Shader> Shaders { get { return lookup; } }

        private static Shader Get(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader(name);
                shaders.Add(name, shader);
            }
            return shader;
        }
    }
}

namespace Quasar.ContentPipeline
{
    /// <summary>
    /// The text of an XML asset (loaded by Engine.ContentManager).
    /// </summary>
    public class XmlSource
    {
        public XmlSource(string xmlCode)
        {
            XmlCode = xmlCode;
        }

        public string XmlCode { get; private set; }
    }
}
