/*
 * Runs package actions one at a time and keeps a cancellation source and running task for each
 * package, grouped by batch GUID. StartTask registers a token, waits for the single-slot
 * semaphore, and then starts the action unless its batch or package was cancelled meanwhile. The
 * cancel methods cancel sources and drop their entries, so a missing batch entry counts as a
 * cancelled upload.
 */
using IxviDex.Entities;
using Newtonsoft.Json;
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static NLog.LogManager;
using static CalviRex.PipesCache;
using System.Diagnostics.CodeAnalysis;

namespace CalviRex
{
    internal static class PipesCache
    {
		private static object locker = new object();
		/// <summary>
		/// With one slot, only one package action runs at a time across all batches.
		/// </summary>
		private static Semaphore semaphore = new Semaphore(1, 1);

        private static Dictionary<Guid, Dictionary<int, Task>> _activeTasks  = new ();
		private static ConcurrentDictionary<Guid, ConcurrentDictionary<int, CancellationTokenSource>> _tokenCache = new ();
		/// <summary>
		/// Throws KeyNotFoundException once cancellation has removed the batch or package entry.
		/// </summary>
		internal static CancellationToken GetToken(Guid batchGuid, int packageId) =>
			_tokenCache[batchGuid][packageId].Token;

		internal static bool UploadCanceled(Guid batchGuid) => !_tokenCache.TryGetValue(batchGuid, out _);
		internal static void CancelPackage(Guid batchGuid, int packageId)
		{
			if (!_tokenCache.TryGetValue(batchGuid, out var cts))
				return;

			if (!cts.TryGetValue(packageId, out CancellationTokenSource value))
				return;

			value.Cancel();
			// Removing the entry sends a still-waiting StartTask for this package down the
			// cancelled path.
			cts.Remove(packageId, out _);
		}

		internal static void CancelBatch(Guid batchGuid)
		{
			if (
				!_tokenCache.TryGetValue(batchGuid, out var tokens) ||
				tokens?.Count == 0
				)
				return;

			if(tokens != null)
				foreach (var cts in tokens)
					cts.Value?.Cancel();

			// This also makes packages of the batch that are still queued on the semaphore fail
			// their recheck.
			_tokenCache.Remove(batchGuid, out _);
		}

		internal static async Task CancelAllAsync()
		{
			if(_tokenCache.Any()) //not worth it to lock cache since related tasks are cancelled anyway
				foreach (var tokens in _tokenCache)
					if(tokens.Value.Any())
						foreach (var cts in tokens.Value)
							cts.Value?.Cancel();

			if (_activeTasks.Any())
				await Task.WhenAll((
					from batchesActiveTasks in _activeTasks.Values from task in batchesActiveTasks.Values select task
				).ToList());
			
			_tokenCache.Clear();
		}

		internal static async Task StartTask(Guid batchGuid, int packageId, PackageData packageData, Action action)
		{
		    lock (locker) // this is needed for dictionary concurrency
		    {
			    // The lock makes two packages of a new batch share one inner map.
			    if (!_tokenCache.TryGetValue(batchGuid, out var cts) || cts == null)
				    cts = _tokenCache[batchGuid] = new ConcurrentDictionary<int, CancellationTokenSource>();
			    cts[packageId] = new CancellationTokenSource();
			}

		    semaphore.WaitOne();
			// Rechecked after the wait because cancellation may happen while queued; cancelled
			// packages are recorded as failed and release the slot.
			if (UploadCanceled(batchGuid) ||
				!_tokenCache.TryGetValue(batchGuid, out var batchTokens) ||
				!batchTokens.TryGetValue(packageId, out var packageCts))
			{
				FailedOperationsCache.Add(packageData);
				var package = packageData.Package;
				packageData.HandleCancelation(batchGuid, package.JobId, package.PackageId);
				semaphore.Release();
				return;
			}

			try
			{
				Task packageTask;
				lock (locker)
				{
					// Looked up once the slot is taken: the batch entry is dropped whenever its
					// last running package ends, also while later packages of the batch wait.
					if (!_activeTasks.TryGetValue(batchGuid, out var batchActiveTask) || batchActiveTask == null)
						batchActiveTask = _activeTasks[batchGuid] = new Dictionary<int, Task>();
					// The stored and awaited task is the continuation, which cleans up even if a
					// cancelled token stops the action from starting.
					packageTask = batchActiveTask[packageId] = Task.Factory.StartNew(
						action,
						packageCts.Token,
						TaskCreationOptions.AttachedToParent,
						TaskScheduler.Default
					).ContinueWith(t =>
					{
						lock (locker)
						{
							batchActiveTask.Remove(packageId);
							if (batchActiveTask.Count == 0)
								_activeTasks.Remove(batchGuid);
						}
						// Rethrowing lets awaiting packageTask or CancelAllAsync observe the
						// action's exception.
						if (t.IsFaulted)
							t.GetAwaiter().GetResult();
					});
				}
				await packageTask;
			}
			finally
			{
				semaphore.Release();
			}
		}
	}
}
