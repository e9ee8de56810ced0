/*
 * Turns a raw CharacterVisualState into a smoothed one by writing into the ContinuousData object
 * in place on each Update: it maps Direction and Walk through settable functions, eases SideStep,
 * and copies the other fields.
 */
using System;
using Vectrics;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Continuous
{
    public class ContinuousCharacterState : Continuous<CharacterVisualState>
    {
        public Func<float, float> DirectionFunc = Functor.Identity();
        public Func<float, float> WalkFunc = Functor.Identity();
        public float SideStepSmoothTime = 0.12f;

        private static float MAX_DELTA_TIME = 0.05f;

        public ContinuousCharacterState( CharacterVisualState raw, CharacterVisualState continuous ) : base( raw, continuous ) { }

        public override void Update( float deltaTime )
        {
            // This clamp caps a single step after a long frame, so a 0.2 s frame counts as 0.05 s.
            if ( deltaTime > MAX_DELTA_TIME ) deltaTime = MAX_DELTA_TIME;

            ContinuousData.Direction = DirectionFunc( RawData.Direction );
            ContinuousData.Walk = WalkFunc( RawData.Walk );
            // SideStep moves at most deltaTime per call, so going from 0 to 1 takes about one
            // second.
            ContinuousData.SideStep = Mathf.MoveTowards( ContinuousData.SideStep, RawData.SideStep, deltaTime );
            ContinuousData.AnimSpeed = RawData.AnimSpeed;
            ContinuousData.BlendDuration = RawData.BlendDuration;
            ContinuousData.Status = RawData.Status;
        }
    }
}
