/*
 * Serializable enums naming the four limb chains and nine effectors of a full-body biped.
 */
using System;

namespace RootMotion.FinalIK {

	[Serializable]
	public enum FullBodyBipedChain { LeftArm, RightArm, LeftLeg, RightLeg }

	[Serializable]
	public enum FullBodyBipedEffector {
		Body, LeftShoulder, RightShoulder, LeftThigh, RightThigh, LeftHand, RightHand, LeftFoot, RightFoot
	}
}
