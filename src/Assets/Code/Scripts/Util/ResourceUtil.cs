/*
 * Classifies Unity assets into ResourceManifest categories and formats byte counts as megabytes.
 */
using GalsaNia.BlackMirror.ResourceSystem;
using static GalsaNia.BlackMirror.ResourceSystem.ResourceManifest;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util
{
    public static class ResourceUtil
    {
        public static ResourceType GetResourceType(this Object asset)
        {
            // Checks run in order, and null or unlisted asset types fall through to Other.
            if (asset is Texture) return ResourceType.Textures;
            if (asset is Mesh) return ResourceType.Meshes;
            if (asset is AnimationClip) return ResourceType.Animations;
            if (asset is AudioClip) return ResourceType.Sounds;
            if (asset is Shader) return ResourceType.Shader;
            return ResourceType.Other;
        }

        public static string GetMegabyteMemoryString(long bytes)
        {
            // Divides by 1024², so 1,536,000 bytes prints as 1.465.
            return (bytes / (1024d * 1024d)).ToString("0.000");

        }
        
    }
}
