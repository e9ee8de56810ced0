/*
 * Serializable struct grouping a render texture, clear flags and background colour for a camera.
 */
using System;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util
{
	[Serializable]
	public struct VRCameraSettings
	{
		public RenderTexture RenderTexture;
		public CameraClearFlags ClearFlags;
		public Color BackgroundColor;
	}
}
