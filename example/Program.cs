/*
 * Runs one report through the report service from the command line, sending the same calls a
 * client would, in a fixed order. Main first sets what a host would set: an HttpContext for the
 * current OS user, and the example Application as ServerApplicationProvider.Current. Run then asks
 * for the report's parameters, starts the build and polls until it completes, and prints each page
 * and the document data. It then prints the document, exports it and clears it last, because every
 * earlier call needs the document id. Each call is serialized into a MessageEnvelope, handed to a
 * new domain service, and its result is read back from the same envelope.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using DevExpress.Xpf.Printing.Service.DataContracts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.LightSwitch;
using DevExpress.XtraReports.LightSwitch.Server.Entities;
using DevExpress.XtraReports.Service.DataContracts;
using LightSwitchApplication.Implementation;
using Microsoft.LightSwitch.Framework.Server;

namespace LightSwitchApplication {
	/// <summary>
	/// Plays the host for one request and sends the report service's calls as the client does:
	/// Application.Server.exe REPORT [FORMAT] [PATH=VALUE ...]
	/// </summary>
	public static class Program {
		/// <summary>
		/// SetUpHost runs outside the try, so an exception there is not turned into exit code 1.
		/// Any exception from Run prints only its message and gives 1.
		/// </summary>
		public static int Main(string[] args) {
			SetUpHost();
			try {
				Run(args);
				return 0;
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				return 1;
			}
		}
		/// <summary>
		/// What the host sets for a request: the current HttpContext with the request's user, and the application.
		/// </summary>
		public static void SetUpHost() {
			// An ASP.NET application domain carries the application's virtual and physical paths.
			AppDomain.CurrentDomain.SetData(".appVPath", "/");
			AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
			// TextWriter.Null drops whatever the request writes. The user is a GenericPrincipal
			// with the OS user name and no roles.
			HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", null, TextWriter.Null)) {
				User = new GenericPrincipal(new GenericIdentity(Environment.UserName), new string[0])
			};
			// A new Application is assigned on every call, so each caller of SetUpHost gets a
			// fresh one.
			ServerApplicationProvider.Current = new Application();
		}
		static void Run(string[] args) {
			if(args.Length == 0)
				throw new ArgumentException("Usage: Application.Server.exe REPORT [FORMAT] [PATH=VALUE ...]");
			string reportName = args[0];
			// The second argument is a format only if it has no '='. For example, "CustomersReport
			// txt" parses case-insensitively to Txt, while "CustomersReport City=Oslo" falls back
			// to Csv. An unknown name makes Enum.Parse throw, which Main reports.
			ExportFormat format = args.Length > 1 && !args[1].Contains("=") ? (ExportFormat)Enum.Parse(typeof(ExportFormat), args[1], true) : ExportFormat.Csv;
			// Each value is split at its first '=' and kept as a string, so "City=a=b" gives Path
			// "City" and Value "a=b". Skip(1) keeps the report name out of the parameters.
			ParameterStub[] parameters = args.Skip(1).Where(arg => arg.Contains("="))
				.Select(arg => new ParameterStub { Path = arg.Substring(0, arg.IndexOf('=')), Value = arg.Substring(arg.IndexOf('=') + 1) }).ToArray();

			ReportParameterContainer information = (ReportParameterContainer)Call("GetReportInformation", reportName);
			Console.WriteLine("Parameters:");
			foreach(ParameterStub parameter in information.Parameters)
				Console.WriteLine("  {0} = {1}", parameter.Path, parameter.Value);

			// StartBuild returns at once with an id; the build itself finishes later, which is why
			// the status is polled.
			DocumentId documentId = (DocumentId)Call("StartBuild", reportName, parameters, null);
			BuildStatus status = null;
			// The lambda assigns status on every poll, so after the loop it holds the completed
			// status, with its fault and page count.
			WaitFor(() => (status = (BuildStatus)Call("GetBuildStatus", documentId)).Completed);
			if(status.Fault != null)
				throw new InvalidOperationException(status.Fault);
			Console.WriteLine("Build: done, {0} page(s)", status.PageCount);
			// Page indexes sent to GetPage start at 0; the printout numbers them from 1.
			for(int i = 0; i < status.PageCount; i++)
				Console.Write("Page {0}:\n{1}", i + 1, Text(Call("GetPage", documentId, i)));
			DocumentData data = (DocumentData)Call("GetDocumentData", documentId);
			Console.WriteLine("Document: {0}, {1} page(s)", data.Name, data.PageCount);

			PrintId printId = (PrintId)Call("StartPrint", documentId);
			WaitFor(() => ((PrintStatus)Call("GetPrintStatus", printId)).Completed);
			Console.Write("Print:\n{0}", Text(Call("GetPrintDocument", printId)));
			// StopPrint follows the read, since the print's bytes can no longer be fetched
			// afterwards.
			Call("StopPrint", printId);

			ExportId exportId = (ExportId)Call("StartExport", documentId, format, null);
			WaitFor(() => ((ExportStatus)Call("GetExportStatus", exportId)).Completed);
			Console.Write("Export ({0}):\n{1}", format, Text(Call("GetExportedDocument", exportId)));
			// ClearDocument comes last because the export above still needs the document.
			Call("ClearDocument", documentId);
		}
		/// <summary>
		/// Polls every 50 ms with no time limit, so a status that never completes keeps the program
		/// waiting.
		/// </summary>
		static void WaitFor(Func<bool> completed) {
			while(!completed())
				Thread.Sleep(50);
		}
		static string Text(object document) {
			// Results of pages, prints and exports are cast to byte arrays; any other type throws
			// InvalidCastException.
			return Encoding.UTF8.GetString((byte[])document);
		}
		/// <summary>
		/// Sends one call, {method name, arguments...}, in a MessageEnvelope and gives back its result.
		/// </summary>
		public static object Call(params object[] call) {
			MessageEnvelope envelope = new MessageEnvelope();
			using(MemoryStream stream = new MemoryStream()) {
				// The call is written as an object array, so the serializer needs the known types
				// to write arguments such as DocumentId, ParameterStub[] or ExportFormat.
				Serializer(typeof(object[])).WriteObject(stream, call);
				envelope.Content = Convert.ToBase64String(stream.ToArray());
			}
			// A new domain service is created and disposed for every call.
			using(XtraReportsServiceDataDomainService service = new XtraReportsServiceDataDomainService())
				service.InsertMessageEnvelope(envelope);
			// The result is read from the envelope that was just inserted, so the insert has to
			// replace Content with the serialized result. The result is read as plain object, so
			// its type comes from the stream.
			using(MemoryStream stream = new MemoryStream(Convert.FromBase64String(envelope.Content)))
				return Serializer(typeof(object)).ReadObject(stream);
		}
		static DataContractSerializer Serializer(Type type) {
			return new DataContractSerializer(type, DataContractKnownTypes.Enumerate());
		}
	}
}
