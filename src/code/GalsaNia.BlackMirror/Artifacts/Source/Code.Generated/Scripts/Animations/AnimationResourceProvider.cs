/*
 * Loads animation and audio clips for animation configs from resource packages, building the asset
 * path from the config's source base name and animation name. When the package's budget is used
 * per type, the path is prefixed with the type of the entity that owns the animation. The
 * asynchronous loader hands its result back synchronously.
 */
using GalsaNia.Animations.Entities;
using UnityEngine;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.Animations.Config;

namespace GalsaNia.Animations
{
    [InstantiateOnLoad]
    public class AnimationResourceProvider : IAnimationResourceProvider
    {
        private readonly IResourcePackageManager _resourcePackageManager;
        private readonly IEntityDatabase _entityDatabase;
        
        public AnimationResourceProvider(IResourcePackageManager manager, IEntityDatabase database)
        {
            _resourcePackageManager = manager;
            _entityDatabase = database;
        }

        public bool HasAnimation(AutoAnimationAnimConfig animation)
        {
            // Existence is checked by fetching the clip itself.
            return GetAnimation(animation) != null;
        }

        public AnimationClip GetAnimation(AutoAnimationAnimConfig animation)
        {
            return _resourcePackageManager.GetAsset<AnimationClip>(animation.Source.PackageName, GetResourcePath(animation, "anim"));
        }

        public AudioClip GetAudio(AutoAnimationAnimConfig animation)
        {
            return _resourcePackageManager.GetAsset<AudioClip>(animation.Source.PackageName, GetResourcePath(animation, "wav"));
        }

        private string GetResourcePath(AutoAnimationAnimConfig animation, string extension)
        {
            ResourceManifest manifest = _resourcePackageManager.Manifest;

            var package = manifest.GetPackageByName(animation.Source.PackageName);
            var budget = manifest.GetBudgetByName(package.BudgetName);
            
            if(budget.Usage == ResourceManifest.BudgetUsage.Type)
            {
                // Owner defaults to 0 when the property is absent; the entity with that id
                // supplies the Type folder, or "type_not_set" when it has none.
                int entityId = animation.Properties.GetProperty("Owner", 0);
                Entity entity = _entityDatabase.GetEntityById(entityId);
                string entityType = entity.GetStringProperty("Type", "type_not_set");

                // For example, type "npc", base "walk", name "idle" and extension "anim" give
                // "npc/walk/idle.anim".
                return string.Format("{0}/{1}/{2}.{3}", 
                    entityType,
                    animation.Source.BaseResourceName, 
                    animation.Name,
                    extension);
            }

            // Without the type prefix the same config gives "walk/idle.anim".
            return string.Format("{0}/{1}.{2}", 
                        animation.Source.BaseResourceName, 
                        animation.Name,
                        extension);
        }

        public void LoadAnimationAsync(AutoAnimationAnimConfig animation, AnimationLoadedCallback onComplete)
        {
            // The callback runs before this method returns.
            onComplete.Invoke(GetAnimation(animation));
        }
    }
}
