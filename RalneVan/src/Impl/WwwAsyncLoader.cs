using System;
using System.IO;
using UnityEngine;

namespace RalneVan.Impl
{
	/// <summary>
	/// Encapsulates WWW (Downloader) object implemenation.
	/// Monitors WWW object and invokes handler on completion.
	/// </summary>
	public class WwwAsyncLoader
	{
		private const int ArtificalDelay = 1;

		private const bool AlwaysFail = false;

		private readonly WWW _www;

		private readonly Action<WWW> _resultHandler;

		private readonly float _finishTime;

		private WwwAsyncLoader(string url, Action<WWW> handler)
		{
			_resultHandler = handler;
			_www = new WWW(url);
			// A result is delivered no sooner than ArtificalDelay seconds after creation, even if
			// the download is already done.
			_finishTime = Time.realtimeSinceStartup + ArtificalDelay;

			// Polls once per frame; the scheduled callback is what keeps this instance reachable.
			MessageQueue.Instance.ScheduleNextFrame(CheckContentLoaded);
		}

		public static void Load(string url, Action<WWW> handler)
		{
			// The instance is not kept; it lives through its own scheduled callback.
			new WwwAsyncLoader(url, handler);
		}

		public static void LoadFile(string filePath, BasicTask<AssetBundle> task)
		{
			LoadFile(filePath, task, www => www.assetBundle);
		}

		public static void LoadFile(string filePath, BasicTask<Texture2D> task)
		{
			LoadFile(filePath, task, www => www.texture);
		}

		private static void LoadFile<T>(string filePath, BasicTask<T> task, Func<WWW, T> result)
		{
			if (!File.Exists(filePath))
			{
				task.Finish(false, "File not found");
			}
			else
			{
				Load("file://" + filePath, task, result);
			}
		}

		private static void Load<T>(string url, BasicTask<T> task, Func<WWW, T> result)
		{
			Load(url, delegate(WWW www)
			{
				// reason: invalid url, connection error, or http error
				if (!String.IsNullOrEmpty(www.error))
				{
					Log.E("Download from url failed: " + www.error);
					MessageQueue.Instance.PostAction(() => {
						task.Finish(false, www.error);
						www.Dispose();
					});
				}
				else
				{
					// The bundle or texture is read before the WWW is disposed; reversing the order
					// would lose it.
					MessageQueue.Instance.PostAction(() => {
						task.FinishSuccessfully(result(www));
						www.Dispose();
					});
				}
			});
		}

		private void CheckContentLoaded()
		{
			// Unity: after 4.3 bundles that have been already processed may download even faster, see Unity's issue 579709

			if (_www.isDone && Time.realtimeSinceStartup > _finishTime)
			{
				MessageQueue.Instance.PostAction(() => {
					_resultHandler(_www);
				});
			}
			else
			{
				MessageQueue.Instance.ScheduleNextFrame(CheckContentLoaded);
			}
		}
	}
}
