using System;
using UnityEngine;

namespace GalsaNia.Audio
{
	/// <summary>
	/// A request to get a clip asynchronously. This object is internally used by the different resource providers.
	/// </summary>
	/// <typeparam name="T">Type of the resource to load</typeparam>
	public class LoadRequest<T> : LoadRequest where T : UnityEngine.Object
	{
		private readonly AssetBundleRequest _request;
		private readonly Action<T> _result;

		/// <summary>
		/// Creates a new asynchronous load request.
		/// </summary>
		/// <param name="request">The asynchronous request as created by UnityEngine's AssetBundle class.</param>
		/// <param name="result">The action to invoke when the data is available.</param>
		public LoadRequest(AssetBundleRequest request, Action<T> result)
		{
			_request = request;
			_result = result;
		}

		/// <summary>
		/// Check the current status of the request. Invokes the callback when the asynchronous load is completed.
		/// </summary>
		/// <returns>True if the request is complete.</returns>
		public bool Update()
		{
			// After this returns true the request should be dropped, since a further call invokes
			// the callback again.
			if (_request.isDone)
			{
				// An asset that is not a T arrives as null.
				_result(_request.asset as T);
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// A request to get a clip asynchronously. This object is internally used by the different resource providers.
	/// </summary>
	public class SpeechLoadRequest : LoadRequest
	{
		private readonly AssetBundleRequest _request;
		private readonly Action<string, AudioClip> _result;
		private readonly string _leafId;

		public SpeechLoadRequest(string leafId, AssetBundleRequest request, Action<string, AudioClip> result)
		{
			_leafId = leafId;
			_request = request;
			_result = result;
		}

		/// <summary>
		/// Check the current status of the request. Invokes the callback when the asynchronous load is completed.
		/// </summary>
		/// <returns>True if the request is complete.</returns>
		public bool Update()
		{
			if (_request.isDone)
			{
				// The leaf id is passed back so one callback can serve many requests.
				_result(_leafId, _request.asset as AudioClip);
				return true;
			}
			return false;
		}
	}

	public class AsyncResourceLoadRequest<T> : LoadRequest where T : UnityEngine.Object
	{
		private readonly ResourceRequest _request;
		private readonly Action<T>[] _callbacks;

		public AsyncResourceLoadRequest(ResourceRequest request, params Action<T>[] callbacks)
		{
			_request = request;
			_callbacks = callbacks;
		}

		public bool Update()
		{
			if (_request.isDone)
			{
				foreach (var callback in _callbacks)
				{
					// Null callbacks are skipped, so the params array may hold nulls.
					if (callback != null)
					{
						callback(_request.asset as T);
					}
				}
				return true;
			}
			return false;
		}
	}
}
