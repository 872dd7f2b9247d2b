/*
 * Runs PackageData uploads through PipesCache.StartTask. The static RestRequests.Send hook is
 * swapped for a fake that logs each request's route and answers from a table given by each test.
 * The tests check the order of the routes posted and the PackageUploadStatus left after a failure.
 * They also check that a retry of the same package object skips the steps already done. Finally, a
 * package cancelled while queued must not hold up the next one, and an exception in a package task
 * must reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BradeLia.Common.Products;
using CalviRex;
using CalviRex.Helpers.Enums;
using CalviRex.Helpers.EventArguments;
using IxviDex.Entities;
using IxviDex.Entities.Messages.ResponseMessages;
using IxviDex.Entities.Responses;
using RestSharp;
using Xunit;
using ResponseStatus = IxviDex.Entities.Messages.ResponseMessages.ResponseStatus;

namespace BIMPro.Tests.BradeLia
{
    // The desktop upload of a package: drawings first, then the items of those drawings, then
    // conduit bends; a package that fails is kept with the step it failed at, and a retry resumes there.
    [Collection("RestRequests.Send")]
    public class PackageUploadTests : IDisposable
    {
        private const string ApiUrl = "http://localhost:50001/";
        /// <summary>
        /// Send is static and shared by every test, so the real delegate is kept here and put back
        /// in Dispose. xUnit builds a new instance for each test, and the Collection attribute
        /// keeps classes that share the hook from running at the same time.
        /// </summary>
        private readonly Func<string, IRestRequest, CancellationToken, Task<IRestResponse>> originalSend = RestRequests.Send;
        /// <summary>
        /// Holds the route of every request sent, in order. It is written under a lock because the
        /// fake can be called from pool threads.
        /// </summary>
        private readonly List<string> requests = new List<string>();

        public PackageUploadTests()
        {
            // The upload runs in the desktop app, which names itself at start.
            BradeLiaProducts.BradeLiaDesktop.SetAsCurrentApplicationProduct();
        }

        public void Dispose() => RestRequests.Send = originalSend;

        private void answer(Func<string, IRestResponse> byRoute)
        {
            RestRequests.Send = (url, request, token) =>
            {
                // Every request must go to the same base address the packages were built with.
                Assert.Equal(ApiUrl, url);
                lock (requests) requests.Add(request.Resource);
                return Task.FromResult(byRoute(request.Resource));
            };
        }

        private static IRestResponse ok(string json) =>
            new RestResponse { StatusCode = HttpStatusCode.OK, Content = json, ResponseStatus = RestSharp.ResponseStatus.Completed };

        /// <summary>
        /// Both helpers mark the transport as Completed, so only the HTTP status tells success from
        /// failure.
        /// </summary>
        private static IRestResponse failed(HttpStatusCode status) =>
            new RestResponse { StatusCode = status, Content = "{\"message\":\"server error\"}", ResponseStatus = RestSharp.ResponseStatus.Completed };

        /// <summary>
        /// Builds a package of job 7 with one drawing, D1, and one item, element 1001, that sits on
        /// D1 and so needs the server id of that drawing.
        /// </summary>
        private static PackageData newPackage(Guid batch, int packageId)
        {
            var message = new PackageDataMessage(7, packageId, "Package " + packageId);
            message.Drawings.Add(new DrawingDataMessage { DrawingName = "D1", JobId = 7, PackageId = packageId });
            message.FabProObjects.Add(new FabProDataMessage { DrawingName = "D1", JobId = 7, PackageId = packageId, ElementId = "1001" });
            var package = new PackageData(ApiUrl, batch, message, new MappingSettings(), ignoreRevisions: false);
            package.ServicePackageProcessingFinished += (s, e) => { };
            return package;
        }

        private static async Task<BatchResponse> upload(PackageData package, int packageId)
        {
            var response = new BatchResponse();
            // The action blocks until UploadData ends, so the task that StartTask returns for this
            // batch and package id completes only after the whole upload. By then the response
            // object has been filled.
            await PipesCache.StartTask(package.BatchGuid, packageId, package, () => package.UploadData(response).GetAwaiter().GetResult());
            return response;
        }

        /// <summary>
        /// Gives true when the task ends within 30 seconds, so a hang fails an assertion instead of
        /// stalling the run.
        /// </summary>
        private static async Task<bool> finishes(Task task) =>
            await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(30))) == task;

        private const string savedDrawing = "[{\"id\":100,\"name\":\"D1\",\"original_name\":\"D1\",\"package_id\":42,\"job_id\":7}]";
        /// <summary>
        /// The server's replies: D1 is saved with id 100, and the item of element 1001 is created
        /// as 5001 on drawing 100.
        /// </summary>
        private const string savedItems = "{\"created\":[{\"id\":5001,\"drawing_name\":\"D1\",\"drawing_id\":100,\"element_id\":\"1001\"}],\"not_modified\":[]}";

        [Fact]
        public async Task APackageUploadsDrawingsThenTheirItems()
        {
            answer(route => route switch
            {
                RestRequests.DrawingsRoute => ok(savedDrawing),
                RestRequests.RevitItemsRoute => ok(savedItems),
                RestRequests.ItemsFetchRoute => ok("[]"),
                _ => failed(HttpStatusCode.NotFound),
            });
            var package = newPackage(Guid.NewGuid(), 42);

            var response = await upload(package, 42);

            Assert.Equal(PackageUploadStatus.Success, package.Status);
            Assert.Equal(ResponseStatus.Successed, response.Status);
            // Fetch requests are left out, so only the order of the posting routes is checked:
            // drawings first, then items.
            Assert.Equal(new[] { RestRequests.DrawingsRoute, RestRequests.RevitItemsRoute }, requests.Where(r => r != RestRequests.ItemsFetchRoute));
            // The saved item gets the id of the drawing the server created.
            Assert.Equal(100, package.SavedFabProDataMessages.Single().DrawingId);
        }

        [Fact]
        public async Task AFailedDrawingUploadStopsThePackageAndARetryStartsAtItsFailedStep()
        {
            // First attempt: drawings get a 500, and any other route gets a 404.
            answer(route => route == RestRequests.DrawingsRoute ? failed(HttpStatusCode.InternalServerError) : failed(HttpStatusCode.NotFound));
            var package = newPackage(Guid.NewGuid(), 43);

            var response = await upload(package, 43);

            Assert.Equal(PackageUploadStatus.DrawingsUploadFailed, package.Status);
            Assert.Equal(ResponseStatus.Failed, response.Status);
            Assert.DoesNotContain(RestRequests.RevitItemsRoute, requests);

            // Drawings saved on the first attempt, items failed: the retry posts no drawings again.
            answer(route => route switch
            {
                RestRequests.DrawingsRoute => ok(savedDrawing),
                RestRequests.RevitItemsRoute => failed(HttpStatusCode.InternalServerError),
                _ => ok("[]"),
            });
            // The same package object is uploaded again. Its drawings now save but its items fail,
            // so the failed step moves on to the items.
            await upload(package, 43);
            Assert.Equal(PackageUploadStatus.FabProObjectUploadFailed, package.Status);

            // The log is cleared so the next check sees only the third attempt's requests.
            requests.Clear();
            answer(route => route == RestRequests.RevitItemsRoute ? ok(savedItems) : ok("[]"));
            await upload(package, 43);
            Assert.Equal(PackageUploadStatus.Success, package.Status);
            // No drawing request is made on the third attempt, because the retry begins at the
            // items step.
            Assert.DoesNotContain(RestRequests.DrawingsRoute, requests);
        }

        [Fact]
        public async Task APackageCancelledWhileQueuedIsReportedCancelledAndTheNextPackageStillRuns()
        {
            answer(route => route switch
            {
                RestRequests.DrawingsRoute => ok(savedDrawing),
                RestRequests.RevitItemsRoute => ok(savedItems),
                _ => ok("[]"),
            });
            var batch = Guid.NewGuid();
            var running = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            // The first package holds the batch's turn until release is set; running shows that
            // its action has started.
            var first = PipesCache.StartTask(batch, 46, newPackage(batch, 46), () => { running.Set(); release.Wait(); });
            Assert.True(running.Wait(TimeSpan.FromSeconds(30)));

            // The second package waits for the first; it is cancelled while it waits.
            var second = newPackage(batch, 47);
            var statuses = new List<OperationStatus>();
            second.ServiceProcessingProgress += (s, e) => statuses.Add(((BatchProcessingProgressEventArgs)e).Status);
            // StartTask for the second package waits behind the first, so it is started on a pool
            // thread. The spin loop then waits until GetToken stops throwing KeyNotFoundException,
            // which shows package 47 is registered and can be cancelled.
            var queued = Task.Run(() => PipesCache.StartTask(batch, 47, second, () => { }));
            Assert.True(SpinWait.SpinUntil(() =>
            {
                try { PipesCache.GetToken(batch, 47); return true; }
                catch (KeyNotFoundException) { return false; }
            }, TimeSpan.FromSeconds(30)));
            PipesCache.CancelPackage(batch, 47);
            release.Set();
            await first;

            Assert.True(await finishes(queued));
            // The cancelled package reports exactly one progress status, Canceled.
            Assert.Equal(new[] { OperationStatus.Canceled }, statuses);
            var next = newPackage(batch, 48);
            // A later package of the same batch still runs to Success, so the cancel left the
            // batch free to go on.
            Assert.True(await finishes(Task.Run(() => upload(next, 48))));
            Assert.Equal(PackageUploadStatus.Success, next.Status);
        }

        [Fact]
        public async Task AnErrorInAPackageTaskReachesTheCaller()
        {
            var batch = Guid.NewGuid();
            // The exception thrown inside the action comes out of the awaited StartTask with its
            // own type and message.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                PipesCache.StartTask(batch, 49, newPackage(batch, 49), () => throw new InvalidOperationException("upload step failed")));
            Assert.Equal("upload step failed", error.Message);
        }
    }
}
