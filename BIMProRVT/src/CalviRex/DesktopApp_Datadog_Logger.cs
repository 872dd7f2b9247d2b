/*
 * Turns a finished upload batch into Datadog result records, and rewrites a failed batch response
 * so that failure can be reported. UploadResultToDataDog maps the response status onto
 * Results.Status. It then logs one success record per non-empty collection, or builds a single
 * failure or cancel message with per-collection counts. Each record is written by creating a
 * ResultTracker, setting its Results and status-message map, and disposing it. The
 * SetErrorResponseForDatadog overloads build an error text and mark each package item as its own
 * failed entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using BradeLia.Fab.Authentication;
using BradeLia.Logging.Analytics;
using BradeLia.Net.Extensions.Primitives;
using IxviDex.Entities;
using IxviDex.Entities.Messages.ResponseMessages;
using IxviDex.Entities.Responses;
using RestSharp;
using ResponseStatus = IxviDex.Entities.Messages.ResponseMessages.ResponseStatus;

namespace CalviRex
{
	public static class DesktopApp_Datadog_Logger
	{

		public static void UploadResultToDataDog(this BatchResponse response)
		{
			if (response == null)
				return;

			// Successed maps to Succeeded and Canceled to Cancelled; any other status, such as
			// Failed, becomes Failed.
			var resultStatus = response.Status == ResponseStatus.Successed ? Results.Status.Succeeded : response.Status == ResponseStatus.Canceled ? Results.Status.Cancelled : Results.Status.Failed;
			if (resultStatus == Results.Status.Succeeded)
			{
				logUploadCollectionToDatadog(response.Drawings, resultStatus, response.TimeSpent, "Drawings");
				logUploadCollectionToDatadog(response.FabProObjects, resultStatus, response.TimeSpent, "Work-Items");
				if (BradeLiaFabRestClient.Instance.IsFeatureEnabled(electricalFeatureLocks))
				{
					// Conduit bends are only reported when IsFeatureEnabled accepts the electrical
					// feature locks.
					logUploadCollectionToDatadog(response.ConduitBendInfos, resultStatus, response.TimeSpent, "Conduit Bends");
				}


			}
			else
			{

				var trackerName = $"Upload {resultStatus}";
				// A cancel keeps a fixed text, while a failure uses the response's error message
				// or a fallback. The counts are appended below, e.g. "Drawing Count: 3" then
				// "Work-Items Count: 0".
				var logMessage = resultStatus == Results.Status.Cancelled ? "Upload Canceled." : response?.ErrorMessage ?? "No ErrorMessage to display.  Upload Failed.";
				logMessage += $"\n\nDrawing Count: {response.Drawings?.Count ?? 0}\nWork-Items Count: {response.FabProObjects?.Count ?? 0}";
				if (BradeLiaFabRestClient.Instance.IsFeatureEnabled(electricalFeatureLocks))
				{
					logMessage += $"\nConduit Bends Count: {response.ConduitBendInfos?.Count ?? 0}";
				}

				if (resultStatus == Results.Status.Failed)
				{
					// Each collection gets its own failed record with the same message and that
					// collection's count as the error count. Drawings and work items are logged
					// even at zero, but bends only when there are some.
					logFailureToDatadog(response, trackerName, logMessage, response.Drawings?.Count ?? 0);
					logFailureToDatadog(response, trackerName, logMessage, response.FabProObjects?.Count ?? 0);
					if (BradeLiaFabRestClient.Instance.IsFeatureEnabled(electricalFeatureLocks))
					{
						if ((response.ConduitBendInfos?.Count ?? 0) > 0) 
						{
							logFailureToDatadog(response, trackerName, logMessage, response.ConduitBendInfos?.Count ?? 0);
						}

					}
				}
				else
				{
					// A cancelled upload gets a single record with no successes and the drawing
					// count in the second count slot.
					using (var resultTracker = new ResultTracker(trackerName))
					{
						resultTracker.Results = new Results(resultStatus, logMessage, 0, response.Drawings?.Count ?? 0)
						{
							Duration = response?.TimeSpent == null ? TimeSpan.FromMinutes(0) : TimeSpan.FromTicks(response.TimeSpent)
						};
						// Every status value maps to the same message, so the tracker shows
						// logMessage whatever status it reports.
						resultTracker.StatusMesssageGetters = EnumExtensions.GetEnumValues<Results.Status>().ToDictionary(x => x, x => new Func<Results, string>(y => logMessage));
					}
				}
			}
		}

		/// <summary>
		/// Counts the Results entries across all ResponseData items; two items holding 2 and 3
		/// results give 5. TimeSpent is read as ticks for the duration.
		/// </summary>
		static void logUploadCollectionToDatadog<T>(ICollection<ResponseData<T>> data, Results.Status resultStatus, long uploadTime, string collectionName)
		{
			string trackerName = "Upload " + collectionName + " Result";
			// A non-success status or null data gives 0, which ends the method without logging.
			var responsesTotal = resultStatus == Results.Status.Succeeded ? data?.SelectMany(x => x.Results)?.Count() ?? 0 : 0;
			if (responsesTotal == 0)
				return;
			var logMessage = $"Upload {resultStatus}. {responsesTotal} {collectionName} Uploaded.";
			using (var resultTracker = new ResultTracker(trackerName))
			{
				resultTracker.Results = new Results(resultStatus, logMessage, responsesTotal, 0)
				{
					Duration = TimeSpan.FromTicks(uploadTime)
				};
				resultTracker.StatusMesssageGetters = EnumExtensions.GetEnumValues<Results.Status>().ToDictionary(x => x, x => new Func<Results, string>(y => logMessage));
			}
		}


		/// <summary>
		/// errorCount fills the second count slot of Results; the duration falls back to zero when
		/// there is no response time.
		/// </summary>
		static void logFailureToDatadog(BatchResponse response, string trackerName, string logMessage, int errorCount)
		{

			using (var resultTracker = new ResultTracker(trackerName))
			{
				resultTracker.Results = new Results(Results.Status.Failed, logMessage, 0, errorCount)
				{
					Duration = response?.TimeSpent == null ? TimeSpan.FromMinutes(0) : TimeSpan.FromTicks(response.TimeSpent)
				};
				resultTracker.StatusMesssageGetters = EnumExtensions.GetEnumValues<Results.Status>().ToDictionary(x => x, x => new Func<Results, string>(y => logMessage));
			}
		}

		/// <summary>
		/// Overrides the status and errorMessage in response with 2 (Failed) and given message.  
		/// Creates a single response for each type of data to let user know where to look for errors.  (Due to flaw in DataDog logging.)
		/// </summary>
		public static void SetErrorResponseForDatadog(this BatchResponse response, PackageDataMessage package, int packageId, RestResponseBase? restResponse, string? responseObjectType)
		{
			if (response == null)
				return;
			// Begins with "Response is null.", or with the code and description for a non-OK
			// status (e.g. "Status Code: 404 - Not Found."), otherwise "Status Code: null.". Each
			// non-empty REST field then follows on its own line.
			var errorMessage = $"{(restResponse is null ? "Response is null." : $"Status Code: {(restResponse?.StatusCode is not null and not HttpStatusCode.OK ? $"{(restResponse is null ? null : (int)restResponse.StatusCode)} - {restResponse.StatusDescription}." : "null.")}")}{appendIfNotNull("Response Status", restResponse?.ResponseStatus.ToString())}{appendIfNotNull("Error Message", restResponse?.ErrorMessage)}{appendIfNotNull("Error Exception", restResponse?.ErrorException?.Message)}{appendIfNotNull("Response Uri", restResponse?.ResponseUri?.ToString())}{appendIfNotNull("Response Object Type", responseObjectType)}{appendIfNotNull("Content", restResponse?.Content)}";
			response.SetErrorResponseForDatadog(package, packageId, errorMessage);
		}

		static string appendIfNotNull(string header, string? additionalData)
		{
			// A null or empty value adds nothing, so absent fields leave no header behind.
			if (string.IsNullOrEmpty(additionalData))
				return "";
			return $"\n{header}: {additionalData}";
		}

		/// <summary>
		/// Overrides the status and errorMessage in response with 2 (Failed) and given message.  Creates a single response for each type of data to let user know where to look for errors.  (Due to flaw in DataDog logging.)
		/// </summary>
		public static void SetErrorResponseForDatadog(this BatchResponse response, PackageDataMessage package, int packageId, string errorMessage)
		{
			response.ErrorMessage = errorMessage;
			// Each item becomes a ResponseData holding a one-element list, so a collection's Count
			// equals its item count in the package. The package's Drawings, FabProObjects and
			// ConduitBends must be non-null for these Select calls.
			var drawingResultCount = package.Drawings.Select(x => new ResponseData<DrawingDataMessage>(ResponseStatus.Failed, packageId, new List<DrawingDataMessage> { x })).ToList();
			response.Drawings = drawingResultCount;
			var fabProResultCount = package.FabProObjects.Select(x => new ResponseData<FabProDataMessage>(ResponseStatus.Failed, packageId, new List<FabProDataMessage> { x })).ToList();
			response.FabProObjects = fabProResultCount;
			var conduitBendResultCount = package.ConduitBends.Select(x => new ResponseData<ConduitDataMessage>(ResponseStatus.Failed, packageId, new List<ConduitDataMessage> { x })).ToList();
			response.ConduitBendInfos = conduitBendResultCount;
			// With Status set to Failed, a later UploadResultToDataDog call takes the failure
			// branch and logs these counts.
			response.Status = ResponseStatus.Failed;
		}
		/// <summary>
		/// The locks handed to IsFeatureEnabled to decide whether conduit bend data is reported.
		/// </summary>
		private static List<FeatureLocks> electricalFeatureLocks { get; } = new()
		{
			FeatureLocks.SendConduitBendsWithPreSpoolingData,
			FeatureLocks.SendConduitBendsWithRevitItems
		};

	}
}
