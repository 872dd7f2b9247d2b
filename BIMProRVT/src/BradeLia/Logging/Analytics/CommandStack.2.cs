/*
 * Tracks the commands currently in progress in two static collections: Trackers maps each Guid to
 * its ResultTracker, and CallOrder lists those ids from oldest to most recent. Add and Remove keep
 * both collections holding the same ids. The last and second-to-last lookups read CallOrder from
 * its end. UpdateTrackedSettings copies a file's text into the most recent tracker's Settings.
 */
using BradeLia.Common.Products;
using BradeLia.Logging.Commands;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Logging.Analytics
{
    public static class CommandStack
    {
        static Dictionary<Guid, ResultTracker> Trackers { get; } = new Dictionary<Guid, ResultTracker>();
        static List<Guid> CallOrder { get; } = new List<Guid>();


        /// <summary>
        /// Distinct non-empty model names joined by ", ". The result is an empty string when there
        /// are none.
        /// </summary>
        public static string ModelName => string.Join(", ", Trackers?.Values?.Select(x => x?.Command?.ModelName).Distinct().Where(x => !string.IsNullOrEmpty(x)));
        public static string ModelYear => Log.ApplicationYear;
        /// <summary>
        /// Indexing is safe while Add and Remove are the only writers, because they keep every id
        /// in CallOrder present in Trackers.
        /// </summary>
        public static ResultTracker LastTracker => CallOrder.Any() ? Trackers[CallOrder.Last()] : null;
        public static IMSuiteCommand LastCommand => LastTracker?.Command;
        /// <summary>
        /// For example, commands named A then B give "A &gt;&gt; B".
        /// </summary>
        public static string ActionChain => string.Join(" >> ", CallOrder.Select(x => Trackers[x].Command.Name));

        /// <summary>
        /// True only when at least one ordered id also has a tracker.
        /// </summary>
        internal static bool Any() => CallOrder.Join(Trackers, x => x, x => x.Key, (id, record) => record.Value).Any();

        internal static void Add(Guid commandId, ResultTracker command)
        {
            // Removing first keeps each id in the list once and moves a re-added id to the end;
            // for example, [a, b] followed by Add(a) gives [b, a].
            CallOrder.RemoveAll(x => x == commandId);
            CallOrder.Add(commandId);
            Trackers[commandId] = command;
        }

        internal static void Remove(Guid commandId)
        {
            CallOrder.RemoveAll(x => x == commandId);
            if (Trackers.ContainsKey(commandId))
            {
                Trackers.Remove(commandId);
            }
        }

        public static ResultTracker SecondToLastTracker
        {
            get
            {
                // Needs at least two trackers, otherwise there is no second-to-last.
                if (!Any() || Trackers.Count < 2)
                {
                    return null;
                }
                else
                {
                    // Reversing puts the newest id first, and skipping one yields the id added
                    // before it.
                    var id = CallOrder
                        .AsEnumerable().Reverse()
                        .Skip(1)
                        .FirstOrDefault();

                    return Trackers[id];
                }
            }
        }

        public static void UpdateTrackedSettings(string filePathName)
        {
            // Does nothing when no command is tracked or the file does not exist.
            if (LastTracker == null || !System.IO.File.Exists(filePathName))
                return;

            // FileShare.ReadWrite allows reading a file that another process still has open for
            // writing.
            using (var file_stream = new System.IO.FileStream(filePathName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                using (var read_file = new System.IO.StreamReader(file_stream))
                {
                    var data = read_file.ReadToEnd();
                    // Keyed by path, so reading the same file again replaces the earlier content.
                    LastTracker.Settings[filePathName] = data;
                    read_file.Close();
                }
                file_stream.Close();
            }
        }
    }
}
