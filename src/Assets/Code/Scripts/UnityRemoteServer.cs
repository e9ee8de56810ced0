/*
 * Serves queries and commands from a remote client through .NET remoting, as a MarshalByRefObject.
 * Work that touches Unity objects or game services is posted to the main thread with
 * RunInMainThread. Query methods fill a local variable captured by the delegate and block on
 * WaitOne until the main thread has filled it, then return the result. PlaySequence and
 * StopSequence post their work without waiting. PublishMessage and Log act directly on the calling
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Audio;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.Animations;
using GalsaNia.Animations.Config;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Remoting;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public class UnityRemoteServer : MarshalByRefObject, IUnityRemoteServer
    {
        public void Log(string text)
        {
            Debug.Log(text);
        }

        public void PlaySequence(string sequenceId)
        {
            Debug.Log("Playing: " + sequenceId);
            // The catch only covers scheduling the work; an exception thrown inside the delegate
            // happens later on the main thread and is not caught here.
            try
            {
                ServiceLocator.GetService<IJobSystem>().RunInMainThread(
                    delegate
                    {
                        ISequenceComponent component = ServiceLocator.GetService<AssetPool>().GetComponentById<ISequenceComponent>(sequenceId);
                        ServiceLocator.GetService<ActionSequencePlayer>().PlaySequence(component, -1, true);
                    });
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Posts the abort without waiting, so the call returns before the sequence is stopped.
        /// </summary>
        public void StopSequence()
        {
            ServiceLocator.GetService<IJobSystem>().RunInMainThread(() => ServiceLocator.GetService<ActionSequencePlayer>().AbortSequence(-1));
        }

        public string[] GetSceneObjects(SceneObjectUsage usage)
        {
            var result = new List<string>();

            // Unless Default is set, each requested flag adds a required component: Animated needs
            // an AutoAnimationController and Transform needs a CharacterMovementController. For
            // example, Animated|Transform without Default keeps only objects carrying both, while
            // with Default every identifier is listed.
            ServiceLocator.GetService<IJobSystem>().RunInMainThread(delegate
            {
                foreach (SceneObjectIdentifier sob in UnityEngine.Object.FindObjectsOfType<SceneObjectIdentifier>())
                {
                    if (!HasFlag(usage, SceneObjectUsage.Default))
                    {
                        if (HasFlag(usage, SceneObjectUsage.Animated) && !HasComponent<AutoAnimationController>(sob))
                        {
                            continue;
                        }
                        if (HasFlag(usage, SceneObjectUsage.Transform) && !HasComponent<CharacterMovementController>(sob))
                        {
                            continue;
                        }
                    }

                    result.Add(sob.AssetId);
                }
            }).WaitOne();

            return result.ToArray();
        }

        /// <summary>
        /// True only when every bit of flag is also set in value.
        /// </summary>
        private bool HasFlag(SceneObjectUsage value, SceneObjectUsage flag)
        {
            return (value & flag) == flag;
        }

        private bool HasComponent<T>(SceneObjectIdentifier sob) where T : Component
        {
            return sob.GetComponent<T>() != null;
        }

        /// <summary>
        /// Lists the camera manager's director ids as they are when the main thread runs the
        /// delegate.
        /// </summary>
        public string[] GetCameras()
        {
            var result = new List<string>();

            ServiceLocator.GetService<IJobSystem>().RunInMainThread(delegate
            {
                result.AddRange(ServiceLocator.GetService<ICameraManager>().DirectorIds);
            }).WaitOne();

            return result.ToArray();
        }

        public AnimationDetails[] GetAnimationInfo(string sceneObjectId)
        {
            var result = new List<AnimationDetails>();

            ServiceLocator.GetService<IJobSystem>().RunInMainThread(delegate
            {
                var resources = ServiceLocator.Instance.GetService<IAnimationResourceProvider>();
                // Every identifier with the requested AssetId is searched, so several matching
                // objects contribute their animations together.
                foreach (SceneObjectIdentifier identifier in UnityEngine.Object.FindObjectsOfType<SceneObjectIdentifier>().Where(s => s.AssetId == sceneObjectId))
                {
                    var controller = identifier.GetComponent<AutoAnimationController>();
                    if (controller != null)
                    {
                        foreach (string group in controller.DebugInfo.States)
                        {
                            foreach (AutoAnimationAnimConfig animation in controller.DebugInfo.GetAnimations(group))
                            {
                                var clip = resources.GetAnimation(animation);
                                // An animation whose clip cannot be resolved is still reported,
                                // with length 0.
                                float length = clip != null ? clip.length : 0;
                                result.Add(new AnimationDetails { Name = animation.Name, GroupName = group, Length = length });
                            }
                        }
                    }
                }
            }).WaitOne();

            return result.ToArray();
        }

        public string[] GetVisualStates(string sceneObjectId)
        {
            var result = new List<string>();

            ServiceLocator.GetService<IJobSystem>().RunInMainThread(delegate
            {
                foreach (SceneObjectIdentifier identifier in UnityEngine.Object.FindObjectsOfType<SceneObjectIdentifier>().Where(s => s.AssetId == sceneObjectId))
                {
                    var controller = identifier.GetComponent<AutoAnimationController>();
                    if (controller != null)
                    {
                        // States are added per matching object, so duplicates appear when several
                        // objects share the id.
                        foreach (string state in controller.DebugInfo.States)
                        {
                            result.Add(state);
                        }
                    }
                }
            }).WaitOne();

            return result.ToArray();
        }

        public string[] GetSceneObjectMessages(string sceneObjectId)
        {
            var result = new List<string>();

            ServiceLocator.GetService<IJobSystem>().RunInMainThread(delegate
            {
                foreach (SceneObjectIdentifier identifier in UnityEngine.Object.FindObjectsOfType<SceneObjectIdentifier>().Where(s => s.AssetId == sceneObjectId))
                {
                    // Receivers on the object and its children are all asked, and their events are
                    // concatenated without removing duplicates.
                    foreach (ISceneObjectMessageReciever reciever in identifier.GetComponentsInChildren(typeof(ISceneObjectMessageReciever)))
                    {
                        result.AddRange(reciever.AvailableEvents);
                    }
                }
            }).WaitOne();

            return result.ToArray();
        }

        public void PublishMessage<TMessage>(TMessage message) where TMessage : class, IMessage
        {
            Debug.Log("recieved remote msg: " + message.ToString());
            // Passed straight to the remote message bus on the calling thread, without switching
            // to the main thread.
            ServiceLocator.GetService<IRemoteMessageBus>().RecieveRemoteMessage(message);
        }

        public bool HasSpeechFile(string speechFileId)
        {
            bool result = false;

            // result stays false until the main-thread delegate sets it; WaitOne ensures that has
            // happened before returning.
            ServiceLocator.GetService<IJobSystem>().RunInMainThread(() => { result = ServiceLocator.GetService<IAudioResourceProvider>().HasLocalizedSpeech(speechFileId); }).WaitOne();

            return result;
        }


        public string[][] GetUnknownLocalizations()
        {

            string[][] result = null;

            // The localization service's array is returned as is, without copying.
            ServiceLocator.GetService<IJobSystem>().RunInMainThread(() => { result = ServiceLocator.GetService<ILocalizationService>().GetMissingKeys(); }).WaitOne();

            return result;
        }
    }
}
