/*
 * Surveys the materials used by the scene's renderers on scene entry, counting how many material
 * slots reference each one and recording a failure for each empty slot. Results go to a CSV sorted
 * by use count, with the shader name, pass count and shader support for each material. The
 * MissingMaterial case is then handed to PassIsNotFailed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Code.Scripts.Benchmark {
	public class MaterialsModule : AbstractBenchmarkTestModule<MaterialTestCase> {

		private class MaterialMeta {
			public Material material;
			public int useCount;
		}

		public override ActivationType Activation {
			get {
				return ActivationType.SceneEnter;
			}
		}

		public override string Name {
			get {
				return "Materials";
			}
		}

		public override IEnumerator Run(ActivationType type) {
			var writer = GetCsvWriter<MaterialInfo>(null, -1, true);

			List<MaterialMeta> materials = new List<MaterialMeta>();
			var renderers = new List<Renderer>(UnityEngine.Object.FindObjectsOfType<Renderer>());
			foreach (var rend in renderers) {
				if (!IsMaterialRenderer(rend)) {
					continue;
				}
				// Counts slots, not renderers, so a renderer using material A in two slots adds 2
				// to A's count. Empty slots are tallied too, grouped under a single null entry.
				foreach (var m in rend.sharedMaterials) {
					if (m == null) {
						AddFail(MaterialTestCase.MissingMaterial, string.Empty, rend.gameObject);
					}
					var matMeta = materials.Find(p => p.material == m);

					if (matMeta != null) {
						matMeta.useCount++;
						continue;
					}
					matMeta = new MaterialMeta();
					matMeta.material = m;
					matMeta.useCount = 1;
					materials.Add(matMeta);
				}
			}

			// The descending sort puts the most shared materials first.
			materials =
				materials.OrderByDescending(m => m.useCount).ToList();

			foreach (var matMeta in materials) {
				// The null entry gets only the name, count and supported fields.
				if (matMeta.material == null) {
					writer.WriteField(MaterialInfo.Name, "MISSING MATERIAL");
					writer.WriteField(MaterialInfo.UseCount, matMeta.useCount);
					writer.WriteField(MaterialInfo.IsSupported, false);
					writer.CompleteRecord();
					continue;
				}
				writer.WriteField(MaterialInfo.Name, matMeta.material.name);
				writer.WriteField(MaterialInfo.UseCount, matMeta.useCount);
				writer.WriteField(MaterialInfo.Shader,
					matMeta.material.shader.name);
				writer.WriteField(MaterialInfo.Passes,
					matMeta.material.passCount);
				writer.WriteField(MaterialInfo.IsSupported,
					matMeta.material.shader.isSupported);
				writer.CompleteRecord();
			}

			CloseCsvWriter(writer);

			PassIsNotFailed(MaterialTestCase.MissingMaterial);
			yield break;
		}

		/// <summary>
		/// Billboard and line renderers are left out of the survey.
		/// </summary>
		private bool IsMaterialRenderer(Renderer rendererer) {
			if (rendererer is BillboardRenderer) {
				return false;
			}
			if (rendererer is LineRenderer) {
				return false;
			}
			return true;
		}
	}
}
