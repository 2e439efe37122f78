/*
 * Converts a page document to text and appends it to a per-owner file in a fixed directory,
 * logging success or failure. Save calls the virtual ConvertToText, which passes the document and
 * the virtual ExportFormat to HandHistoryConverter.ExportHand. Conversion errors and file errors
 * are logged rather than thrown, so a failed save leaves the caller running and simply writes
 * nothing.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace ResultExport
{
        internal class ResultFileExporter : ExporterBase, Persistence.IResultWriter
        {
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void Save(Documents.PageDocument convertedResult)
                {
                        // A null document or a failed conversion ends the save silently here; the
                        // conversion failure has already been logged by ConvertToText.
                        if (convertedResult == null)
                        {
                                return;
                        }

                        var text = ConvertToText(convertedResult);

                        if (text == null)
                        {
                                return;
                        }

                        // The file name is a string-table format filled with the owner name and a
                        // further string-table value, so each owner's documents go to one file in
                        // the directory.
                        var path = Path.Combine(
                                Resources.StringTable.GetString(
                                        34628),
                                string.Format(
                                        Resources.StringTable.GetString(
                                                34668),
                                        convertedResult.GetOwnerName(),
                                        Resources.StringTable.GetString(
                                                40092)
                                )
                        );
                        try
                        {
                                var directory = new DirectoryInfo(
                                        Resources.StringTable.GetString(
                                                34628));
                                // The directory is created on demand; DirectoryInfo.Create also
                                // creates missing parent directories.
                                if (!directory.Exists)
                                {
                                        directory.Create();
                                }

                                // Append mode creates the file if needed and adds to its end;
                                // FileShare.Read lets other readers open the file while it is
                                // being written.
                                using (
                                        var stream = File.Open(
                                                path,
                                                FileMode.Append,
                                                FileAccess.Write,
                                                FileShare.Read
                                        )
                                )
                                {
                                        using (
                                                var writer = new StreamWriter(
                                                        stream,
                                                        Encoding.UTF8
                                                )
                                        )
                                        {
                                                // WriteLine adds a third line break after the two
                                                // appended, so consecutive documents are separated
                                                // by two blank lines. StreamWriter writes the UTF-8
                                                // byte-order mark only when the stream starts at
                                                // position zero, that is, for a new or empty file.
                                                writer.WriteLine(text + Environment.NewLine + Environment.NewLine);
                                        }
                                }


                                Diagnostics2.Log2.Info(
                                        Errors.LogSource.GetCurrentMethod(),
                                        this,
                                        Resources.StringTable.GetString(
                                                34884) +
                                        convertedResult.GetArticleId() +
                                        Resources.StringTable.GetString(
                                                34900) + path +
                                        Resources.StringTable.GetString(
                                                34932)
                                );
                        }
                        catch (Exception exception)
                        {
                                // Any exception from creating the directory, opening or writing
                                // the file is logged with the target path and swallowed.
                                Diagnostics2.Log2.Error(
                                        Errors.LogSource.GetCurrentMethod(),
                                        this,
                                        Resources.StringTable.GetString(
                                                40102) + path + Resources.StringTable.GetString(
                                                40134),
                                        exception
                                );
                        }
                }

                /// <summary>
                /// Format name passed to the converter; derived exporters can override it to
                /// produce a different text format through the same Save path.
                /// </summary>
                protected virtual string ExportFormat
                {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get
                        {
                                return Resources.StringTable.GetString(30272);
                        }
                }

                /// <summary>
                /// Returns the exported text, or null after logging when the converter throws,
                /// which Save treats as nothing to write.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                protected virtual string ConvertToText(Documents.PageDocument document)
                {
                        try
                        {
                                return HandHistoryExport.HandHistoryConverter.ExportHand(document, ExportFormat);
                        }
                        catch (Exception exception)
                        {
                                Diagnostics2.Log2.Error(
                                        Errors.LogSource.GetCurrentMethod(),
                                        this,
                                        Resources.StringTable.GetString(
                                                40180) + document.GetArticleId() + Resources.StringTable.GetString(
                                                40230),
                                        exception
                                );
                                return null;
                        }
                }
        }
}
