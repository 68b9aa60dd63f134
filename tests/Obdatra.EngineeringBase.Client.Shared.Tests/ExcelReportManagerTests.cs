/*
 * Exercises ExcelReportManager end to end: each test writes a template with ExcelFiles, fills it
 * through the manager, saves a report and reads cells or package parts back. xUnit builds a new
 * instance for each test and disposes it afterwards, so every test works in its own temporary
 * folder, which Dispose removes with all its files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Validation;
using Obdatra.EngineeringBase.Client.RuntimeInterfaces;
using Obdatra.EngineeringBase.Client.Shared.ExcelReport;
using Xunit;

public class ExcelReportManagerTests : IDisposable
{
    private readonly string m_folder = Directory.CreateTempSubdirectory("excelreport").FullName;

    public void Dispose()
    {
        Directory.Delete(m_folder, true);
    }

    private string Template(params (string, string, string)[] cells)
    {
        // The fixed file name cannot clash between tests because the folder belongs to this
        // instance.
        string path = Path.Combine(m_folder, "template.xlsx");
        ExcelFiles.WriteTemplate(path, cells);
        return path;
    }

    [Fact]
    public void FillsTheTemplateAndSavesTheReport()
    {
        // P_Title marks the key Title and <10:1> is a dictionary id. Row 4 holds the cells of
        // table 1, and the plain texts in B4 and K4 are expected to repeat on every filled row.
        string template = Template(
            ("Report", "A1", "Title:"), ("Report", "B1", "P_Title"),
            ("Report", "A2", "<10:1>"),
            ("Report", "A4", "#1Name"), ("Report", "B4", "|"), ("Report", "C4", "#1Type"),
            ("Report", "D4", "#1&Motor>12"), ("Report", "E4", "#1*ROW"), ("Report", "K4", "end"),
            ("Report", "H4", "#1#Pin"));
        SystemDictionary dictionary = new SystemDictionary();
        dictionary.Add("<10:1>", "Motorliste");
        ExcelReportManager manager = new ExcelReportManager(template, dictionary);

        manager.SetKeyValue("Title", "Motors");
        ExcelReportRow first = manager.CreateRow("1");
        first.SetValue("Name", "M1");
        first.SetValue("Type", 3);
        first.SetValue("Motor", 12, "5 kW");
        first.CreateSubTable().SetValue("Pin", "U");
        first.CreateSubTable().SetValue("Pin", "V");
        ExcelReportRow second = manager.CreateRow("1");
        second.SetValue("Name", "M2");
        string report = Path.Combine(m_folder, "report.xlsx");
        manager.SaveAs(report);

        Dictionary<string, string> cells = ExcelFiles.ReadSheet(report, "Report");
        Assert.Equal("Title:", cells["A1"]);
        Assert.Equal("Motors", cells["B1"]);
        Assert.Equal("Motorliste", cells["A2"]);
        // The number 3 reads back as "3" because ReadSheet returns the raw cell value.
        Assert.Equal(new[] { "M1", "|", "3", "5 kW", "end" }, new[] { cells["A4"], cells["B4"], cells["C4"], cells["D4"], cells["K4"] });
        // Sub-table rows spread to the right: the first pin lands in H4 and the second in I4.
        Assert.Equal(new[] { "U", "V" }, new[] { cells["H4"], cells["I4"] });
        Assert.Equal(new[] { "M2", "|", "end" }, new[] { cells["A5"], cells["B5"], cells["K5"] });
        // The second row never set Motor, yet the attribute 12 is expected, as written in the
        // template cell D4.
        Assert.Equal(new[] { 12 }, second.GetAttributes("Motor"));
        Assert.Equal("Report", manager.GetSheetNameByTableId("1"));
    }

    [Fact]
    public void RefusesUnknownKeysAndTableIds()
    {
        // A null dictionary is accepted, and the key is known as Title, without the P_ of its
        // cell.
        ExcelReportManager manager = new ExcelReportManager(Template(("Report", "A1", "P_Title"), ("Report", "A3", "#1Name")), null);

        Assert.True(manager.ContainsKey("Title"));
        Assert.Throws<KeyNotFoundException>(() => manager.SetKeyValue("Author", "me"));
        Assert.False(manager.ContainsTableId("2"));
        Assert.Throws<TableIdNotFoundException>(() => manager.CreateRow("2"));
    }

    [Fact]
    public void RefusesAKeyUsedTwiceInTheTemplate()
    {
        string template = Template(("Report", "A1", "P_Title"), ("Report", "A2", "P_Title"));

        // Assert.Throws matches the exact type, so the constructor must throw a plain Exception,
        // and its message must name the doubled key.
        Exception error = Assert.Throws<Exception>(() => new ExcelReportManager(template, null));
        Assert.Contains("P_Title", error.Message);
    }

    [Fact]
    public void ReadsConfigurationSheets()
    {
        // The sheet named &1Columns is expected to serve as the configuration of table 1, and
        // cells left empty answer null.
        string template = Template(("Report", "A1", "P_Title"), ("&1Columns", "A1", "Name"), ("&1Columns", "B2", "40"));

        ExcelReportConfiguration configuration = new ExcelReportManager(template, null).GetConfiguration("1");

        Assert.Equal("Name", configuration.GetValue(1, 1));
        Assert.Equal("40", configuration.GetValue(2, 2));
        Assert.Null(configuration.GetValue(2, 1));
    }

    [Fact]
    public void CarriesTheTemplateColumnsToTheSubTableColumnsWithoutOverlappingRanges()
    {
        string template = Template(("Report", "A4", "#1Name"), ("Report", "C4", "#1#Pin"));
        // Columns go in at position 0 because the worksheet schema puts cols before sheetData.
        // Columns 3 to 4 are 30 wide and column 8 is 12 wide.
        ExcelFiles.ChangeSheet(template, "Report", part => part.Worksheet.InsertAt(new Columns(
            new Column { Min = 3, Max = 4, Width = 30, CustomWidth = true },
            new Column { Min = 8, Max = 8, Width = 12, CustomWidth = true }), 0));
        ExcelReportManager manager = new ExcelReportManager(template, null);
        ExcelReportRow row = manager.CreateRow("1");
        foreach (string pin in new[] { "U", "V", "W" })
            row.CreateSubTable().SetValue("Pin", pin);
        string report = Path.Combine(m_folder, "report.xlsx");
        manager.SaveAs(report);

        using (SpreadsheetDocument doc = SpreadsheetDocument.Open(report, false))
        {
            List<Column> columns = doc.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Column>().ToList();
            // Each range must end before the next one starts, so the ranges are both sorted and
            // disjoint.
            for (int i = 1; i < columns.Count; i++)
                Assert.True(columns[i - 1].Max.Value < columns[i].Min.Value, "column ranges overlap or are not sorted");
            // The three pins fill columns 3, 4 and 5, which must all be 30 wide, while column 8
            // keeps 12. Single fails if a column falls in no range or in two.
            Assert.Equal(new double[] { 30, 30, 30, 12 }, new uint[] { 3, 4, 5, 8 }.Select(n => columns.Single(c => c.Min <= n && n <= c.Max).Width.Value));
        }
    }

    [Fact]
    public void PageBreaksKeepTheSchemaOrderOfASheetWithADrawing()
    {
        string template = Template(("Report", "A1", "#1Name"));
        ExcelFiles.ChangeSheet(template, "Report", part =>
        {
            DrawingsPart drawings = part.AddNewPart<DrawingsPart>();
            drawings.WorksheetDrawing = new DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing();
            // The drawing element follows sheetData. The worksheet schema orders rowBreaks ahead
            // of drawing, so the report must place its breaks before it.
            part.Worksheet.AppendChild(new Drawing { Id = part.GetIdOfPart(drawings) });
        });
        ExcelReportManager manager = new ExcelReportManager(template, null);
        manager.CreateRow("1").SetValue("Name", "M1");
        // The second table row lands in row 2 because table 1 starts at row 1, and the break is
        // expected to carry that row number.
        manager.CreateRow("1").PageBreak = true;
        string report = Path.Combine(m_folder, "report.xlsx");
        manager.SaveAs(report);

        using (SpreadsheetDocument doc = SpreadsheetDocument.Open(report, false))
        {
            // Selecting the descriptions makes a failing assertion list each schema error.
            Assert.Empty(new OpenXmlValidator().Validate(doc).Select(e => e.Description));
            Assert.Equal(2u, doc.WorkbookPart.WorksheetParts.Single().Worksheet.GetFirstChild<RowBreaks>().GetFirstChild<Break>().Id.Value);
        }
    }
}
