// Stand-in for the Quasar engine: only the members Zombie Football calls (scene graph: transform, elements, scenes).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Behaviors;
using Quasar.Elements;
using Quasar.Meshes;

namespace Quasar
{
    /// <summary>
    /// Position, rotation and scale of an element. Setting Matrix keeps that matrix as it is
    /// (with its translation taken as Translation) until Rotation or Scale is set again; setting
    /// Translation afterwards moves the kept matrix.
    /// </summary>
    public class Transform
    {
        private Vector3 translation;
        private Quaternion rotation = Quaternion.Identity;
        private Vector3 scale = Vector3.One;
        private Matrix matrix = Matrix.Identity;
        private bool hasMatrix;

        public Vector3 Translation
        {
            get { return translation; }
            set { translation = value; }
        }

        public Quaternion Rotation
        {
            get { return rotation; }
            set { rotation = value; hasMatrix = false; }
        }

        public Vector3 Scale
        {
            get { return scale; }
            set { scale = value; hasMatrix = false; }
        }

        public Matrix Matrix
        {
            get
            {
                if (hasMatrix)
                {
                    Matrix m = matrix;
                    m.Translation = translation;
                    return m;
                }
                return Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(translation);
            }
            set
            {
                matrix = value;
                translation = value.Translation;
                hasMatrix = true;
            }
        }
    }

    /// <summary>
    /// A node of the scene graph. Update runs DoUpdate on this element and then on its children
    /// every frame, visible or not; Visible only decides whether the element and its subtree are
    /// rendered.
    /// </summary>
    public class Element
    {
        private readonly Transform transform = new Transform();
        private readonly List<Element> children = new List<Element>();
        private readonly List<Behavior> behaviors = new List<Behavior>();
        private Element[] childrenSnapshot;
        private Element parent;

        public Element()
        {
            Visible = true;
        }

        public Transform Transform { get { return transform; } }

        public bool Visible { get; set; }

        public Element Parent { get { return parent; } }

        public void addChild(Element child)
        {
            if (child.parent != null)
                child.parent.removeChild(child);
            children.Add(child);
            child.parent = this;
            childrenSnapshot = null;
        }

        public void removeChild(Element child)
        {
            if (children.Remove(child))
            {
                child.parent = null;
                childrenSnapshot = null;
            }
        }

        public void addBehavior(Behavior behavior)
        {
            behaviors.Add(behavior);
        }

        /// <summary>
        /// Children as they are now; a copy, so the tree may change while it is walked.
        /// </summary>
        private Element[] Children
        {
            get
            {
                if (childrenSnapshot == null)
                    childrenSnapshot = children.ToArray();
                return childrenSnapshot;
            }
        }

        public void Update()
        {
            DoUpdate();
            foreach (Element child in Children)
                child.Update();
        }

        protected virtual void DoUpdate()
        {
        }

        /// <summary>
        /// Renders this element and its subtree when it and all its ancestors are visible.
        /// </summary>
        public void Render()
        {
            for (Element e = parent; e != null; e = e.parent)
            {
                if (!e.Visible)
                    return;
            }
            RenderTree();
        }

        internal void RenderTree()
        {
            if (!Visible)
                return;
            DoRender();
            foreach (Element child in Children)
                child.RenderTree();
        }

        protected virtual void DoRender()
        {
        }

        public virtual void Dispose()
        {
            foreach (Element child in Children)
                child.Dispose();
        }
    }

    /// <summary>
    /// An element with meshes. Rendering a mesh draws nothing; text meshes print their text.
    /// </summary>
    public class RenderItem : Element
    {
        private readonly List<Mesh> meshes = new List<Mesh>();

        public RenderItem()
        {
        }

        public RenderItem(Mesh mesh)
        {
            addMesh(mesh);
        }

        public void addMesh(Mesh mesh)
        {
            meshes.Add(mesh);
        }

        protected override void DoRender()
        {
            foreach (Mesh mesh in meshes)
                mesh.Render();
        }
    }

    /// <summary>
    /// A list of root elements with a camera and lights. A disabled scene neither updates nor
    /// renders its elements.
    /// </summary>
    public class Scene
    {
        private readonly List<Element> elements = new List<Element>();
        private readonly List<Light> lights = new List<Light>();

        public Scene()
        {
            Enabled = true;
        }

        public Camera Camera { get; set; }

        public bool Enabled { get; set; }

        public void Add(Element element)
        {
            elements.Add(element);
        }

        public void addLight(Light light)
        {
            lights.Add(light);
        }

        public virtual void Update()
        {
            if (!Enabled)
                return;
            foreach (Element element in elements.ToArray())
                element.Update();
        }

        public virtual void Render()
        {
            if (!Enabled)
                return;
            foreach (Element element in elements.ToArray())
                element.RenderTree();
        }

        public virtual void Dispose()
        {
            foreach (Element element in elements.ToArray())
                element.Dispose();
        }
    }

    /// <summary>
    /// Look-up by name used by the asset managers (TextureManager.Textures[...], ...).
    /// </summary>
    public sealed class NamedLookup<T>
    {
        private readonly Func<string, T> lookup;

        public NamedLookup(Func<string, T> lookup)
        {
            this.lookup = lookup;
        }

        public T this[string name]
        {
            get { return lookup(name); }
        }
    }
}
