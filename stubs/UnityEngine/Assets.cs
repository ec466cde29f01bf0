// Stand-in for UnityEngine's asset types: TextAsset (text/bytes) and blank art placeholders (Sprite, textures, AudioClip, Material, Font).
using System.Text;
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public byte[] bytes => (byte[])m_bytes.Clone();
        public string text => Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        internal Texture2D() { }
    }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
        internal RenderTexture() { }
        public int antiAliasing { get; set; } = 1;
    }
    public sealed class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; internal set; }
    }
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        /// <summary>
        /// Always 0 in this stub, unlike Unity, which gives the clip's duration in seconds, so
        /// AudioSource.isPlaying turns false at once unless the source loops.
        /// </summary>
        public float length => 0;
    }
    public class Material : Object { internal Material() { } }
    public class Font : Object { internal Font() { } }
}
