using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BradeLia.Logging;
using IxviDex.Entities;
using IxviDex.Entities.Messages.ResponseMessages;
using IxviDex.Entities.Responses;
using CalviRex.ColumnMapping;
using CalviRex.Helpers.Enums;
using CalviRex.Helpers.EventArguments;
using RestSharp;
using ResponseStatus = IxviDex.Entities.Messages.ResponseMessages.ResponseStatus;

namespace CalviRex;
public class PackageData
{
	public event EventHandler<EventArgs>
		ServiceProcessingStarted;

	public event EventHandler<EventArgs>
		ServiceProcessingProgress;

	public event EventHandler<EventArgs>
		ServiceProcessingFinished;

	public event EventHandler<EventArgs>
		ServicePackageProcessingFinished;

	public Guid BatchGuid { get; set; }

	public PackageUploadStatus Status { get; set; }

	/// <summary>
	/// Gets or sets the saved drawings.
	/// </summary>
	/// <value>
	/// The saved drawings as List<DrawingResponse>.
	/// </value>
	public ICollection<DrawingResponse>
		SavedDrawings{ get; set; }

	/// <summary>
	/// Gets or sets the saved fab pro data messages.
	/// </summary>
	/// <value>
	/// The saved fab pro data messages as List<FabProDataMessageResponse>.
	/// </value>
	public ICollection<FabProDataMessage>
		SavedFabProDataMessages { get; set; }

	/// <summary>
	/// Gets or sets the push/update related data.
	/// PackageDataMessage encapsulates Drawings, FabProObject and associated data.
	/// </summary>
	/// <value>
	/// Contains Drawings, FabProObject and associated data to push/update.
	/// </value>
	public PackageDataMessage
		Package{ get; set; }

	/// <summary>
	/// Gets or sets the column mapper uploader object.
	/// </summary>
	/// <value>
	/// Object contains give mapping entities data and corrosponding url to push the data.
	/// </value>
	public ColumnMapperUploader ColumnMapperUploader { get; }

	/// <summary>
	/// Gets the ignore revisions.
	/// </summary>
	/// <value>
	/// boolean value, whether to track back revision or not.
	/// </value>
	public bool IgnoreRevisions
	{
		get;
	}

	/// <summary>
	/// Gets the API URL.
	/// </summary>
	/// <value>
	/// target -API Url  where push/update data can be sent.
	/// </value>
	public string ApiUrl
	{
		get;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="PackageData"/> class.
	/// </summary>
	/// <param name="apiUrl">The API URL.</param>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="package">The package.</param>
	/// <param name="mappingSettings">The column mapping settings.</param>
	/// <param name="ignoreRevisions">The ignore revisions.</param>
	public PackageData(string apiUrl, Guid batchGuid, PackageDataMessage package, MappingSettings mappingSettings, bool ignoreRevisions)
	{
		ApiUrl = apiUrl;
		Package = package;
		// The mapper is created with the package's job and package ids, so one mapper serves only
		// this package.
		ColumnMapperUploader = new ColumnMapperUploader(ApiUrl, batchGuid, package.JobId, package.PackageId, mappingSettings);
		IgnoreRevisions = ignoreRevisions;
		BatchGuid = batchGuid;
		// The mapper's progress events are forwarded through this object's own progress event.
		ColumnMapperUploader.ServiceProcessingProgress += OnServiceProcessingProgress;

	}

	/// <summary>
	/// Uploads the data for collection entites(Drawings, FabProObjects, Conduit data) part of this class.
	/// </summary>
	/// <param name="response">The response passed to indicate status of current process in series.</param>
	/// <returns>Task.</returns>
	public async Task UploadData(BatchResponse response = null)
	{
		try
		{
			await PostDrawings(BatchGuid, Package, response);
		}
		catch (Exception ex)
		{
			HandleExceptionInProcess(ex, BatchGuid, Package.JobId, Package.PackageId, response);
		}

		// This event is raised after success, failure or cancellation alike; Invoke without a null
		// check throws when no handler is attached, and PackageId must have a value.
		ServicePackageProcessingFinished.Invoke(this, new PackageProcessingFinishedEventArgs(BatchGuid, Package.PackageId.Value));

		try
		{
			// A monitoring failure is logged and swallowed so that it does not fail the upload.
			DesktopApp_Datadog_Logger.UploadResultToDataDog(response);

		}
		catch(Exception ex)
		{
			Log.Instance.Error(ex, "Failed to send results to DataDog");
		}


	}

	/// <summary>
	/// Handles the cancelation of Batch or Package.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="jobId">The job identifier.</param>
	/// <param name="packageId">The package identifier.</param>
	/// <param name="response">The response.</param>
	internal void HandleCancelation(Guid batchGuid, int? jobId, int? packageId, BatchResponse response = null)
	{
		// Without a response object, nothing is known of the finished steps, so only drawings are
		// reported as cancelled.
		if (response == null)
		{
			this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
				batchGuid,
				jobId,
				packageId,
				OperationDataType.Drawings,
				OperationStatus.Canceled));
			return;
		}

		// Cancelled events are raised only for the data types that have no result recorded for
		// this package, so steps that already finished keep their reported status.
		if (response.Drawings.Where(d => d.PackageId == packageId).Count() == 0)
		{
			this.ServiceProcessingProgress?.Invoke(
				this,
				new BatchProcessingProgressEventArgs(
					batchGuid,
					jobId,
					packageId,
					OperationDataType.Drawings,
					OperationStatus.Canceled));
		}

		if (response.FabProObjects.Where(f => f.PackageId == packageId).Count() == 0)
		{
			this.ServiceProcessingProgress?.Invoke(
				this,
				new BatchProcessingProgressEventArgs(
					batchGuid,
					jobId,
					packageId,
					OperationDataType.FabProObjects,
					OperationStatus.Canceled));
		}

		if (response.ConduitBendInfos.Where(c => c.PackageId == packageId).Count() == 0)
		{
			this.ServiceProcessingProgress?.Invoke(
				this,
				new BatchProcessingProgressEventArgs(
					batchGuid,
					jobId,
					packageId,
					OperationDataType.ConduitBendData,
					OperationStatus.Canceled));
		}

		response.Status = ResponseStatus.Canceled;
	}


	/// <summary>
	/// Posts the drawings.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="package">The package.</param>
	/// <param name="response">The response.</param>
	/// <returns>Task.</returns>
	/// <exception cref="OperationCanceledException">If batch processing has been canceled.</exception>
	private async Task PostDrawings(Guid batchGuid, PackageDataMessage package, BatchResponse response)
	{
		int packageId = package.PackageId.Value;
		var drawingToken = PipesCache.GetToken(batchGuid, packageId);

		// Any status past drawings means drawings were saved on an earlier attempt, so a retried
		// package resumes at the fab pro step instead of posting drawings again.
		if (this.Status != PackageUploadStatus.None && this.Status != PackageUploadStatus.DrawingsUploadFailed)
		{
			this.PostFabProObjects(batchGuid, package, response).Wait();
			return;
		}

		// On success, UploadDrawing has already run the later steps through PostFabProObjects, so
		// nothing is left to do here.
		if (package.Drawings.Any() && this.UploadDrawing(batchGuid, package, response).Result == UploadStatus.Success)
		{
			return;
		}

		// Reached for an empty drawing list and for a failed upload alike, so the message says no
		// drawings were found in both cases.
		if (response != null)
		{
			string errorMessage = $"No Drawings found for upload. (package: {package.PackageName}) (packageId: {package.PackageId})";

			DesktopApp_Datadog_Logger.SetErrorResponseForDatadog(response, package, packageId, errorMessage);
		}

		// save package in cache
		this.Status = PackageUploadStatus.DrawingsUploadFailed;
		// The package is kept for a retry with a status that makes the next attempt start again at
		// drawings.
		FailedOperationsCache.Add(this);
	}


	/// <summary>
	/// Posts the fab pro objects.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="package">The package.</param>
	/// <param name="response">The response.</param>
	/// <returns></returns>
	/// <exception cref="OperationCanceledException">If batch processing has been canceled.</exception>
	private async Task PostFabProObjects(Guid batchGuid, PackageDataMessage package, BatchResponse response)
	{
		int? jobId = package.JobId;
		int packageId = package.PackageId.Value;

		// Fab pro objects are skipped only when the stored status is past that step, so a retry
		// continues with conduit bends.
		if ((this.Status != PackageUploadStatus.None && this.Status != PackageUploadStatus.DrawingsUploadFailed && this.Status != PackageUploadStatus.FabProObjectUploadFailed))
		{
			this.PostConduitBends(batchGuid, package, response).Wait();
			return;
		}

		// If the package has no fab pro objects, the conduit step never runs and the package is
		// not cached for a retry.
		if (package.FabProObjects.Any())
		{
			if (UploadFabProObjects(batchGuid, package, response).Result == UploadStatus.Success)
			{
				return;
			}
		}
		else
		{
			if (response != null)
			{
				string errorMessage = $"No FabProObjects found for uploaded. (package: {package.PackageName}) (packageId: {package.PackageId})";

				DesktopApp_Datadog_Logger.SetErrorResponseForDatadog(response, package, packageId, errorMessage);
			}

			return;
		}

		// save package in cache
		this.Status = PackageUploadStatus.FabProObjectUploadFailed;
		FailedOperationsCache.Add(this);
	}

	/// <summary>
	/// Posts the conduit bends.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="package">The package.</param>
	/// <param name="response">The response.</param>
	/// <exception cref="OperationCanceledException">If batch processing has been canceled.</exception>
	private async Task PostConduitBends(Guid batchGuid, PackageDataMessage package, BatchResponse response)
	{
		// When no conduit push is needed, reaching this point counts as full success for the
		// package.
		if (package.IsConduitPushRequired == false)
		{
			// Indicate the packaging process has succeeded (though it actually didn't fully, the final configuration did).
			if (response != null)
			{
				response.Status = ResponseStatus.Successed;
			}
			Status = PackageUploadStatus.Success;
			return;
		}

		int packageId = package.PackageId.Value;
		int? jobId = package.JobId.Value;

		// An empty conduit list also counts as success, but Status is left unchanged, unlike the
		// branch above.
		if (package.ConduitBends.Any())
		{
			if (UploadConduits(batchGuid, package, response).Result == UploadStatus.Success)
			{
				return;
			}
		}
		else
		{
			if (response != null)
			{
				response.Status = ResponseStatus.Successed;
			}

			return;
		}

		// save package in cache
		this.Status = PackageUploadStatus.ConduitBendDataUploadFailed;
		FailedOperationsCache.Add(this);
	}

	/// <summary>
	/// Uploads the drawing related data.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="package">The package object to upload.</param>
	/// <param name="response">The batch/package response object.</param>
	/// <returns>Task UploadStatus success or failed.</returns>
	/// <exception cref="OperationCanceledException">If batch processing has been canceled.</exception>
	private async Task<UploadStatus> UploadDrawing(Guid batchGuid, PackageDataMessage package, BatchResponse response)
	{
		int? jobId = package.JobId;
		int packageId = package.PackageId.Value;
		var cancelationToken = PipesCache.GetToken(batchGuid, packageId);

		this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
				batchGuid,
				jobId,
				packageId,
				OperationDataType.Drawings,
				OperationStatus.Uploading));

		cancelationToken.ThrowIfCancellationRequested();

		RestResponse<List<DrawingResponse>> drawingResponse = null;

		var drawsList = splitDrawings(package.Drawings, 150);

		foreach (var draws in drawsList)
		{
			var chunkResponse = await RestRequests.PostDrawings(this.ApiUrl, packageId, draws, "revit", cancelationToken);
			// A null result from a chunk is skipped, so a batch whose requests all return null
			// leaves the merged response null and is treated as a failure.
			if(chunkResponse is not null)
			{
				if(drawingResponse == null)
				{
					drawingResponse = chunkResponse;
				}
				else
				{
					// The merged response takes the status code of the latest failing chunk, and
					// error texts are joined with newlines. Data from failed chunks is dropped.
					if(chunkResponse.StatusCode != System.Net.HttpStatusCode.OK)
					{
						drawingResponse.StatusCode = chunkResponse.StatusCode;
						if (string.IsNullOrWhiteSpace(drawingResponse.ErrorMessage))
						{
							drawingResponse.ErrorMessage = chunkResponse.ErrorMessage;
						}
						else
						{
							drawingResponse.ErrorMessage += "\n" + chunkResponse.ErrorMessage;
						}

					}
					else
					{
						// Data from successful chunks is appended, so the merged Data holds every
						// saved drawing from every chunk.
						drawingResponse.Data.AddRange(chunkResponse.Data);
					}
				}
			}
		}
		

		// check if the response is not null or the web request was successfull or if 
		// the returned drawings are not null or count is 0
		if (drawingResponse != null && this.isResponseSuccessful(drawingResponse)
			&& drawingResponse.Data.Any())
		{
			// Kept so the later steps can match fab pro objects to drawings by name and fill in
			// drawing ids.
			this.SavedDrawings = drawingResponse.Data;

			if (package.Drawings.Any(drawing => drawing.MajPath != null))
			{
				var isMajFilesUploaded = await this.UploadMAJs(drawingResponse.Data, batchGuid, package);
				if (!isMajFilesUploaded)
				{
					this.InvokeDrawingProcessFailure(batchGuid, jobId, packageId);

					FailedOperationsCache.Add(this);
					return UploadStatus.Fail;
				}
			}

			// Column mappings are sent only after MAJ files succeed, because a MAJ failure returns
			// earlier.
			var mappingSuccess = this.ColumnMapperUploader.UploadColumnMappings(drawingResponse.Data).Result;

			if (!mappingSuccess)
			{
				this.InvokeDrawingProcessFailure(
					batchGuid,
					jobId,
					packageId,
					"Column mapper uploading failed for drawing mapping.");

				FailedOperationsCache.Add(this);
				return UploadStatus.Fail;
			}

			response?.Drawings?.Add(new ResponseData<DrawingDataMessage>(
				drawingResponse.StatusCode == System.Net.HttpStatusCode.OK ? ResponseStatus.Successed : ResponseStatus.Failed,
				packageId,
				drawingResponse.Data.Select(d => d.AsDrawingInfo()).ToList()));

			this.InvokeDrawingProcessSuccess(batchGuid, jobId, packageId);

			// The next step runs inside this step, so a success here means the whole chain after
			// drawings has also run.
			this.PostFabProObjects(batchGuid, package, response).Wait();
			return UploadStatus.Success;
		}

		// drawing upload process is not successfull
		this.InvokeDrawingProcessFailure(batchGuid, jobId, packageId, drawingResponse?.ErrorMessage);
		this.InvokeFabProObjectProcessFailure(batchGuid, jobId, packageId, drawingResponse?.ErrorMessage);
		this.InvokeConduitBendsProcessFailure(batchGuid, jobId, packageId, drawingResponse?.ErrorMessage);

		if (response != null)
		{
			DesktopApp_Datadog_Logger.SetErrorResponseForDatadog(
				response,
				package,
				packageId,
				drawingResponse,
				typeof(DrawingResponse).Name);
		}


		return UploadStatus.Fail;
	}

	/// <summary>
	/// Uploads the fab pro objects.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="package">The package object to upload.</param>
	/// <param name="response">The batch/package response object.</param>
	/// <returns>Task UploadStatus success or failed.</returns>
	/// <exception cref="OperationCanceledException">If batch processing has been canceled.</exception>
	private async Task<UploadStatus> UploadFabProObjects(Guid batchGuid, PackageDataMessage package, BatchResponse response)
	{
		int? jobId = package.JobId;
		int packageId = package.PackageId.Value;
		var cancelationToken = PipesCache.GetToken(batchGuid, packageId);

		this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
				batchGuid,
				jobId,
				packageId,
				OperationDataType.FabProObjects,
				OperationStatus.Uploading));

		// Only objects whose drawing came back from the service are posted; the others are logged
		// and dropped.
		var fabProObjectsToPost = this.GetFabProObjectsForExistingDrawings(package.FabProObjects, this.SavedDrawings);

		if (fabProObjectsToPost.Any())
		{
			cancelationToken.ThrowIfCancellationRequested();

			RestResponse<FabProResponse> fabProResponse = null;

			//split 
			var fabProObjetsList = this.splitFabProObjects(fabProObjectsToPost, 150);
			foreach (var fabProObjetArray in fabProObjetsList)
			{
				var result = await RestRequests.PostFabProObjects(this.ApiUrl, fabProObjetArray, this.IgnoreRevisions, cancelationToken);
				if (result is not null)
				{
					if(fabProResponse == null)
					{
						fabProResponse = result;
					}
					else
					{
						if(result.StatusCode != System.Net.HttpStatusCode.OK)
						{
							fabProResponse.StatusCode = result.StatusCode;
							if (string.IsNullOrWhiteSpace(fabProResponse.ErrorMessage))
							{
								fabProResponse.ErrorMessage = result.ErrorMessage;
							}
							else
							{
								fabProResponse.ErrorMessage += "\n" + result.ErrorMessage;
							}

						}
						else
						{
							// Only Created and NotModified are merged from later chunks;
							// ResultData is taken from the first chunk's response object.
							appendCollectionData(fabProResponse.Data.Created, result.Data.Created);
							appendCollectionData(fabProResponse.Data.NotModified, result.Data.NotModified);
						}
					}
				}
			}


			// check if the response is not null or the web request was successfull or if 
			// the returned drawings are not null or count is 0
			if (fabProResponse != null
				&& this.isResponseSuccessful(fabProResponse))
			{

				// Status OK with no result data is only logged; the step still goes on as a
				// success.
				if (fabProResponse.Data.ResultData.Count == 0)
				{
					Log.Instance.Warn(
						$"Revit-Item push succeeded with {System.Net.HttpStatusCode.OK} but no response data was returned");
				}

				var mappingSuccess = false;

				mappingSuccess = await this.ColumnMapperUploader.UploadColumnMappings(
					fabProResponse.Data,
					jobId,
					packageId);

				if (!mappingSuccess)
				{
					this.InvokeFabProObjectProcessFailure(
						batchGuid,
						jobId,
						packageId,
						"Column mapper uploading failed for items mapping.");

					FailedOperationsCache.Add(this);
					return UploadStatus.Fail;
				}

				this.SavedFabProDataMessages = fabProResponse.Data.ResultData;

				response?.FabProObjects?.Add(new ResponseData<FabProDataMessage>(
					fabProResponse.StatusCode == System.Net.HttpStatusCode.OK ? ResponseStatus.Successed : ResponseStatus.Failed,
					packageId,
					fabProResponse.Data.ResultData));

				this.InvokeFabProObjectProcessSuccess(batchGuid, jobId, packageId);

				// Drawing ids are filled in after the response has been recorded, and the name
				// match uses Name, while the earlier filter used OriginalName.
				foreach (var el in fabProResponse.Data.ResultData)
				{
					DrawingResponse draw =
						(from d in this.SavedDrawings
						 where d.Name == el.DrawingName
						 select d).FirstOrDefault();

					if (draw != null)
					{
						el.DrawingId = draw.Id;
					}
				}

				this.PostConduitBends(batchGuid, package, response).Wait();

				return UploadStatus.Success;
			}

			// When the service marks its errors as ignorable, the step counts as a success and the
			// package's own fab pro objects are used as the saved result.
			if (fabProResponse != null && fabProResponse.Data.IgnoreErrorResponse)
			{
				// soft error processing on the API response
				this.SavedFabProDataMessages = package.FabProObjects;
				var mappingSuccess = await this.ColumnMapperUploader.UploadColumnMappings(
					fabProResponse.Data,
					jobId,
					packageId);

				if (!mappingSuccess)
				{
					this.InvokeFabProObjectProcessFailure(
						batchGuid,
						jobId,
						packageId,
						"Column mapper uploading failed for items mapping.");

					FailedOperationsCache.Add(this);
					return UploadStatus.Fail;
				}

				response?.FabProObjects?.Add(new ResponseData<FabProDataMessage>(
					ResponseStatus.Successed,
					packageId,
					package.FabProObjects));

				this.InvokeFabProObjectProcessSuccess(batchGuid, jobId, packageId);

				this.PostConduitBends(batchGuid, package, response).Wait();

				return UploadStatus.Success;
			}

			// fabpro object upload process is not successfull
			this.InvokeFabProObjectProcessFailure(batchGuid, jobId, packageId, fabProResponse?.ErrorMessage);
			// A fab pro failure also marks conduit bends as failed, because conduits are filtered
			// against saved fab pro objects.
			this.InvokeConduitBendsProcessFailure(batchGuid, jobId, packageId, fabProResponse?.ErrorMessage);

			if (response != null)
			{
				DesktopApp_Datadog_Logger.SetErrorResponseForDatadog(
					response,
					package,
					packageId,
					fabProResponse,
					typeof(FabProResponse).Name);
			}
		}
		else
		{

			this.InvokeFabProObjectProcessFailure(batchGuid, jobId, packageId);
			this.InvokeConduitBendsProcessFailure(batchGuid, jobId, packageId);

			if (response != null)
			{
				string errorMessage = $"No FabProObjects found for following drawings: {string.Join(", ", this.SavedDrawings.Select(x => x.Name))}(package: {package.PackageName}) (packageId: {package.PackageId})";

				DesktopApp_Datadog_Logger.SetErrorResponseForDatadog(response, package, packageId, errorMessage);
			}
		}

		return UploadStatus.Fail;
	}



	/// <summary>
	/// Uploads the conduits.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="package">The package object to upload.</param>
	/// <param name="response">The batch/package response object.</param>
	/// <returns>Task UploadStatus success or failed.</returns>
	/// <exception cref="OperationCanceledException">If batch processing has been canceled.</exception>
	/// <exception cref="NullReferenceException">When SavedFabProDataMessages are not present/null.</exception>
	private async Task<UploadStatus> UploadConduits(Guid batchGuid, PackageDataMessage package, BatchResponse response)
	{
		int? jobId = package.JobId;
		int packageId = package.PackageId.Value;
		var cancelationToken = PipesCache.GetToken(batchGuid, packageId);

		this.ServiceProcessingProgress?.Invoke(
				this,
				new BatchProcessingProgressEventArgs(
					batchGuid,
					jobId,
					packageId,
					OperationDataType.ConduitBendData,
					OperationStatus.Uploading));

		// Conduit data is kept only when a saved fab pro object has the same GloballyUniqueId;
		// SavedFabProDataMessages must be set before this runs.
		var conduitBendDataToPost =
			this.getConduitBendDataForExistingFabProObjects(package.ConduitBends, this.SavedFabProDataMessages);

		if (conduitBendDataToPost.Any())
		{
			cancelationToken.ThrowIfCancellationRequested();

			RestResponse<ConduitResponse> conduitBendResponse = null;

			var condulistArray = this.splitConduitBendData(conduitBendDataToPost, 150);

			foreach (var condulist in condulistArray)
			{
				var result = await RestRequests.PostConduitBends(this.ApiUrl, condulist, this.IgnoreRevisions, cancelationToken);

				if(result is not null)
				{
					if(conduitBendResponse == null)
					{
						conduitBendResponse = result;
					}
					else
					{
						if(result.StatusCode != System.Net.HttpStatusCode.OK)
						{
							conduitBendResponse.StatusCode = result.StatusCode;
							if (string.IsNullOrWhiteSpace(conduitBendResponse.ErrorMessage))
							{
								conduitBendResponse.ErrorMessage = result.ErrorMessage;
							}
							else
							{
								conduitBendResponse.ErrorMessage += "\n" + result.ErrorMessage;
							}

						}
						else
						{
							// Created, Updated and NotModified are merged from successful chunks;
							// ResultData comes from the first response.
							appendCollectionData(conduitBendResponse.Data.Created, result.Data.Created);
							appendCollectionData(conduitBendResponse.Data.Updated, result.Data.Updated);
							appendCollectionData(conduitBendResponse.Data.NotModified, result.Data.NotModified);
							}
						
					}
				
				}
			}

			// check if the response is not null or the web request was successfull or if 
			// the returned drawings are not null or count is 0
			if (conduitBendResponse != null
				&& this.isResponseSuccessful(conduitBendResponse)
				&& conduitBendResponse.Data.ResultData.Any())
			{
				response?.ConduitBendInfos?.Add(new ResponseData<ConduitDataMessage>(
					conduitBendResponse.StatusCode == System.Net.HttpStatusCode.OK ? ResponseStatus.Successed : ResponseStatus.Failed,
					package.PackageId.Value,
					conduitBendResponse.Data.ResultData));

				this.InvokeConduitBendsProcessSuccess(batchGuid, jobId, packageId);
				if (response != null)
				{
					response.Status = ResponseStatus.Successed;
				}

				// Only this point and the no-conduit path in PostConduitBends set the package
				// status to Success.
				this.Status = PackageUploadStatus.Success;
				return UploadStatus.Success;
			}

			// conduit upload process failed
			this.InvokeConduitBendsProcessFailure(batchGuid, jobId, packageId, conduitBendResponse?.ErrorMessage);

			if (response != null)
			{
				DesktopApp_Datadog_Logger.SetErrorResponseForDatadog(
					response,
					package,
					packageId,
					conduitBendResponse,
					typeof(ConduitResponse).Name);
			}
		}
		else
		{
			this.InvokeConduitBendsProcessFailure(batchGuid, jobId, packageId);

			if (response != null)
			{
				string errorMessage = $"No Conduit Bends found for upload. (package: {package.PackageName}) (packageId: {package.PackageId})";

				DesktopApp_Datadog_Logger.SetErrorResponseForDatadog(response, package, packageId, errorMessage);
			}
		}

		return UploadStatus.Fail;
	}

	/// <summary>
	/// Uploads the MAJ files.
	/// </summary>
	/// <param name="drawingResponses">The drawing responses.</param>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="package">The package.</param>
	/// <returns></returns>
	/// <exception cref="OperationCanceledException">If batch processing has been canceled.</exception>
	private async Task<bool> UploadMAJs(List<DrawingResponse> drawingResponses, Guid batchGuid, PackageDataMessage package)
	{
		var files = new List<string>();
		var majList = new List<object>();
		var jobId = package.JobId;
		var packageId = package.PackageId;

		foreach (var drawingResponse in drawingResponses)
		{
			// Drawings are matched by OriginalName. A response with no matching drawing in the
			// package makes FirstOrDefault return null, and reading MajPath then throws.
			var majPath = package.Drawings.FirstOrDefault(d => d.DrawingName == drawingResponse.OriginalName).MajPath;

			// The non-short-circuit & still evaluates File.Exists when majPath is null;
			// File.Exists returns false for null.
			if (majPath != null & File.Exists(majPath))
			{
				var fileName = Path.GetFileName(majPath);
				majList.Add(new
				{
					DrawingId = drawingResponse.Id,
					FileName = fileName
				});
				files.Add(majPath);
			}
		}

		this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
				batchGuid,
				jobId,
				packageId,
				OperationDataType.MAJFiles,
				OperationStatus.Uploading));

		// The request is sent even when no file was found, with empty lists; JobId must have a
		// value here.
		var response = await RestRequests.PostMAJFiles(this.ApiUrl, package.JobId.Value, files, majList);

		if (response.IsSuccessful)
		{
			this.InvokeMAJProcessSuccess(batchGuid, jobId, packageId);
		}
		else
		{
			this.InvokeMAJProcessFailure(batchGuid, jobId, packageId);
		}

		return response.IsSuccessful;
	}

	/// <summary>
	/// Handles the exception in task process.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="jobId">The job identifier.</param>
	/// <param name="packageId">The package identifier.</param>
	/// <param name="ex">The ex.</param>
	/// <param name="response">The response.</param>
	private void HandleExceptionInProcess(Exception ex, Guid batchGuid, int? jobId, int? packageId, BatchResponse response)
	{
		// A cancellation may arrive directly or wrapped as the inner exception of another
		// exception; both are routed to cancellation handling.
		if (ex is OperationCanceledException || ex.InnerException is TaskCanceledException)
		{
			this.HandleCancelation(batchGuid, jobId, packageId, response);
		}
		else
		{
			if (response != null)
			{
				response.Status = ResponseStatus.Failed;
			}
			Log.Instance.Error(ex);
		}

		// Any exception resets the status to None, so the retry starts again from drawings.
		this.Status = PackageUploadStatus.None;
		// save package in cache
		FailedOperationsCache.Add(this);
	}

	/// <summary>
	/// Gets the fab pro objects for existing drawings.
	/// </summary>
	/// <param name="initialFabProObjects">The initial fab pro objects.</param>
	/// <param name="drawings">The drawings.</param>
	/// <returns></returns>
	private ICollection<FabProDataMessage> GetFabProObjectsForExistingDrawings(ICollection<FabProDataMessage> initialFabProObjects, ICollection<DrawingResponse> drawings)
	{
		var drawingNames = new HashSet<string>(drawings.Select(p => p.OriginalName));
		// The match uses DrawingName against the drawings' OriginalName.
		var notExisting = initialFabProObjects.Where(p => !drawingNames.Contains(p.DrawingName)).ToList();
		if (notExisting.Count > 0)
		{
			var names = notExisting.Select(p => p.DrawingName).Distinct();
			Log.Instance.Error("Drawings missing in FabPro: " + string.Join(",", names));
		}

		// Except compares by equality and also removes duplicates from the result.
		return initialFabProObjects.Except(notExisting).ToList();
	}

	/// <summary>
	/// Gets the conduit bend data for existing fab pro objects.
	/// </summary>
	/// <param name="initialConduitBendData">The initial conduit bend data.</param>
	/// <param name="fabProObjects">The fab pro objects.</param>
	/// <returns></returns>
	private ICollection<ConduitDataMessage> getConduitBendDataForExistingFabProObjects(
		ICollection<ConduitDataMessage> initialConduitBendData,
		ICollection<FabProDataMessage> fabProObjects)
	{
		var unresolvedFabPronotExisting =
			initialConduitBendData.Where(c =>
				!fabProObjects.Any(f => f.GloballyUniqueId == c.GloballyUniqueId));

		// Except also removes duplicate conduit entries from the returned list.
		return initialConduitBendData.Except(unresolvedFabPronotExisting).ToList();
	}

	/// <summary>
	/// Determines whether the specified response is successful.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="response">The response.</param>
	/// <returns>
	///   <c>true</c> if the specified response is successful; otherwise, <c>false</c>.
	/// </returns>
	private bool isResponseSuccessful<T>(RestResponse<T> response) =>
		response != null && response?.StatusCode == System.Net.HttpStatusCode.OK;

	/// <summary>
	/// Splits the drawings.
	/// </summary>
	/// <param name="drawings">The drawings.</param>
	/// <param name="length">The length.</param>
	/// <returns>List of List of Drawings</returns>
	private IEnumerable<List<DrawingDataMessage>> splitDrawings(IEnumerable<DrawingDataMessage> drawings, int length)
	{
		// Ceiling division gives the number of chunks. Example: 301 drawings with length 150 give
		// (301 + 149) / 150 = 3 chunks of 150, 150 and 1. Unlike the other splits, this one
		// ignores drawing names.
		return Enumerable.Range(0, (drawings.Count() + length - 1) / length).Select(n => drawings.Skip(n * length).Take(length).ToList());
	}
	/// <summary>
	/// Splits the fab pro objects.
	/// </summary>
	/// <param name="fabProObjects">The fab pro objects.</param>
	/// <param name="length">The length.</param>
	/// <returns>List of List of FabProObjects</returns>
	private IEnumerable<List<FabProDataMessage>> splitFabProObjects(IEnumerable<FabProDataMessage> fabProObjects, int length)
	{
		List<List<FabProDataMessage>> result = new List<List<FabProDataMessage>>();
		List<FabProDataMessage> lastBatch = new List<FabProDataMessage>();
		bool lastBatchFullShort = true;
		// Objects are grouped by DrawingName so that one drawing's items always travel in the same
		// request; a group is never split across batches.
		foreach (var drawingGroup in fabProObjects.GroupBy(f => f.DrawingName))
		{
			// A group at or above the limit gets a batch of its own, so a single batch can exceed
			// the limit. Example: a group of 200 becomes one batch of 200.
			if (drawingGroup.Count() >= length)
			{
				lastBatchFullShort = true; // force this large batch to create its own package
			}
			else
			{
				// A group is appended to the open batch only while the sum stays within the limit.
				// Example with length 150: groups of 100, 40 and 30 give batches of 140 and 30.
				lastBatchFullShort = drawingGroup.Count() + lastBatch.Count() > length;   // would we overflow if we added the whole drawing ??
			}
			
			// The open batch is closed only when it holds items; this keeps an oversized first
			// group from leaving an empty batch in front of it.
			if (lastBatchFullShort && lastBatch.Any())
			{
				result.Add(lastBatch);
				lastBatch = new List<FabProDataMessage>();
			}

			lastBatch.AddRange(drawingGroup);
		}

		// The last open batch is flushed after the loop; empty input gives an empty list, so no
		// request is sent.
		if (lastBatch.Any())
		{
			result.Add(lastBatch);
		}

		return result;
	}
	/// <summary>
	/// Splits the conduit bend data.
	/// </summary>
	/// <param name="conduitBendData">The conduit bend data.</param>
	/// <param name="length">The length.</param>
	/// <returns>List of List of ConduitDataMessage</returns>
	private IEnumerable<List<ConduitDataMessage>> splitConduitBendData(IEnumerable<ConduitDataMessage> conduitBendData, int length)
	{
		List<List<ConduitDataMessage>> result = new List<List<ConduitDataMessage>>();
		List<ConduitDataMessage> lastBatch = new List<ConduitDataMessage>();
		bool lastBatchFullShort = true;
		// Same drawing-grouped batching as the fab pro split: batches stay at or below the limit
		// unless a single drawing's group is larger.
		foreach (var drawingGroup in conduitBendData.GroupBy(f => f.DrawingName))
		{
			if (drawingGroup.Count() >= length)
			{
				lastBatchFullShort = true; // force this large batch to create its own package
			}
			else
			{
				lastBatchFullShort = drawingGroup.Count() + lastBatch.Count() > length;   // would we overflow if we added the whole drawing ??
			}

			if (lastBatchFullShort && lastBatch.Any())
			{
				result.Add(lastBatch);
				lastBatch = new List<ConduitDataMessage>();
			}

			lastBatch.AddRange(drawingGroup);
		}
		if (lastBatch.Any())
		{
			result.Add(lastBatch);
		}

		return result;
	}


	/// <summary>
	/// Does nothing when either collection is null or the added collection is empty.
	/// </summary>
	private void appendCollectionData<T>(ICollection<T>? sourceCollection, IEnumerable<T>? collectionToAdd)
	{
		if(sourceCollection == null || collectionToAdd == null)
		{
			return;
		}

		if(!collectionToAdd.Any())
		{
			return;
		}

		foreach(var element in collectionToAdd)
		{
			sourceCollection.Add(element);
		}
	}

	/// <summary>
	/// Called when [service processing progress].
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>

	private void OnServiceProcessingProgress(object sender, EventArgs eventArgs)
	{
		this.ServiceProcessingProgress?.Invoke(
			this,
			eventArgs);
	}

	/// <summary>
	/// Invokes the drawing process success.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="jobId">The job identifier.</param>
	/// <param name="packageId">The package identifier.</param>
	private void InvokeDrawingProcessSuccess(Guid batchGuid, int? jobId, int? packageId)
	{
		this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
					batchGuid,
					jobId,
					packageId,
					OperationDataType.Drawings,
					OperationStatus.Success));
	}
	/// <summary>
	/// Invokes the drawing process failure.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="jobId">The job identifier.</param>
	/// <param name="packageId">The package identifier.</param>
	/// <param name="errorMessage">The error message.</param>
	private void InvokeDrawingProcessFailure(Guid batchGuid, int? jobId, int? packageId, string errorMessage = null)
	{
		this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
					batchGuid,
					jobId,
					packageId,
					OperationDataType.Drawings,
					OperationStatus.Failed,
					errorMessage));
	}
	/// <summary>
	/// Invokes the fab pro object process success.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="jobId">The job identifier.</param>
	/// <param name="packageId">The package identifier.</param>
	private void InvokeFabProObjectProcessSuccess(Guid batchGuid, int? jobId, int? packageId)
	{
		this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
					batchGuid,
					jobId,
					packageId,
					OperationDataType.FabProObjects,
					OperationStatus.Success));
	}
	/// <summary>
	/// Invokes the fab pro object process failure.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="jobId">The job identifier.</param>
	/// <param name="packageId">The package identifier.</param>
	/// <param name="errorMessage">The error message.</param>
	private void InvokeFabProObjectProcessFailure(Guid batchGuid, int? jobId, int? packageId, string errorMessage = null)
	{
		this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
					batchGuid,
					jobId,
					packageId,
					OperationDataType.FabProObjects,
					OperationStatus.Failed,
					errorMessage));
	}
	/// <summary>
	/// Invokes the conduit bends process success.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="jobId">The job identifier.</param>
	/// <param name="packageId">The package identifier.</param>
	private void InvokeConduitBendsProcessSuccess(Guid batchGuid, int? jobId, int? packageId)
	{
		this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
						batchGuid,
						jobId,
						packageId,
						OperationDataType.ConduitBendData,
						OperationStatus.Success));
	}
	/// <summary>
	/// Invokes the conduit bends process failure.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="jobId">The job identifier.</param>
	/// <param name="packageId">The package identifier.</param>
	/// <param name="errorMessage">The error message.</param>
	private void InvokeConduitBendsProcessFailure(Guid batchGuid, int? jobId, int? packageId, string errorMessage = null)
	{
		this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
						batchGuid,
						jobId,
						packageId,
						OperationDataType.ConduitBendData,
						OperationStatus.Failed,
						errorMessage));
	}
	/// <summary>
	/// Invokes the MAJ process success.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="jobId">The job identifier.</param>
	/// <param name="packageId">The package identifier.</param>
	private void InvokeMAJProcessSuccess(Guid batchGuid, int? jobId, int? packageId)
	{
		this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
					batchGuid,
					jobId,
					packageId,
					OperationDataType.MAJFiles,
					OperationStatus.Success));
	}

	/// <summary>
	/// Invokes the MAJ process failure.
	/// </summary>
	/// <param name="batchGuid">The batch unique identifier.</param>
	/// <param name="jobId">The job identifier.</param>
	/// <param name="packageId">The package identifier.</param>
	/// <param name="errorMessage">The error message.</param>
	private void InvokeMAJProcessFailure(Guid batchGuid, int? jobId, int? packageId, string errorMessage = null)
	{
		this.ServiceProcessingProgress?.Invoke(
			this,
			new BatchProcessingProgressEventArgs(
					batchGuid,
					jobId,
					packageId,
					OperationDataType.MAJFiles,
					OperationStatus.Failed,
					errorMessage));
	}
}
