/*
 * Checks for exactly one output path, fills the template that sits beside the executable and saves
 * the result, returning 1 on wrong usage and 0 on success.
 */
using System;
using System.IO;
using Obdatra.EngineeringBase.Client.Shared.ExcelReport;

// Fills template.xlsx (P_Project, and report table 1: #1Name, #1Power, sub key #1#Pin) and saves the report.
if (args.Length != 1)
{
    Console.Error.WriteLine("usage: ExcelReportExample <report.xlsx>");
    return 1;
}

// The template is found from the executable's directory, not the working directory.
string template = Path.Combine(AppContext.BaseDirectory, "template.xlsx");
ExcelReportManager report = new ExcelReportManager(template, null);
report.SetKeyValue("Project", "Demo plant");

ExcelReportRow motor = report.CreateRow("1");
motor.SetValue("Name", "=M1");
motor.SetValue("Power", 7.5);
// Each pass calls CreateSubTable once, so the first row gets three Pin values.
foreach (string pin in new[] { "U", "V", "W" })
    motor.CreateSubTable().SetValue("Pin", pin);

motor = report.CreateRow("1");
motor.SetValue("Name", "=M2");
motor.SetValue("Power", 11);

report.SaveAs(args[0]);
Console.WriteLine("Report written: " + Path.GetFullPath(args[0]));
return 0;
