/*
 * Lets the user browse the animation configs of every loaded resource package, pick one animation
 * and preview it on the showroom's selected object. LayoutGui lists packages, then actors, then
 * animations. A click resolves the chosen config to a clip through the animation resource
 * provider. Update then samples that clip at the current time each frame, advancing the time only
 * while playing. The play button and slider in LayoutGui edit the same time and play flag.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Animations.Config;
using GalsaNia.BlackMirror.ResourceSystem;
using static GalsaNia.BlackMirror.ResourceSystem.ResourceManifest;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Showroom
{
    using UnityEngine;

    using Util;

    /// <summary>
    /// Animation Module of Showroom
    /// </summary>
    public class AnimationModule : AbstractShowroomModule
    {
        private AnimationClip _selectedClip;
        private bool _play = true;
        /// <summary>
        /// Playback position in seconds, kept between 0 and the clip length by the modulo in Update
        /// and by the slider range.
        /// </summary>
        private float _animTime;
        private Vector2 _scrollPos = Vector2.zero;
        /// <summary>
        /// An empty filter matches every actor, because every string contains the empty string.
        /// </summary>
        private string _actorFilter = string.Empty;

        public AnimationModule(ShowroomBehaviour showroom) : base (showroom)
        {
            
        }

        public override string Name { get { return "Animation"; } }
        public override string Description { get
        {
            return "Animations of loaded packages are showed in the animation tab\n" +
                   "    NOTE: more packages can be loaded in the \"Loading\" tab\n" +
                   "The package name is displayed in yellow\n" +
                   "The actor name is printed in green\n" +
                   "    NOTE: please make sure animation and model fit\n" +
                   "    The list can be filterd by miodel name\n" +
                   "By pressing the \"||\" or \">\" button the animation will be looped\n" +
                   "The slider can be used(when paused) to select a specific frame of the animation";
        }}

        public override void Update()
        {
            if (_selectedClip != null && Showroom.SelectedObject != null)
            {
                if (_play)
                {
                    // Wraps around at the clip end: with length 2, time 1.95 and a 0.1 s frame,
                    // 2.05 % 2 = 0.05.
                    _animTime = (_animTime + Time.deltaTime) % _selectedClip.length;
                }
                _selectedClip.SampleAnimation(Showroom.SelectedObject, _animTime);
                // Resetting the ROOT bone after sampling keeps the model in place even if the clip
                // moves or turns its root.
                Transform root = Showroom.SelectedObject.transform.GetByName("ROOT");

                if (root != null)
                {
                    root.localPosition = Vector3.zero;
                    root.localRotation = Quaternion.identity;
                }
            }
        }

        public override void LayoutGui()
        {
            if (_selectedClip != null)
            {
                GUILayout.Label("Animation: " + _selectedClip.name);
                GUILayout.BeginHorizontal();

                // The button shows ">" while playing and "||" while paused; clicking it toggles
                // the flag.
                if (GUILayout.Button(_play ? ">" : "||", GUILayout.Width(20)))
                {
                    _play = !_play;
                }
                // A dragged value holds only while paused; while playing, Update overwrites the
                // time every frame.
                _animTime = GUILayout.HorizontalSlider(_animTime, 0f, _selectedClip.length);
                GUILayout.EndHorizontal();
            }
            _actorFilter = LabelTextBox(_actorFilter, "Actor Filter:", 100);

            var manager = GameCoreLib.ServiceLocator.GetService<IResourcePackageManager>();
            var animationProvider = GameCoreLib.ServiceLocator.GetService<IAnimationResourceProvider>();

            if (manager != null && manager.IsInitialized)
            {
                _scrollPos = GUILayout.BeginScrollView(_scrollPos);
                // Packages are listed sorted by BudgetName, then by Name. The scroll position is
                // kept in a field across frames.
                foreach (var id in manager.Manifest.Packages.OrderBy(p => p.BudgetName).ThenBy(p => p.Name))
                {
                    string package = id.Name;

                    // A package is drawn only if it is loaded and has at least one config whose
                    // actor matches the filter, so no empty package headers appear.
                    if (!manager.IsPackageLoaded(package) || 
                        !manager.GetAssets<AutoAnimationConfig>(package).Any(c => c.Actor.Contains(_actorFilter)))
                    {
                        continue;
                    }
                    GUILayout.Label(package, CreateFontStyle(14, FontStyle.Bold, FontColor.Yellow));

                    // Configs are grouped by actor and the groups sorted by actor name. An actor
                    // with several configs gets one heading, with all of their animations under
                    // it.
                    foreach (var actor in manager.GetAssets<AutoAnimationConfig>(package).GroupBy(c => c.Actor).OrderBy(s => s.Key))
                    {
                        if (!string.IsNullOrEmpty(_actorFilter) && !actor.Key.Contains(_actorFilter))
                        {
                            continue;
                        }
                        GUILayout.BeginHorizontal();
                        GUILayout.Space(5);
                        GUILayout.Label(actor.Key, CreateFontStyle(13, FontStyle.Bold, FontColor.Green));
                        GUILayout.EndHorizontal();

                        foreach (var autoAnimationConfig in actor)
                        {
                            foreach (var animationConfig in GetAllAnimations(autoAnimationConfig).OrderBy(a => a.Name))
                            {
                                GUILayout.BeginHorizontal();
                                GUILayout.Space(10);
                                if (GUILayout.Button(animationConfig.Name, CreateFontStyle(12, FontStyle.Normal, FontColor.Gray)))
                                {
                                    // The animation config is linked to its source config before
                                    // the provider resolves it to a clip.
                                    animationConfig.SetSourceConfig(autoAnimationConfig);
                                    _selectedClip = animationProvider.GetAnimation(animationConfig);
                                }
                                GUILayout.EndHorizontal();
                            }
                        }
                        GUILayout.Space(10);
                    }
                    
                }
                GUILayout.EndScrollView();
            }
        }

        /// <summary>
        /// Flattens a config into all animations of all its states, lazily and in state order.
        /// </summary>
        private IEnumerable<AutoAnimationAnimConfig> GetAllAnimations(AutoAnimationConfig config)
        {
            foreach (var state in config.States)
            {
                foreach (var anim in state.Animations)
                {
                    yield return anim;
                }
            }
        }
    }
}
