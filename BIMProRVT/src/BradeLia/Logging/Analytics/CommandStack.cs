/*
 * Tracks the commands run in this session. A dictionary holds each command's ResultTracker by id,
 * and a list keeps the ids in the order they were last added; that list drives LastTracker,
 * SecondToLastTracker and ActionChain. Both collections are static, so all callers share one
 * stack.
 */
using BradeLia.Logging.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BradeLia.Logging.Analytics
{
    public static class CommandStack
    {
        /// <summary>
        /// The distinct model names of all tracked commands, with empty ones dropped, joined by ",
        /// ".
        /// </summary>
        public static string ModelName => string.Join(", ", Trackers?.Values?.Select(x => x?.Command?.ModelName)?.Distinct().Where(x => !string.IsNullOrEmpty(x)));
        public static string ModelYear => Log.ApplicationYear;
        private static Dictionary<Guid, ResultTracker> Trackers { get; } = new Dictionary<Guid, ResultTracker>();
        private static List<Guid> CallOrder { get; } = new List<Guid>();
        public static ResultTracker LastTracker => CallOrder.Any() ? Trackers[CallOrder.Last()] : null;
        public static IMSuiteCommand LastCommand => LastTracker?.Command;

        /// <summary>
        /// Command names in call order, for example "Open &gt;&gt; Export".
        /// </summary>
        public static string ActionChain => string.Join(" >> ", CallOrder.Select(x => Trackers[x].Command.Name));

        /// <summary>
        /// True only when at least one id in the call order still has a tracker.
        /// </summary>
        internal static bool Any() => CallOrder.Join(Trackers, x => x, x => x.Key, (id, record) => record.Value).Any();

        internal static void Add(Guid commandId, ResultTracker command)
        {
            // Removing the id first moves a re-added command to the end instead of listing it
            // twice.
            CallOrder.RemoveAll(x => x == commandId);
            CallOrder.Add(commandId);
            Trackers[commandId] = command;
        }

        internal static void Remove(Guid commandId)
        {
            CallOrder.RemoveAll(x => x == commandId);
            if (Trackers.ContainsKey(commandId))
                Trackers.Remove(commandId);
        }

        public static ResultTracker SecondToLastTracker
        {
            get
            {
                if (!Any() || Trackers.Count < 2)
                    return null;

                // With call order [a, b, c], reversing and skipping one yields b.
                Guid CommandId = CallOrder.Reverse<Guid>().Skip(1).FirstOrDefault();
                return Trackers[CommandId];
            }
        }

        public static void UpdateTrackedSettings(string filePathName)
        {
            if (LastTracker is null || !File.Exists(filePathName))
                return;

            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (FileStream stream = new FileStream(filePathName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    string contents = reader.ReadToEnd();
                    // Stored under the file path on the latest tracker, replacing any contents
                    // recorded earlier for that path.
                    LastTracker.Settings[filePathName] = contents;
                    reader.Close();
                }
                stream.Close();
            }
        }
    }
}
