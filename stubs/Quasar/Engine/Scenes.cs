// Stand-in for the Quasar engine: only the members Zombie Football calls (cameras, lights, 2D and post-process scenes, render passes, behaviours, debug geometry).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Elements.Cameras;
using Quasar.Meshes;
using Quasar.Shaders;

namespace Quasar.Elements
{
    /// <summary>
    /// A camera element: the view is cameraTransform.Matrix, the projection is projection. Both
    /// are only kept.
    /// </summary>
    public class Camera : Element
    {
        protected Matrix projection = Matrix.Identity;
        protected Transform cameraTransform = new Transform();
    }

    public class Light
    {
        public Vector3 Ambient { get; set; }
    }
}

namespace Quasar.Elements.Cameras
{
    /// <summary>
    /// The virtual HUD resolution (1280 x 720, origin at the screen centre, +Y up).
    /// </summary>
    public static class Camera2D
    {
        public static float PseudoBackBufferWidth { get { return 1280f; } }

        public static float PseudoBackBufferHeight { get { return 720f; } }

        public static Vector2 PseudoBackBufferSize
        {
            get { return new Vector2(PseudoBackBufferWidth, PseudoBackBufferHeight); }
        }
    }

    /// <summary>
    /// A fixed orthographic camera over the pseudo back buffer.
    /// </summary>
    public class StaticCamera2D : Camera
    {
        public StaticCamera2D()
        {
            projection = Matrix.CreateOrthographic(Camera2D.PseudoBackBufferWidth, Camera2D.PseudoBackBufferHeight, -1000f, 1000f);
        }
    }
}

namespace Quasar.Scenes
{
    /// <summary>
    /// A scene seen through a StaticCamera2D.
    /// </summary>
    public class Scene2D : Scene
    {
        public Scene2D()
        {
            Camera = new StaticCamera2D();
        }
    }

    /// <summary>
    /// The full-screen quad of a PostprocessScene: the source texture, the shader, and the
    /// values passed to the shader (Material.FloatParameters, Diffuse). Only kept.
    /// </summary>
    public class PostProcess : Mesh
    {
        public PostProcess(Texture2D source, Shader shader)
        {
            Source = source;
            Shader = shader;
        }

        public Texture2D Source { get; private set; }

        public Material Material { get { return FirstMaterial; } }
    }

    /// <summary>
    /// Presents a texture through a shader. Draws nothing.
    /// </summary>
    public class PostprocessScene : Scene2D
    {
        private readonly PostProcess postProcess;

        public PostprocessScene(Texture2D source, Shader shader)
        {
            postProcess = new PostProcess(source, shader);
        }

        public PostProcess PostProcess { get { return postProcess; } }
    }
}

namespace Quasar.Render
{
    /// <summary>
    /// A render pass over its source scenes; it only keeps them (the sections render their
    /// scenes, and nothing is drawn). RenderTarget stays null.
    /// </summary>
    public class RenderPass2D
    {
        private readonly List<Scene> sources = new List<Scene>();

        public RenderPass2D(bool useRenderTarget)
        {
        }

        public bool MustClearColor { get; set; }

        public bool MustClearDepth { get; set; }

        public RenderTarget2D RenderTarget { get; protected set; }

        public void addSource(Scene scene)
        {
            sources.Add(scene);
        }

        /// <summary>
        /// Removes every source.
        /// </summary>
        public void Clear()
        {
            sources.Clear();
        }
    }

    public class RenderProcess
    {
        private readonly RenderPass2D pass;

        public RenderProcess(RenderPass2D pass)
        {
            this.pass = pass;
        }
    }
}

namespace Quasar.Render.Passes
{
    /// <summary>
    /// An off-screen pass with multisampling; here a plain RenderPass2D.
    /// </summary>
    public class AntialiasRenderPass : RenderPass2D
    {
        public AntialiasRenderPass(Vector2 size, int samples)
            : base(true)
        {
        }
    }
}

namespace Quasar.Behaviors
{
    /// <summary>
    /// Something attached to an element with addBehavior. Kept, does nothing.
    /// </summary>
    public class Behavior
    {
    }

    /// <summary>
    /// Turns its owner to face the camera; nothing is drawn, so it does nothing.
    /// </summary>
    public class SphericalBillboardBehavior : Behavior
    {
    }
}

namespace Quasar.Physics
{
    /// <summary>
    /// Debug shapes; nothing is drawn.
    /// </summary>
    public static class DebugGeometry
    {
        public static void Render()
        {
        }

        public static void Clear()
        {
        }
    }
}
