using UnityEngine;

namespace BlackMirror.Tests.Characters
{
    // Stands for the root motion of a character's locomotion clips, which carry no curves here: while the animator plays
    // the motion state, its parameters walk (move_Y), turn (direction) and side-step (move_X) the character.
    public class LocomotionRootMotion : MonoBehaviour
    {
        public float ForwardSpeed = 2.5f;
        public float SideSpeed = 1f;
        public float TurnSpeed = 270f;

        private Animator _animator;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        private void LateUpdate()
        {
            // Only the motion state moves the character. While any other state plays, the
            // transform is left alone.
            if (!_animator.GetCurrentAnimatorStateInfo(0).IsName("Default Motion"))
            {
                return;
            }
            // For example, direction 1 over a 0.02 s frame turns the character 1 × 270 × 0.02 =
            // 5.4 degrees.
            transform.rotation = Quaternion.Euler(0f, _animator.GetFloat("direction") * TurnSpeed * Time.deltaTime, 0f) * transform.rotation;
            // For example, move_Y 1 over a 0.02 s frame moves the character 0.05 m forward.
            transform.position += transform.forward * (_animator.GetFloat("move_Y") * ForwardSpeed * Time.deltaTime)
                + transform.right * (_animator.GetFloat("move_X") * SideSpeed * Time.deltaTime);
        }
    }
}
