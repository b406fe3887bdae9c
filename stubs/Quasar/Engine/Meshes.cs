// Stand-in for the Quasar engine: only the members Zombie Football calls (meshes, materials, text, 2D items, HUD panels).
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Shaders;

namespace Quasar.Meshes
{
    /// <summary>
    /// Surface values of a mesh; only kept.
    /// </summary>
    public class Material
    {
        private readonly List<float> floatParameters = new List<float>();

        public Material()
        {
            Diffuse = Vector3.One;
        }

        public Vector3 Diffuse { get; set; }

        public Vector3 Specular { get; set; }

        public Texture2D Texture { get; set; }

        /// <summary>
        /// Pixels with a lower alpha would be discarded.
        /// </summary>
        public float AlphaTest { get; set; }

        public bool ForcedAlpha { get; private set; }

        public List<float> FloatParameters { get { return floatParameters; } }

        public void SetForcedAlpha(bool forced)
        {
            ForcedAlpha = forced;
        }
    }

    /// <summary>
    /// Base of every mesh. Rendering a mesh draws nothing; text meshes print their text.
    /// </summary>
    public class Mesh
    {
        private readonly Material firstMaterial = new Material();

        public Mesh()
        {
            Alpha = 1f;
        }

        public Material FirstMaterial { get { return firstMaterial; } }

        /// <summary>
        /// The diffuse colour of the first material.
        /// </summary>
        public Vector3 Diffuse
        {
            get { return firstMaterial.Diffuse; }
            set { firstMaterial.Diffuse = value; }
        }

        public Shader Shader { get; set; }

        /// <summary>
        /// 2D offset in the mesh's plane.
        /// </summary>
        public Vector2 Offset { get; set; }

        public float Alpha { get; set; }

        /// <summary>
        /// Called when the owning RenderItem renders (it and its ancestors visible).
        /// </summary>
        internal virtual void Render()
        {
        }
    }

    /// <summary>
    /// Models by name; any name gives a new blank mesh.
    /// </summary>
    public static class MeshManager
    {
        private static readonly NamedLookup<Mesh> meshes = new NamedLookup<Mesh>(name => new Mesh());

        public static NamedLookup<Mesh> Meshes { get { return meshes; } }
    }

    /// <summary>
    /// A quad of Size centred on its origin plus Offset.
    /// </summary>
    public class Sized2DRectangleMesh : Mesh
    {
        public Sized2DRectangleMesh(Vector2 size, Texture2D texture)
        {
            Size = size;
            Texture = texture;
        }

        public Sized2DRectangleMesh(Vector2 size, Vector3 colour)
        {
            Size = size;
            Diffuse = colour;
        }

        public Vector2 Size { get; set; }

        public Texture2D Texture
        {
            get { return FirstMaterial.Texture; }
            set { FirstMaterial.Texture = value; }
        }
    }

    /// <summary>
    /// A nine-slice frame of the given size and texture borders (pixels).
    /// </summary>
    public class BorderedRectangle : Mesh
    {
        public BorderedRectangle(Texture2D texture, Vector2 size, int left, int top, int right, int bottom)
        {
            FirstMaterial.Texture = texture;
            Size = size;
        }

        public Vector2 Size { get; private set; }
    }
}

namespace Quasar.Meshes.Text
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }

    public class FontInfo
    {
        public FontInfo()
        {
            LineHeight = 32f;
        }

        public float LineHeight { get; set; }
    }

    /// <summary>
    /// A placeholder font: there is no art, so it only carries its FontInfo.
    /// </summary>
    public class Font
    {
        private readonly FontInfo fontInfo = new FontInfo();

        public FontInfo FontInfo { get { return fontInfo; } }
    }

    public class TextDrawProperties
    {
        public TextDrawProperties(HorizontalAlignment horizontalAlignment)
            : this(1f, Vector2.Zero, horizontalAlignment)
        {
        }

        public TextDrawProperties(float scale, Vector2 position, HorizontalAlignment horizontalAlignment)
        {
            Scale = scale;
            Position = position;
            HorizontalAlignment = horizontalAlignment;
        }

        public float Scale { get; set; }

        public Vector2 Position { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }
    }

    public class TextBoxDrawProperties
    {
        public TextBoxDrawProperties(HorizontalAlignment horizontalAlignment, Vector2 boxSize, float scale, VerticalAlignment verticalAlignment, Vector2 position)
        {
            HorizontalAlignment = horizontalAlignment;
            BoxSize = boxSize;
            Scale = scale;
            VerticalAlignment = verticalAlignment;
            Position = position;
        }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public Vector2 BoxSize { get; set; }

        public float Scale { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public Vector2 Position { get; set; }
    }

    /// <summary>
    /// A mesh of text: Text and the StringBuilder are the same buffer. Its console display: when
    /// rendered, it prints "[text] &lt;text&gt;" if the text differs from the last text it printed
    /// (empty text prints nothing).
    /// </summary>
    public abstract class TextMeshBase : Mesh
    {
        private readonly StringBuilder builder;
        private string shown = "";

        protected TextMeshBase(int capacity)
        {
            builder = new StringBuilder(Math.Max(capacity, 1));
        }

        protected StringBuilder Builder { get { return builder; } }

        public string Text
        {
            get { return builder.ToString(); }
            set
            {
                builder.Length = 0;
                builder.Append(value);
            }
        }

        internal override void Render()
        {
            if (IsShown())
                return;
            shown = builder.ToString();
            if (shown.Length > 0)
                Console.WriteLine("[text] " + shown.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '));
        }

        private bool IsShown()
        {
            if (builder.Length != shown.Length)
                return false;
            for (int i = 0; i < shown.Length; i++)
            {
                if (builder[i] != shown[i])
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// One line of text; what the StringBuilder holds is what is shown.
    /// </summary>
    public class TextMesh : TextMeshBase
    {
        public TextMesh(Font font, TextDrawProperties properties, int capacity)
            : this(font, properties, capacity, false)
        {
        }

        public TextMesh(Font font, TextDrawProperties properties, int capacity, bool dynamic)
            : base(capacity)
        {
            Font = font;
            Properties = properties;
            Scale = properties == null ? 1f : properties.Scale;
        }

        public Font Font { get; private set; }

        public TextDrawProperties Properties { get; private set; }

        public float Scale { get; set; }

        public StringBuilder StringBuilder { get { return Builder; } }
    }

    /// <summary>
    /// Word-wrapped text inside a box; shown like a TextMesh.
    /// </summary>
    public class TextBoxMesh : TextMeshBase
    {
        public TextBoxMesh(Font font, TextBoxDrawProperties properties)
            : base(16)
        {
            Font = font;
            Properties = properties;
            LineSpacing = 1f;
        }

        public Font Font { get; private set; }

        public TextBoxDrawProperties Properties { get; private set; }

        public float LineSpacing { get; set; }
    }
}

namespace Quasar.Items._2D
{
    /// <summary>
    /// A textured or coloured quad as an element.
    /// </summary>
    public class Rectangle : RenderItem
    {
        private readonly Sized2DRectangleMesh rectangleMesh;

        public Rectangle(Texture2D texture, Vector2 size)
        {
            rectangleMesh = new Sized2DRectangleMesh(size, texture);
            addMesh(rectangleMesh);
        }

        public Rectangle(Vector2 size, Vector3 colour)
        {
            rectangleMesh = new Sized2DRectangleMesh(size, colour);
            addMesh(rectangleMesh);
        }

        public Sized2DRectangleMesh RectangleMesh { get { return rectangleMesh; } }

        public Mesh Mesh { get { return rectangleMesh; } }
    }

    /// <summary>
    /// A text as an element (an item holding one TextMesh).
    /// </summary>
    public class BasicText : RenderItem
    {
        private readonly TextMesh textMesh;

        public BasicText(Font font, TextDrawProperties properties, int capacity)
        {
            textMesh = new TextMesh(font, properties, capacity);
            addMesh(textMesh);
        }

        public string Text
        {
            get { return textMesh.Text; }
            set { textMesh.Text = value; }
        }

        public Vector3 Diffuse
        {
            get { return textMesh.Diffuse; }
            set { textMesh.Diffuse = value; }
        }
    }
}

namespace Quasar.GameUtils.Meshes
{
    /// <summary>
    /// A dialog background panel of the given size.
    /// </summary>
    public class HUDRectangle : Mesh
    {
        public HUDRectangle(Vector2 size)
        {
            Size = size;
        }

        public Vector2 Size { get; private set; }
    }

    /// <summary>
    /// An inner detail panel of the given size.
    /// </summary>
    public class HUDDetailRectangle : Mesh
    {
        public HUDDetailRectangle(Vector2 size)
        {
            Size = size;
        }

        public Vector2 Size { get; private set; }
    }
}
