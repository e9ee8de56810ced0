/*
 * Holds facial expressions in a serializable form, each a list of frames carrying a target
 * transform, an offset and a full local pose. Apply blends the offsets onto targets by weight,
 * Force writes the stored full pose directly, and the indexer grows the list on demand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Security.Cryptography;

namespace GalsaNia.Emotion
{
	[Serializable]
	public class SerializableFacialExpressionSet
	{
		[Serializable]
		public class Frame
		{
			public Transform Target;
			public Quaternion Rotation = default(Quaternion);
			public Vector3 Position = default(Vector3);
			public Vector3 TotalPos = default(Vector3);
			public Quaternion TotalRot = default(Quaternion);
		}

		[Serializable]
		public class Expression {
			public List<Frame> _frames = new List<Frame>();

			public void Apply(float weight) {
				if (weight == 0) {
					return;
				}
				foreach (var frm in _frames) {
					if (frm.Target == null) {
						continue;
					}
					var applyPos = Vector3.Lerp(Vector3.zero, frm.Position, weight);
					var applyRot = Quaternion.Slerp(Quaternion.identity, frm.Rotation, weight);
					frm.Target.localPosition += applyPos;
					frm.Target.localRotation *= applyRot;
				}
			}

			/// <summary>
			/// Assigns TotalPos and TotalRot outright, skipping unbound frames and the transform
			/// named head_JNT.
			/// </summary>
			public void Force() {
				foreach (var frm in _frames) {
					if (frm.Target == null) {
						continue;
					}
					if (frm.Target.name == "head_JNT") {
						continue;
					}
					frm.Target.localPosition = frm.TotalPos;
					frm.Target.localRotation = frm.TotalRot;
				}
			}
		}

		private Expression _reference;
		public List<Expression> _expressions = new List<Expression>();



		/// <summary>
		/// Appends empty expressions until index exists, so index 3 on an empty list adds four.
		/// </summary>
		public Expression this[int index] { 
			get {
				while (this._expressions.Count <= index) {
					_expressions.Add(new Expression());	
				}
				return this._expressions[index];
			}
		}
    }
}
