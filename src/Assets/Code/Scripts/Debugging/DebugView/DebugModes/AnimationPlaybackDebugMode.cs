/*
 * Draws a read-only snapshot of every animation-driven object in the scene, plus the main action
 * sequence that is playing. Each call to PrintContent searches the scene again for
 * AutoAnimationController components, so objects spawned or destroyed since the last frame show up
 * without any cached list. For each controller it shows the character state, the configured
 * current animation, and the timing of layer 0 of the Unity Animator. If a transition is running,
 * it also shows the target state.
 */
using UnityEngine;

using GalsaNia.Animations;
using GalsaNia.Animations.Config;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;

namespace Assets.Code.Scripts.DebugView.DebugModes
{
    public class AnimationPlaybackDebugMode : AbstractDebugMode
    {
        public AnimationPlaybackDebugMode()
        {
        }

        public override string Name
        {
            get { return "Animation Playback Mode"; }
        }

        public override string Description
        {
            get { return "Shows all playing animations in time"; }
        }

        public override int Priority
        {
            get { return 101; }
        }

        public override bool BlockInput { get { return false; } }

        public override void PrintContent()
        {
            // The scene is searched on every GUI pass, so the list always matches the live
            // objects. Nothing is kept between calls.
            AutoAnimationController[] controllers = GameObject.FindObjectsOfType<AutoAnimationController>();

            foreach (AutoAnimationController aac in controllers)
            {
                GUILayout.Label(aac.name);

                // Only some controllers sit next to a CharacterAnimatorController. The extra state
                // line appears only for those.
                var character = aac.GetComponent<GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl.CharacterAnimatorController>();
                if (character != null)
                {
                    GUILayout.Label(" * " + character.State + " / " + character.ControlCommands.State);
                }

                AutoAnimationAnimConfig anim = aac.DebugInfo.CurrentAnimation;
                if (anim != null)
                {
                    GUILayout.Label(anim.Name);
                }
                else
                {
                    GUILayout.Label("< no animation >");
                }

                Animator animator = aac.GetComponent<Animator>();
                if (animator != null)
                {
                    AnimatorStateInfo asi = animator.GetCurrentAnimatorStateInfo(0);
                    // Elapsed seconds are length times normalizedTime. For example, length 2.0 and
                    // normalizedTime 1.25 print "2.500 / 2.000 (1.25000)". Because normalizedTime
                    // counts completed loops, the elapsed value can go past the clip length.
                    GUILayout.Label(" * " + (asi.length * asi.normalizedTime).ToString("0.000") + " / " + (asi.length).ToString("0.000") + " ("+asi.normalizedTime.ToString("0.00000")+") "+animator.speed + " - "+asi.speed+" - "+asi.speedMultiplier);

                    if (animator.IsInTransition(0))
                    {
                        AnimatorTransitionInfo ani = animator.GetAnimatorTransitionInfo( 0 );
                        GUILayout.Label(" [T] " + ani.normalizedTime.ToString("0.000"));

                        // The same variable is reused for the transition target, so the "**" line
                        // describes the next state rather than the current one.
                        asi = animator.GetNextAnimatorStateInfo( 0 );
                        GUILayout.Label(" ** " + (asi.length * asi.normalizedTime).ToString("0.000") + " / " + (asi.length).ToString("0.000") + " ("+asi.normalizedTime.ToString("0.00000")+") "+animator.speed + " - "+asi.speed+" - "+asi.speedMultiplier);
                    }

                    AnimatorClipInfo[] clips = animator.GetCurrentAnimatorClipInfo(0);
                    foreach (var animClip in clips)
                    {
                        // A clip entry may have no clip assigned. It is then printed as " null ",
                        // so its blend weight is still shown.
                        GUILayout.Label(" * " + (animClip.clip != null ? animClip.clip.name + " (" + animClip.clip.length + ")" : " null ") + " -> " + animClip.weight);
                    }
                }

                // The empty label separates one controller's block from the next.
                GUILayout.Label(string.Empty);
            }

            ActionSequencePlayer asp = ServiceLocator.GetService<ActionSequencePlayer>();
            // Both checks are needed: the service may be absent, and when it exists it may have no
            // main sequence playing.
            if (asp != null && asp.PlayingMainSequence != null)
            {
                var playback = asp.PlayingMainSequence;

                GUILayout.Label(playback.Sequence.Owner.Id);

                foreach (var action in playback.ActiveActions)
                {
                    GUILayout.Label(" * ["+action.Id+"]" + action.ToString());
                }
            }
        }
    }
}
