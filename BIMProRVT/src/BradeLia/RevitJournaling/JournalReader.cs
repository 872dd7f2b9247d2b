/*
 * Keeps one process-wide JournalFile and, on each Read, parses only the part of the journal added
 * since the previous call. It then exports the newly parsed errors, commands, data and directives
 * as separate encrypted table files in a fresh folder under the temp path. The count in _linesRead
 * ties successive calls together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using BradeLia.Net.Extensions.System_Classes;

namespace BradeLia.RevitJournaling
{
    //Singleton
    internal class JournalReader
    {
        private static readonly JournalReader _instance = new JournalReader();
        public static JournalReader Instance
        { get { return _instance; } }

        //Properties
        internal JournalFile JournalFile { get; private set; }
        /// <summary>
        /// Number of raw lines treated as consumed. It is first set from the last parsed record's
        /// LineNo, then raised by the size of each later chunk.
        /// </summary>
        private int _linesRead;

        //Constructor
        private JournalReader()
        {
        }

        //Methods (internal)
        internal void Read(string filePathName)
        {
            var journalFile = new FileInfo(filePathName);
            // A missing file ends the call with nothing parsed or exported.
            if (!journalFile.Exists) return;

            if (JournalFile == null)
            {
                JournalFile = new JournalFile(filePathName);
                // Set to 0 when the file produced no records.
                _linesRead = JournalFile.Lines.LastOrDefault() == null ? 0 : JournalFile.Lines.LastOrDefault().LineNo;
            }
            else
            {
                var lines = journalFile.SafeReadAllLines();
                // Skips the total count of lines already read by earlier calls, so only the
                // lines after them are parsed.
                var newLines = lines.Skip(_linesRead).ToArray();
                _linesRead += newLines.Length;
                JournalFile.AppendLines(newLines);
            }

            var newLogLines = JournalFile.GetLastReadLines();
            //export to csv

            var tick = DateTime.Now.ToString().Replace("/", "-").Replace(":", "-");
            var timeStampFolder = Path.GetTempPath() + tick + $"\\";

            //Errors
            var errorLines = newLogLines.Where(p => (p is JrnErrorDebug) || (p is JrnErrorException) || (p is JrnErrorQueueminder)).ToList();
            var errorFilePathName = Path.Combine(timeStampFolder, "Errors.csv");
            ExportToEncryptedTSV(errorFilePathName, errorLines);

            //Commands
            var commandLines = newLogLines.OfType<JrnCommand>().ToList();
            var commandFilePathName = Path.Combine(timeStampFolder, "Commands.csv");
            ExportToEncryptedTSV(commandFilePathName, commandLines);

            //Datas
            var dataLines = newLogLines.OfType<JrnData>().ToList();
            var dataFilePathName = Path.Combine(timeStampFolder, "Datas.csv");
            ExportToEncryptedTSV(dataFilePathName, dataLines);

            //Directives
            var directiveLines = newLogLines.OfType<JrnDirective>().ToList();
            var directiveFilePathName = Path.Combine(timeStampFolder, "Directives.csv");
            ExportToEncryptedTSV(directiveFilePathName, directiveLines);
        }

        /// <summary>
        /// Writes the items as a tab-separated table, encrypts that file into the same folder, then
        /// deletes the plain copy so only the encrypted file remains. It returns the encrypted
        /// file's path, which Read ignores.
        /// </summary>
        internal string ExportToEncryptedTSV<T>(string filePathName, IEnumerable<T> LogLines)
        {
            var csvFile = new FileInfo(filePathName);
            var timeStampFolder = Path.GetDirectoryName(csvFile.FullName);
            LogLines.CreateDataTable(true, false).CreateTsv(csvFile.FullName, true, false);
            var encryptedFile = csvFile.EncryptFile(timeStampFolder);
            if (File.Exists(csvFile.FullName))
                File.Delete(csvFile.FullName);

            return encryptedFile;
        }
    }
}
