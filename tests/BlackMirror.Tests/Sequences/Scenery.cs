/*
 * Factory helpers that assemble test scene objects from the game's own components. Props and
 * sub-objects get a Renderer and are identified by asset id. Characters get the animator,
 * movement, focus and IK stack, plus a default animation state. Animation configs point at package
 * "animations" with the actor as base name. Clips writes a resource manifest plus one small clip
 * file per "<actor>/<name>" into the data folder. Animation configs built here must be matched by
 * clips written here, because the resource manager loads the package from that folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Animations.Config;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using RootMotion.FinalIK;
using UnityEngine;

namespace BlackMirror.Tests.Sequences
{
    // Scene objects as the game's scenes and prefabs hold them, built with the real components. Animator controllers
    // are engine content: the smallest ones are built here.
    public static class Scenery
    {
        /// <summary>
        /// One budget named "spawn" and one boot-loaded package named "animations". Clips writes
        /// files under gamedata/spawn/animations to match these names.
        /// </summary>
        private const string Manifest = @"{ ""m_Script"": ""GalsaNia.BlackMirror.ResourceSystem.ResourceManifest"",
  ""Budgets"": [ { ""Name"": ""spawn"", ""Usage"": 1 } ],
  ""Packages"": [ { ""Name"": ""animations"", ""BaseFolder"": """", ""BudgetName"": ""spawn"", ""LoadOnBoot"": true } ],
  ""Scenes"": [], ""ScenePackages"": [] }";

        public static SceneObjectIdentifier Prop(string assetId, Vector3 position)
        {
            var prop = new GameObject(assetId);
            prop.transform.position = position;
            // The Renderer gives the visibility actions something to switch on or off.
            prop.AddComponent<Renderer>();
            return Identify(prop, assetId);
        }

        public static Transform SubObject(SceneObjectIdentifier owner, string name)
        {
            var part = new GameObject(name);
            part.transform.SetParent(owner.transform, false);
            part.AddComponent<Renderer>();
            // Registering the sub-object by name is what lets SubObjectId and SubObject attributes
            // find it.
            owner.SubObjects.Add(new SceneObjectIdentifier.SubObject { Name = name, Transform = part.transform });
            return part.transform;
        }

        public static SceneObjectIdentifier Identify(GameObject gameObject, string assetId)
        {
            // Added last, so callers can equip the object fully before identifying it.
            var identifier = gameObject.AddComponent<SceneObjectIdentifier>();
            identifier.AssetId = assetId;
            return identifier;
        }

        // A character as its prefab has it: animator, animation and movement controllers, look-at and hand IK, to be
        // identified once the test has added the rest. Its animations come in a config, as the scene manager adds them.
        public static GameObject Character(string actor, Vector3 position, params AutoAnimationAnimConfig[] animations)
        {
            var character = new GameObject(actor);
            character.transform.position = position;
            // One bool parameter per movement mode, for the animator controller to drive.
            var moves = new[] { "isRunning", "isSneaking", "isCrawling" }.Select(p => new AnimatorControllerParameter { name = p, type = AnimatorControllerParameterType.Bool }).ToArray();
            character.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(actor, new[] { new AnimationClip("Default Motion", 1f) }, moves);
            character.AddComponent<CharacterAnimatorController>();
            character.AddComponent<CharacterMovementController>();
            var animation = character.AddComponent<AutoAnimationController>();
            animation.actorNames = actor;
            // The given animations form the single "default" state.
            animation.AddConfigs(new[] { Config(actor, "default", animations) });
            character.AddComponent<LookAtIK>();
            character.AddComponent<CharacterFocusController>();
            // A child at (0.3, 1, 0) becomes the right-hand effector's bone, the bone IkGrab
            // attaches the grabbed object to.
            var hand = new GameObject("hand_r");
            hand.transform.SetParent(character.transform, false);
            hand.transform.localPosition = new Vector3(0.3f, 1f, 0f);
            character.AddComponent<FullBodyBipedIK>().solver.GetEffector(FullBodyBipedEffector.RightHand).bone = hand.transform;
            character.AddComponent<CharacterIkController>();
            return character;
        }

        // A prop that plays animations, as the asset factory equips one: the simple controller and player.
        public static AutoAnimationController Animated(GameObject prop, string actor, params AutoAnimationAnimConfig[] animations)
        {
            // An empty clip list and no parameters make the smallest controller the simple player
            // accepts here.
            prop.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("SimpleController", new AnimationClip[0], null);
            prop.AddComponent<SimpleMecanimAnimationPlayer>();
            var animation = prop.AddComponent<AutoAnimationController>();
            animation.actorNames = actor;
            animation.AddConfigs(new[] { Config(actor, "default", animations) });
            return animation;
        }

        public static AutoAnimationConfig Config(string actor, string state, params AutoAnimationAnimConfig[] animations)
        {
            var config = ScriptableObject.CreateInstance<AutoAnimationConfig>();
            config.PackageName = "animations";
            config.BaseResourceName = actor;
            config.Actor = actor;
            config.States = new List<AutoAnimationStateConfig> { new AutoAnimationStateConfig { Name = state, Animations = new List<AutoAnimationAnimConfig>(animations) } };
            return config;
        }

        public static AutoAnimationAnimConfig Animation(string name)
        {
            // An empty property list, so code that reads the properties finds an empty list.
            return new AutoAnimationAnimConfig { Name = name, Properties = new AutoAnimationPropertyCollection { Properties = new List<AutoAnimationProperty>() } };
        }

        // An animation whose reference curves start at the given pose.
        public static AutoAnimationAnimConfig Animation(string name, Vector3 origin, Quaternion rotation)
        {
            var animation = Animation(name);
            // Keys at time 0 only, so each reference curve is constant at the given pose.
            animation.Reference = new AnimationReference { newFormat = true };
            animation.Reference.pos_x.AddKey(0f, origin.x);
            animation.Reference.pos_y.AddKey(0f, origin.y);
            animation.Reference.pos_z.AddKey(0f, origin.z);
            animation.Reference.qRot_x.AddKey(0f, rotation.x);
            animation.Reference.qRot_y.AddKey(0f, rotation.y);
            animation.Reference.qRot_z.AddKey(0f, rotation.z);
            animation.Reference.qRot_w.AddKey(0f, rotation.w);
            return animation;
        }

        public static Cloth Cloth(GameObject character)
        {
            var cape = new GameObject("cape");
            cape.transform.SetParent(character.transform, false);
            // Unity's Cloth works on a SkinnedMeshRenderer on the same object. Its root bone is
            // the cape itself.
            cape.AddComponent<SkinnedMeshRenderer>().rootBone = cape.transform;
            return cape.AddComponent<Cloth>();
        }

        // The clips of the configs' animations ("<actor>/<name>", half a second each) in a package that the resource
        // manager loads at the start.
        public static void Clips(string data, params string[] clips)
        {
            // Only the clip folders are created, so gamedata/root must already exist under data.
            File.WriteAllText(Path.Combine(data, "gamedata", "root", "resources_manifest.asset"), Manifest);
            foreach (var clip in clips)
            {
                var file = Path.Combine(data, "gamedata", "spawn", "animations", clip + ".anim");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Each clip file only records a length of 0.5 s.
                File.WriteAllText(file, "{\"length\":0.5}");
            }
        }
    }
}
