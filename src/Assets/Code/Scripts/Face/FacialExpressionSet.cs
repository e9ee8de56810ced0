/*
 * Loads per-bone animation frames from a binary buffer and turns them into facial expressions that
 * can be blended onto a skeleton. Parse reads records made of a bone name and that bone's frames,
 * storing frame i of every bone in expression i, so each expression holds one pose for all bones.
 * Localize then takes expression 0 as the rest pose and removes it from the list. It rewrites
 * every other frame as an offset from that pose and binds the frames that move to transforms found
 * by name under the root bone. Apply adds such an offset, scaled by a weight, onto the bound
 * transforms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Diagnostics;
using System.Security.Cryptography;
using Debug = UnityEngine.Debug;

namespace GalsaNia.Emotion
{
	public class FacialExpressionSet
	{
		/// <summary>
		/// One bone's pose in one expression; Target stays null until Localize finds a transform of
		/// that name with a noticeable offset.
		/// </summary>
		public class Frame
		{
			public Transform Target;
			public Quaternion Rotation = default(Quaternion);
			public Vector3 Position = default(Vector3);
		}

		public class Expression {
            public Dictionary<string, Frame> _frames = new Dictionary<string, Frame>();

			public IEnumerable<string> Bones { get { return _frames.Keys; } }

			/// <summary>
			/// Reading a bone that has no frame creates and stores an empty one, so this getter
			/// also adds to Bones.
			/// </summary>
			public Frame this[string boneName] { 
				get {
					if (!_frames.ContainsKey(boneName) || _frames[boneName] == null) {
						_frames[boneName] = new Frame();
					}
					return _frames[boneName];
				}
			}

			/// <summary>
			/// Weight scales the offset: at 0.5 a position offset of (0, 0.02, 0) adds (0, 0.01,
			/// 0), and the rotation is slerped halfway from identity. Offsets are added onto the
			/// current local pose, not assigned.
			/// </summary>
			public void Apply(float weight) {
				if (weight == 0) {
					return;
				}
				foreach (var frm in _frames.Values) {
					if (frm.Target == null) {
						continue;
					}
					var applyPos = Vector3.Lerp(Vector3.zero, frm.Position, weight);
					var applyRot = Quaternion.Slerp(Quaternion.identity, frm.Rotation, weight);
					frm.Target.localPosition += applyPos;
					frm.Target.localRotation *= applyRot;
				}
			}
		}

		private Expression _reference;
		private List<Expression> _expressions = new List<Expression>();
		private Dictionary<string, Transform> _boneCache = new Dictionary<string, Transform>();

		/// <summary>
		/// A missing expression is inserted at index, which lands at the end when index equals
		/// Count, as it does while the parsers count frames up from 0.
		/// </summary>
		public Expression this[int index] { 
			get {
				if (_expressions.Count <= index || _expressions[index] == null) {
					_expressions.Insert(index, new Expression());	
				}
				return _expressions[index];
			}
		}
        
        /// <summary>
        /// Localize must follow Parse because it treats the first parsed expression as the
        /// reference, so at least one frame must be read.
        /// </summary>
        public void Load(byte[] binary, Transform rootBone) {
            using (var reader = new BinaryReader(new MemoryStream(binary), Encoding.ASCII)) {
                Parse(reader);
            }
			Localize(rootBone);
		}
		
		/// <summary>
		/// Reads twelve floats column by column: three basis columns, then a translation divided by
		/// 100 (250 becomes 2.5). Entries pairing x with y or z, and the x translation, are
		/// negated, mirroring the data across the x axis.
		/// </summary>
		private void ParseXAFMatrix(BinaryReader reader, ref Matrix4x4 mtx) {
			mtx.m00 = (reader.ReadSingle());
			mtx.m10 = -(reader.ReadSingle());
			mtx.m20 = -(reader.ReadSingle());
			mtx.m01 = -(reader.ReadSingle());
			mtx.m11 = (reader.ReadSingle());
			mtx.m21 = (reader.ReadSingle());
			mtx.m02 = -(reader.ReadSingle());
			mtx.m12 = (reader.ReadSingle());
			mtx.m22 = (reader.ReadSingle());
			mtx.m03 = -(reader.ReadSingle()) / 100;
			mtx.m13 = (reader.ReadSingle()) / 100;
			mtx.m23 = (reader.ReadSingle()) / 100;
		}

		private void ParseXAFScale(BinaryReader reader, ref Vector3 scale) {
			scale.x = (reader.ReadSingle());
			scale.y = (reader.ReadSingle());
			scale.z = (reader.ReadSingle());
		}

		private void ParseXAF(BinaryReader reader) {
			var stopWatch = new Stopwatch();
			stopWatch.Start();
			string boneName = string.Empty;
			int frameCount = 0;
			var boneCount = -1;

			var mtx = Matrix4x4.identity;
			var vec = Vector3.one;

			while (reader.PeekChar() > 0) {
				boneCount++;
				var str_len = reader.ReadInt32();
				boneName = new string(reader.ReadChars(str_len));
				frameCount = reader.ReadInt32();
				for (var i = 0; i < frameCount; i++) {
					var frm = this[i][boneName];
					ParseXAFMatrix(reader, ref mtx);
					frm.Position = mtx.GetColumn(3);
					// Rotation is rebuilt with the matrix's z column as forward and its y column
					// as up.
					frm.Rotation = Quaternion.LookRotation(mtx.GetColumn(2), mtx.GetColumn(1));
				}
			}
			stopWatch.Stop();
			Debug.Log(string.Format("Loaded {1} frames of {0} bones in {2} ms.", boneCount, frameCount, stopWatch.ElapsedMilliseconds));
		}
		
		private Vector3 ParseTranslation(BinaryReader reader) {
			// Values are scaled by 0.01 and x is negated, so (100, 50, 0) becomes (-1, 0.5, 0).
			var tx = reader.ReadSingle() * 0.01f;
            var ty = reader.ReadSingle() * 0.01f;
			var tz = reader.ReadSingle() * 0.01f;

			return new Vector3(-tx, ty, tz);
		}

		private Quaternion ParseRotation(BinaryReader reader) {
			float rx = reader.ReadSingle(); // degrees
			float ry = reader.ReadSingle(); // degrees
			float rz = reader.ReadSingle(); // degrees

		    // The y and z angles are negated to match the mirrored x axis; the product applies the
		    // x rotation first, then y, then z.
		    return
		        Quaternion.Euler(0, 0, -rz) *
		        Quaternion.Euler(0, -ry, 0) *
		        Quaternion.Euler(rx, 0, 0);
		}

        private void Parse(BinaryReader reader) {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            string boneName = string.Empty;
            int frameCount = 0;
            var boneCount = -1;
            while (reader.PeekChar() > 0) {
                boneCount++;
                // This layout uses 16-bit name lengths and frame counts, where ParseXAF reads
                // 32-bit ones.
                var stringLength = reader.ReadInt16();
                boneName = new string(reader.ReadChars(stringLength));
                frameCount = reader.ReadInt16();
                for (var i = 0; i < frameCount; i++) {
                    var frm = this[i][boneName];
                    frm.Position = ParseTranslation(reader);
                    frm.Rotation = ParseRotation(reader);
                }
            }
            stopWatch.Stop();
			Debug.Log(string.Format("Loaded {1} frames of {0} bones in {2} ms.", boneCount, frameCount, stopWatch.ElapsedMilliseconds));
		}

		private void Localize(Transform rootBone) {
			BuildBoneCache(rootBone);

			// Frame 0 is the rest pose; removing it shifts every remaining expression's index down
			// by one.
			_reference = _expressions[0];
			_expressions.Remove(_reference);

			foreach (var expr in _expressions) {
				foreach (var boneName in expr.Bones) {
					var frame = expr[boneName];

					// Bones skipped here keep their absolute values and no Target, so Apply
					// ignores them.
					if (!_reference.Bones.Contains(boneName)) {
						Debug.LogWarning("Bone " + boneName + " missing in reference!");
						continue;
					}

					var refFrm = _reference[boneName];

					if (!_boneCache.ContainsKey(boneName)) {
						Debug.LogWarning("Bone " + boneName + " missing in skelleton!");
						continue;
					}

					frame.Position = frame.Position - refFrm.Position;
					frame.Rotation = Quaternion.Inverse(refFrm.Rotation) * frame.Rotation;

					// Only frames that move more than 0.001 units, or whose rotation is not
					// exactly identity, get a Target, so Apply touches fewer transforms.
					var hasPos = frame.Position.magnitude > 0.001f;
					var hasRot = frame.Rotation.w != 1;

					if (hasPos || hasRot) {
						frame.Target = _boneCache[boneName];
					}
				}
			}

			_boneCache.Clear();
		}

		private void BuildBoneCache(Transform rootBone) {
			_boneCache.Clear();
			AddBoneCacheRecursive(rootBone);
		}

		private void AddBoneCacheRecursive(Transform transform) {
			// If names repeat, the transform visited last in this depth-first walk wins.
			_boneCache[transform.name] = transform;
			foreach (Transform child in transform) {
				AddBoneCacheRecursive(child);
			}
		}
	}
}
