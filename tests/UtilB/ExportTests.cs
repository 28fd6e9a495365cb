/*
 * Exercises the export classes against in-memory writers and streams: a separated-values exporter
 * that reads a chosen list of properties from each object, a sectioned text exporter subclass,
 * string and stream pass-through exporters, and an HTTP file exporter that either copies its
 * stream or wraps it in a zip archive. Each test builds an exporter, calls export once or twice,
 * and compares the exact output. Every StringWriter has NewLine fixed to "\n" so the expected
 * strings do not depend on the platform.
 */
using System.Collections;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Sollavo.Util.Export;
using Xunit;

namespace SollavoTalvelix.Tests.UtilB
{
    public class ExportTests
    {
        public class Trade
        {
            public string Name { get; set; }
            public decimal Price { get; set; }
            public string Note { get; set; }
        }

        /// <summary>
        /// The expected text in TextStringAndStreamExporters shows how the helpers lay out output.
        /// Each beginSection writes an empty line and the title at the current depth and then
        /// indents one more tab. Each endSection steps back one tab and writes an empty line at
        /// that depth.
        /// </summary>
        class Report : FormattedTextExporter
        {
            protected override void export()
            {
                beginSection("Totals");
                output("Trades", 2);
                beginSection("Desk");
                output("FX");
                endSection();
                endSection();
            }
        }

        [Fact]
        public void SeparatedFileWritesChosenPropertiesWithTheSeparator()
        {
            var trades = new ArrayList { new Trade { Name = "a\"b", Price = 1.5m }, new Trade { Name = "c", Price = 2m, Note = "n" } };
            var exporter = new SeparatedFileExporter(typeof(Trade), ';', trades.GetEnumerator());
            exporter.addProperty("Name");
            // An unknown property name is skipped, so the expected header has only three columns.
            exporter.addProperty("NoSuchProperty");
            exporter.addProperty("Note");
            // Columns follow the order of addProperty, not declaration order, so Note comes before
            // Price.
            exporter.addProperty("Price");
            var writer = new StringWriter { NewLine = "\n" };
            exporter.export(writer);
            // With the default settings every value is wrapped in double quotes and an embedded
            // double quote becomes a single quote, so a"b is written as "a'b". A null Note gives
            // an empty field with no quotes, and decimals print as 1.5 and 2.
            Assert.Equal("Name;Note;Price\n\"a'b\";;\"1.5\"\n\"c\";\"n\";\"2\"\n", writer.ToString());

            // Turning both switches off on the same exporter drops the header line and the
            // quoting, so the raw quote in a"b comes through unchanged.
            exporter.IncludeHeader = false;
            exporter.DelimitValues = false;
            writer = new StringWriter { NewLine = "\n" };
            exporter.export(writer);
            Assert.Equal("a\"b;;1.5\nc;n;2\n", writer.ToString());
        }

        [Fact]
        public void TextStringAndStreamExporters()
        {
            var writer = new StringWriter { NewLine = "\n" };
            new Report().export(writer);
            Assert.Equal("\nTotals\n\tTrades\t2\n\t\n\tDesk\n\t\tFX\n\t\n\n", writer.ToString());

            writer = new StringWriter { NewLine = "\n" };
            // StringExporter writes its text followed by the writer's newline.
            new StringExporter("<x/>").export(writer);
            var input = new MemoryStream(Encoding.UTF8.GetBytes("one\r\ntwo"));
            // The stream is written back line by line using the writer's newline, so "\r\n"
            // becomes "\n" and a newline follows the last line. The test also expects the input
            // stream to be closed afterwards.
            new SimpleStreamExporter(input).export(writer);
            Assert.Equal("<x/>\none\ntwo\n", writer.ToString());
            Assert.False(input.CanRead);
        }

        [Fact]
        public void HttpFileExporterCopiesOrZipsTheStream()
        {
            // The payload is 2,503 bytes ending in a distinct marker, so a truncated copy or zip
            // entry fails the byte-for-byte comparison.
            byte[] data = Encoding.ASCII.GetBytes(new string('x', 2500) + "end");
            var plain = new MemoryStream();
            var exporter = new HttpFileExporter(new MemoryStream(data), "text/tab-separated-values");
            exporter.export(plain);
            Assert.Equal(data, plain.ToArray());
            // For the tab-separated MIME type the extension is expected in upper case, while the
            // zipped case below reports lower-case zip.
            Assert.Equal("TSV", exporter.FileExtension);

            var zipped = new MemoryStream();
            // This constructor takes the zip flag and the entry name. The archive must hold
            // exactly that one entry, and its content must equal the input.
            exporter = new HttpFileExporter(new MemoryStream(data), true, "trades.tsv");
            exporter.export(zipped);
            Assert.Equal("application/zip", exporter.ContentMIMEType);
            Assert.Equal("zip", exporter.FileExtension);
            using (var zip = new ZipInputStream(new MemoryStream(zipped.ToArray())))
            {
                Assert.Equal("trades.tsv", zip.GetNextEntry().Name);
                var unzipped = new MemoryStream();
                zip.CopyTo(unzipped);
                Assert.Equal(data, unzipped.ToArray());
                Assert.Null(zip.GetNextEntry());
            }
        }
    }
}
