// Stand-in for the Unity engine's renderers, materials, textures, sprites and text meshes: they keep state only; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
        // Host call: a scene's material.
        public Material()
        {
        }

        internal Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
        }

        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Renderer : Component
    {
        private Material shared;
        private Material own;

        // Host call: the material a scene gives the renderer.
        public Material sharedMaterial
        {
            set { shared = value; own = null; }
        }

        // The first read gives this renderer its own copy, so changes don't reach others sharing the material.
        public Material material
        {
            get
            {
                if (own == null)
                {
                    own = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material();
                }
                return own;
            }
            set { own = value; }
        }

        public Material[] materials
        {
            get { return own != null || shared != null ? new[] { material } : new Material[0]; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { private get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public enum TextureFormat
    {
        DXT1
    }

    public class Texture2D : Texture
    {
        internal byte[] imageBytes;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void Compress(bool highQuality)
        {
        }

        // Keeps the encoded image; a PNG header also gives the size.
        internal void SetImage(byte[] bytes)
        {
            imageBytes = bytes;
            if (bytes.Length >= 24 && bytes[0] == 0x89 && bytes[1] == (byte)'P' && bytes[2] == (byte)'N' && bytes[3] == (byte)'G')
            {
                width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
            }
        }
    }
}
