/*
 * Serves LightSwitch reports. A report name containing a dot is resolved by the base service. A
 * short name is matched against the last segment of type names in loaded assemblies whose names
 * end in ".Server", and the match must derive from LightSwitchReport. The service also swaps in a
 * LightSwitch parameter collector and adds no version header to responses.
 */
using System;
using System.Reflection;
using System.Linq;
using DevExpress.XtraReports.Service;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Native;

namespace DevExpress.XtraReports.LightSwitch.Server.Native
{
    internal class LightSwitchReportService : ReportService
	{
        const char typeNameSeparator = '.';


        /// <summary>
        /// Left empty so no version header is attached.
        /// </summary>
        protected override void AttachVersionHeaderToResponse()
        {
        }


        static readonly string[] excludedAssemblyPrefixes = 
        {
            "mscorlib,", 
            "System.", 
            "System,", 
            "Microsoft.", 
            "DevExpress.",
        };

        protected override XtraReport CreateReportByName(string reportName)
        {
            // A dot marks a namespace-qualified name; for example, "MyApp.Reports.Sales" goes to
            // the base service, while "Sales" is searched by short name.
            bool isFullName = reportName.IndexOf(typeNameSeparator) >= 0;
            if (isFullName)
            {
                return base.CreateReportByName(reportName);
            }
            return CreateByShortName(reportName);
        }

        protected override NestedParameterCollector CreateNestedParameterCollector()
        {
            return new LightSwitchParameterCollector();
        }

        private static XtraReport CreateByShortName(string reportName)
        {
            var types = 
                from assembly in AppDomain.CurrentDomain.GetAssemblies()
                where excludedAssemblyPrefixes.All(
                    prefix => !assembly.FullName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) &&
                      assembly.GetName().Name.EndsWith(".Server")
                from type in assembly.GetTypes()
                where !type.IsAbstract && type.FullName.Split(typeNameSeparator).Last() == reportName
                select type;
            Type reportType = types.FirstOrDefault();
            if (reportType == null)
                throw new Exception(string.Format("Report '{0}' does not exist.", reportName));
            // Only the first name match is checked, so a non-report type with the same simple name
            // found first makes this throw.
            if (!typeof(LightSwitchReport).IsAssignableFrom(reportType))
                throw new Exception(
                    string.Format("Report '{0}' is not derived from the DevExpress.XtraReports.UI.LightSwitchReport", reportType));
            // Activator.CreateInstance needs a public parameterless constructor on the report
            // type.
            return Activator.CreateInstance(reportType) as XtraReport;
        }
    }
}
