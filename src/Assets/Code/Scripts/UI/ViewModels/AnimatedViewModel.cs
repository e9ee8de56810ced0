/*
 * Runs a view's fade-in and fade-out by playing Animator states named FadeIn and FadeOut,
 * overriding the ViewModel fade coroutines.
 */
using System.Collections;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    [RequireComponent(typeof(Animator))]
    public class AnimatedViewModel : ViewModel
    {
        private Animator _animator;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        protected override IEnumerator FadeIn()
        {
            _animator.Play("FadeIn");
            // Waits one frame so the state info reflects the state just played before the loop
            // checks it.
            yield return null;
            // The coroutine ends once layer 0 leaves FadeIn; a state that never exits keeps it
            // waiting.
            while (_animator.GetCurrentAnimatorStateInfo(0).IsName("FadeIn"))
            {
                yield return null;
            }
        }

        protected override IEnumerator FadeOut()
        {
            _animator.Play("FadeOut");
            yield return null;
            while (_animator.GetCurrentAnimatorStateInfo(0).IsName("FadeOut"))
            {
                yield return null;
            }
        }
    }
}
