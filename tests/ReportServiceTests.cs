/*
 * Tests the report service end to end through Program.Call, the same envelope path the example
 * program uses, against the example's four customers. The constructor reruns Program.SetUpHost for
 * each test. Build polls the build status and returns the id even if the build never finished, so
 * a slow build fails on an assertion rather than hanging. Text turns the platform's line endings
 * into "\n" so the expected strings are the same everywhere. The report classes at the end supply
 * the data sources for the collector, single-result and fault cases.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using DevExpress.Xpf.Printing.Service.DataContracts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.LightSwitch;
using DevExpress.XtraReports.LightSwitch.Server.Entities;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.Service.DataContracts;
using DevExpress.XtraReports.UI;
using LightSwitchApplication;
using LightSwitchApplication.Implementation;
using Xunit;

// The tests share the host's application and the registered known types.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
	/// <summary>
	/// Sends the calls as the client does, through the example's application as the host.
	/// </summary>
	public class ReportServiceTests {
		public ReportServiceTests() {
			Program.SetUpHost();
		}
		static object Call(params object[] call) {
			return Program.Call(call);
		}
		static string Text(object document) {
			// Rows end in Environment.NewLine, which is normalized here to "\n".
			return Encoding.UTF8.GetString((byte[])document).Replace(Environment.NewLine, "\n");
		}
		static DocumentId Build(string reportName, params ParameterStub[] parameters) {
			DocumentId id = (DocumentId)Call("StartBuild", reportName, parameters, null);
			// At most 500 polls of 20 ms, about 10 seconds.
			for(int i = 0; i < 500 && !Status(id).Completed; i++)
				Thread.Sleep(20);
			return id;
		}
		static BuildStatus Status(DocumentId id) {
			return (BuildStatus)Call("GetBuildStatus", id);
		}
		static string FirstPage(string reportName, params ParameterStub[] parameters) {
			DocumentId id = Build(reportName, parameters);
			Assert.Null(Status(id).Fault);
			return Text(Call("GetPage", id, 0));
		}
		/// <summary>
		/// Each customer gives one line, in array order, with Name then City joined by a tab. With
		/// 20 rows per page, all four fit on page 0.
		/// </summary>
		const string AllCustomers = "Anna Berg\tOslo\nJonas Lie\tBergen\nKari Nord\tOslo\nOla Strand\tTromso\n";

		[Fact]
		public void ReportInformationListsQueryParameters() {
			ReportParameterContainer information = (ReportParameterContainer)Call("GetReportInformation", "CustomersByCityReport");
			// The path is the report's name, then the query parameter's name, joined by a dot.
			Assert.Equal(new[] { "CustomersByCityReport.City" }, information.Parameters.Select(p => p.Path));
		}
		[Fact]
		public void BuildGivesPagesOfTheExecutedCollection() {
			DocumentId id = Build("CustomersReport");
			BuildStatus status = Status(id);
			Assert.True(status.Completed);
			Assert.Null(status.Fault);
			// Four rows at 20 rows a page give (4 + 19) / 20 = 1 page.
			Assert.Equal(1, status.PageCount);
			Assert.Equal(AllCustomers, Text(Call("GetPage", id, 0)));
			Assert.Equal("CustomersReport", ((DocumentData)Call("GetDocumentData", id)).Name);
			// StopBuild returns nothing, so its result deserializes as null.
			Assert.Null(Call("StopBuild", id));
		}
		[Fact]
		public void PrintGivesTheDocument() {
			PrintId printId = (PrintId)Call("StartPrint", Build("CustomersReport"));
			Assert.True(((PrintStatus)Call("GetPrintStatus", printId)).Completed);
			Assert.Equal(AllCustomers, Text(Call("GetPrintDocument", printId)));
			Assert.Null(Call("StopPrint", printId));
		}
		[Fact]
		public void ExportGivesCsvLinePerCustomer() {
			ExportId exportId = (ExportId)Call("StartExport", Build("CustomersReport"), ExportFormat.Csv, null);
			Assert.True(((ExportStatus)Call("GetExportStatus", exportId)).Completed);
			// A Csv export joins the values with commas, so the expected text is AllCustomers with
			// its tabs replaced.
			Assert.Equal(AllCustomers.Replace('\t', ','), Text(Call("GetExportedDocument", exportId)));
		}
		[Fact]
		public void HostOperationsDoNothing() {
			// Reading envelopes gives none, and deleting one leaves its Content unchanged.
			using(XtraReportsServiceDataDomainService service = new XtraReportsServiceDataDomainService()) {
				Assert.Empty(service.GetMessageEnvelopes());
				MessageEnvelope envelope = new MessageEnvelope { Content = "x" };
				service.DeleteMessageEnvelope(envelope);
				Assert.Equal("x", envelope.Content);
			}
		}

		[Fact]
		public void ReportNamesAreResolved() {
			// A name that matches no type, a type that is not a report, and a full type name each
			// get a different answer.
			Assert.Equal("Report 'NoSuchReport' does not exist.", Assert.ThrowsAny<Exception>(() => Call("GetReportInformation", "NoSuchReport")).Message);
			Assert.Contains("is not derived from", Assert.ThrowsAny<Exception>(() => Call("GetReportInformation", "Customer")).Message);
			ReportParameterContainer information = (ReportParameterContainer)Call("GetReportInformation", typeof(CustomersByCityReport).FullName);
			Assert.Equal("CustomersByCityReport.City", information.Parameters.Single().Path);
		}
		[Fact]
		public void CollectorListsSharedSourceOnceWithRuleAndFieldSources() {
			ReportParameterContainer information = (ReportParameterContainer)Call("GetReportInformation", typeof(CollectedReport).FullName);
			// The report's own parameter comes first, then the rule, the field and the control.
			// The source shared by First and Second is listed once, under First.
			Assert.Equal(new[] { "Title", "Collected.Rule.Color", "Collected.Field.Rate", "Collected.First.City" }, information.Parameters.Select(p => p.Path));
		}
		[Fact]
		public void StartBuildValueReachesTheQuery() {
			// The value given for CustomersByCityReport.City reaches the query, so only the Bergen
			// customer is listed.
			Assert.Equal("Jonas Lie\tBergen\n", FirstPage("CustomersByCityReport", new ParameterStub { Path = "CustomersByCityReport.City", Value = "Bergen" }));
		}
		[Fact]
		public void SingleResultQueryGivesOneRow() {
			// CustomerByName returns a single Customer rather than a list, and the expected page
			// still has that one row.
			Assert.Equal("Kari Nord\tOslo\n", FirstPage(typeof(CustomerByNameReport).FullName));
		}
		[Fact]
		public void MissingDataSourceBecomesTheBuildFault() {
			// Neither build throws to the caller; each failure shows up as the build status's
			// Fault.
			Assert.Equal("Cannot find propertyName NoSuchData", Status(Build(typeof(MissingSourceReport).FullName)).Fault);
			Assert.StartsWith("Cannot find the XtraReportService data source.", Status(Build(typeof(ServiceDataReport).FullName)).Fault);
		}
		[Fact]
		public void ClearedDocumentIsGone() {
			DocumentId id = Build("CustomersReport");
			Call("ClearDocument", id);
			// After ClearDocument the id is no longer known, so the next call fails with a message
			// that contains "cleared".
			Assert.Contains("cleared", Assert.ThrowsAny<Exception>(() => Call("GetDocumentData", id)).Message);
		}
	}

	static class Sources {
		/// <summary>
		/// Builds a query source with one parameter, whose value defaults to null.
		/// </summary>
		internal static LightSwitchDataSource Query(string dataSourceName, string collectionName, string parameterName, object value = null) {
			LightSwitchDataSource source = new LightSwitchDataSource { DataSourceName = dataSourceName, CollectionName = collectionName, IsQuery = true };
			source.QueryParameters.Add(new Parameter { Name = parameterName, Value = value });
			return source;
		}
	}
	public class CollectedReport : LightSwitchReport {
		public CollectedReport() {
			Name = "Collected";
			Parameters.Add(new Parameter { Name = "Title" });
			LightSwitchDataSource shared = Sources.Query("ApplicationData", "CustomersByCity", "City");
			// The same source instance is given to two controls.
			Controls.Add(new XtraReport { Name = "First", DataSource = shared });
			Controls.Add(new XtraReport { Name = "Second", DataSource = shared });
			// CustomersByColor and CustomersByRate are not members of ApplicationData. This report
			// is only passed to GetReportInformation and never built.
			FormattingRules.Add(new FormattingRule { Name = "Rule", DataSource = Sources.Query("ApplicationData", "CustomersByColor", "Color") });
			CalculatedFields.Add(new CalculatedField { Name = "Field", DataSource = Sources.Query("ApplicationData", "CustomersByRate", "Rate") });
		}
	}
	public class CustomerByNameReport : LightSwitchReport {
		public CustomerByNameReport() {
			// No Name is set, so the tests reach this report by its full type name. The query gets
			// "Kari Nord" as its value.
			DataSource = Sources.Query("ApplicationData", "CustomerByName", "Name", "Kari Nord");
		}
	}
	public class MissingSourceReport : LightSwitchReport {
		public MissingSourceReport() {
			// NoSuchData is not a property of DataWorkspace, so the build fails with a fault.
			DataSource = new LightSwitchDataSource { DataSourceName = "NoSuchData", CollectionName = "Customers" };
		}
	}
	public class ServiceDataReport : LightSwitchReport {
		public ServiceDataReport() {
			DataSource = new LightSwitchDataSource { DataSourceName = "XtraReportsServiceData", CollectionName = "Customers" };
		}
	}
}
