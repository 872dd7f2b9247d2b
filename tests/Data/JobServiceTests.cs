/*
 * Runs JobService end to end against a real job file in a temporary folder. OpenJob creates or
 * opens the file; Add, Remove and Update stage changes, and Save writes them. Disposing the job
 * releases the file, so a second OpenJob sees only what was saved. GetMetadata reads a saved file
 * without opening a job. The tests also cover the guarded default layer, unique point names and
 * lines removed with their points.
 */
using System;
using System.IO;
using System.Linq;
using Brimeto.FieldLink.Data;
using Brimeto.FieldLink.Job;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace BIMPro.Tests.Data
{
    // Field-link job files, through JobService as the point manager's TFLX export uses it.
    public class JobServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own random
        /// folder. Dispose deletes that folder with everything in it.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        private string JobFile => Path.Combine(folder, "FieldPoints.tflx");

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NewJobFile_SavesDesignPoints_AndReadsThemBack()
        {
            // The file does not exist yet, so OpenJob creates it.
            using (var job = new JobService().OpenJob(JobFile))
            {
                job.Add(DesignPoint.Create("P1", 1.5, 2.5, 3.5, job.DefaultLayer, "first", PointType.Design));
                job.Add(DesignPoint.Create("C1", 4, 5, 6, job.DefaultLayer, null, PointType.Control));
                job.Save();
            }

            using (var job = new JobService().OpenJob(JobFile))
            {
                // Sorting by name keeps the test independent of storage order; "C1" sorts first,
                // so points[1] is P1.
                var points = job.DesignPoints.OrderBy(p => p.Name).ToList();
                Assert.Equal(new[] { "C1", "P1" }, points.Select(p => p.Name));
                Assert.Equal((1.5, 2.5, 3.5, "first", PointType.Design), (points[1].X, points[1].Y, points[1].Z, points[1].Description, points[1].PointType));
                Assert.Equal(PointType.Control, points[0].PointType);
                // Points added on job.DefaultLayer read back on a layer named "0".
                Assert.All(points, p => Assert.Equal("0", p.Layer.Name));
            }
        }

        [Fact]
        public void GetMetadata_CountsVisiblePointsAndLines_AndNamesTheSaver()
        {
            using (var job = new JobService().OpenJob(JobFile))
            {
                var start = DesignPoint.Create("A", 0, 0, 0, job.DefaultLayer);
                var end = DesignPoint.Create("B", 1, 0, 0, job.DefaultLayer, null, PointType.Control);
                // The arc centre is a hidden point, so only A and B count towards the points
                // total.
                job.AddRange(new[] { start, end, DesignPoint.Create("Arc centre", 0, 1, 0, job.DefaultLayer, null, PointType.Arc) });
                job.Add(Line.Create(start, end));
                job.Save();
            }

            var metadata = new JobService().GetMetadata(JobFile);

            // Hidden points (arc, set-up and tag points) are left out of the points count.
            Assert.Equal((2, 1, 0, 0), (metadata.PointsCount, metadata.LinesCount, metadata.ArcsCount, metadata.StakedPointsCount));
            // Both the creator and the last modifier are the current OS user name.
            Assert.Equal(Environment.UserName, metadata.CreatedBy);
            Assert.Equal(Environment.UserName, metadata.ModifiedBy);
            Assert.NotNull(metadata.ModifiedDate);
        }

        [Fact]
        public void GetMetadata_OfAMissingFile_ThrowsFileNotFound_AndCreatesNothing()
        {
            Assert.Throws<FileNotFoundException>(() => new JobService().GetMetadata(JobFile));
            // A failed GetMetadata must not leave an empty job file behind.
            Assert.False(File.Exists(JobFile));
        }

        [Fact]
        public void DefaultLayer_CanBeNeitherRemovedNorRenamed()
        {
            using var job = new JobService().OpenJob(JobFile);
            var layer = job.DefaultLayer;

            Assert.Throws<InvalidOperationException>(() => job.Remove(layer));
            Assert.Throws<InvalidOperationException>(() => job.Remove<Layer>(layer.Id));
            Assert.Throws<InvalidOperationException>(() => job.RemoveRange(new[] { layer }));
            // Renaming the layer object in memory does not throw; only Update refuses the change.
            layer.Name = "Renamed";
            Assert.Throws<InvalidOperationException>(() => job.Update(layer));
            // Types with no removal branch are refused.
            Assert.Throws<NotSupportedException>(() => job.Remove<MeasuredPoint>(Guid.NewGuid()));
        }

        [Fact]
        public void PointNames_AreUniqueInAJob()
        {
            using var job = new JobService().OpenJob(JobFile);
            job.Add(DesignPoint.Create("P1", 0, 0, 0, job.DefaultLayer));
            // The duplicate name is accepted when staged; the store rejects it at Save with EF
            // Core's DbUpdateException.
            job.Add(DesignPoint.Create("P1", 1, 1, 1, job.DefaultLayer));

            Assert.Throws<DbUpdateException>(() => job.Save());
        }

        [Fact]
        public void RemovingADesignPoint_RemovesItsLines()
        {
            using (var job = new JobService().OpenJob(JobFile))
            {
                var start = DesignPoint.Create("A", 0, 0, 0, job.DefaultLayer);
                var end = DesignPoint.Create("B", 1, 0, 0, job.DefaultLayer);
                job.AddRange(new[] { start, end });
                job.Add(Line.Create(start, end));
                job.Save();
                // Removing the saved start point also drops the line that uses it; the second Save
                // writes both removals.
                job.Remove<DesignPoint>(start.Id);
                job.Save();
            }

            using (var job = new JobService().OpenJob(JobFile))
            {
                // A fresh job is opened so the saved state is checked, not the in-memory one.
                Assert.Equal(0, job.Lines.Count);
                Assert.Equal(new[] { "B" }, job.DesignPoints.Select(p => p.Name));
            }
        }
    }
}
