// Stand-in for the report engine's services: builds a report's document on a thread of
// its own, and gives its pages, a print and an export as UTF-8 text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DevExpress.Xpf.Printing.Service;
using DevExpress.Xpf.Printing.Service.DataContracts;
using DevExpress.Xpf.Printing.Service.Native.Services;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.Service.Common;
using DevExpress.XtraReports.Service.DataContracts;
using DevExpress.XtraReports.Service.Native;
using DevExpress.XtraReports.Service.Native.Services;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraPrinting.Native {
	/// <summary>
	/// Keeps documents, prints and exports by id, so that they outlive the service object of a call.
	/// </summary>
	public static class DocumentStore {
		static readonly ConcurrentDictionary<string, object> items = new ConcurrentDictionary<string, object>();
		public static void Add(string id, object item) {
			items[id] = item;
		}
		public static T Get<T>(string id) {
			object item;
			if(!items.TryGetValue(id, out item))
				throw new InvalidOperationException(string.Format("No document, print or export has the id '{0}': it was cleared or never made.", id));
			return (T)item;
		}
		public static void Remove(string id) {
			object item;
			items.TryRemove(id, out item);
		}
	}
	public class Document {
		public string Name { get; set; }
		public List<string[]> Rows { get; set; } = new List<string[]>();
		public int RowsPerPage { get; set; } = 1;
		public volatile bool Completed;
		public volatile bool Stopped;
		public string Fault { get; set; }
		public int PageCount {
			get { return Math.Max(1, (Rows.Count + RowsPerPage - 1) / RowsPerPage); }
		}
		public byte[] Export(string separator, int skip = 0, int take = int.MaxValue) {
			return Encoding.UTF8.GetBytes(string.Concat(Rows.Skip(skip).Take(take).Select(row => string.Join(separator, row) + Environment.NewLine)));
		}
	}
}

namespace DevExpress.Xpf.Printing.Service {
	public static class PrintingServiceKnownTypeContainer {
		static readonly List<Type> knownTypes = new List<Type>();
		public static void RegisterKnownTypes(IEnumerable<Type> types) {
			lock(knownTypes)
				knownTypes.AddRange(types.Except(knownTypes).ToList());
		}
		public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider) {
			lock(knownTypes)
				return knownTypes.ToArray();
		}
	}
	public class ExportService {
		public void ClearDocument(DocumentId documentId) {
			DocumentStore.Remove(documentId.Value);
		}
		/// <summary>
		/// Csv gives one line of comma-separated values a row; Txt separates them with tabs.
		/// </summary>
		public ExportId StartExport(DocumentId documentId, ExportFormat format, byte[] customArgs) {
			ExportId id = new ExportId();
			// The export is done before this returns, so GetExportStatus reports Completed on its
			// first call; the DevExpress service exports in the background.
			DocumentStore.Add(id.Value, DocumentStore.Get<Document>(documentId.Value).Export(format == ExportFormat.Csv ? "," : "\t"));
			return id;
		}
		public ExportStatus GetExportStatus(ExportId exportId) {
			DocumentStore.Get<byte[]>(exportId.Value);
			return new ExportStatus { Completed = true };
		}
		public Stream GetExportedDocument(ExportId exportId) {
			return new MemoryStream(DocumentStore.Get<byte[]>(exportId.Value));
		}
	}
}

namespace DevExpress.Xpf.Printing.Service.Native.Services {
	/// <summary>
	/// Starts work on a new thread, with a state object that the caller's thread hands to it.
	/// </summary>
	public class ThreadFactoryService {
		public void Start(Action work) {
			object state = CreateParentThreadStateObject();
			new Thread(() => {
				ProcessChildThreadStateObject(state);
				work();
			}) { IsBackground = true }.Start();
		}
		protected virtual object CreateParentThreadStateObject() {
			return null;
		}
		protected virtual void ProcessChildThreadStateObject(object stateObject) {
		}
	}
}

namespace DevExpress.XtraReports.Service.Common {
	public interface IDocumentBuilder {
		void Build();
	}
	public class DocumentBuilder : IDocumentBuilder {
		readonly DocumentId documentId;
		readonly XtraReport report;
		readonly PageData pageData;
		public DocumentBuilder(DocumentId documentId, XtraReport report, PageData pageData) {
			this.documentId = documentId;
			this.report = report;
			this.pageData = pageData;
		}
		/// <summary>
		/// Creates the report's document and stores its pages.
		/// </summary>
		public virtual void Build() {
			Document document = DocumentStore.Get<Document>(documentId.Value);
			document.RowsPerPage = pageData.RowsPerPage;
			document.Rows = report.CreateDocument();
		}
	}
}

namespace DevExpress.XtraReports.Service.Native {
	public class DocumentBuildService {
		/// <summary>
		/// Runs the build on a thread of XRServiceContainer.ThreadFactory; an exception becomes the build's fault.
		/// </summary>
		public void StartBuild(DocumentId documentId, XtraReport report, PageData pageData) {
			Document document = DocumentStore.Get<Document>(documentId.Value);
			IDocumentBuilder builder = CreateDocumentBuilder(documentId, report, pageData);
			XRServiceContainer.ThreadFactory.Start(() => {
				try {
					builder.Build();
				} catch(Exception e) {
					document.Fault = e.Message;
				}
				document.Completed = true;
			});
		}
		protected virtual IDocumentBuilder CreateDocumentBuilder(DocumentId documentId, XtraReport report, PageData pageData) {
			return new DocumentBuilder(documentId, report, pageData);
		}
	}
}

namespace DevExpress.XtraReports.Service.Native.Services {
	public static class XRServiceContainer {
		public static DocumentBuildService Builder { get; set; } = new DocumentBuildService();
		public static ThreadFactoryService ThreadFactory { get; set; } = new ThreadFactoryService();
	}
}

namespace DevExpress.XtraReports.Service {
	public class ReportService : ExportService, IDisposable {
		public ReportService() {
			AttachVersionHeaderToResponse();
		}
		public ReportParameterContainer GetReportInformation(string reportName) {
			return new ReportParameterContainer {
				Parameters = CollectParameters(CreateReportByName(reportName))
					.Select(p => new ParameterStub { Path = p.Path, Value = p.Parameter.Value }).ToArray()
			};
		}
		/// <summary>
		/// Sets each given value on the parameter with the same path and starts the build; returns at once.
		/// </summary>
		public DocumentId StartBuild(string reportName, IEnumerable<ParameterStub> parameters, byte[] customArgs) {
			XtraReport report = CreateReportByName(reportName);
			List<ParameterPath> paths = CollectParameters(report);
			foreach(ParameterStub stub in parameters ?? Enumerable.Empty<ParameterStub>()) {
				foreach(ParameterPath path in paths.Where(p => p.Path == stub.Path))
					path.Parameter.Value = stub.Value;
			}
			DocumentId id = new DocumentId();
			DocumentStore.Add(id.Value, new Document { Name = report.Name });
			XRServiceContainer.Builder.StartBuild(id, report, new PageData());
			return id;
		}
		public void StopBuild(DocumentId documentId) {
			DocumentStore.Get<Document>(documentId.Value).Stopped = true;
		}
		public BuildStatus GetBuildStatus(DocumentId documentId) {
			Document document = DocumentStore.Get<Document>(documentId.Value);
			return new BuildStatus {
				Completed = document.Completed || document.Stopped,
				Fault = document.Stopped ? "The build was stopped." : document.Fault,
				PageCount = document.PageCount
			};
		}
		public Stream GetPage(DocumentId documentId, int pageIndex) {
			Document document = DocumentStore.Get<Document>(documentId.Value);
			return new MemoryStream(document.Export("\t", pageIndex * document.RowsPerPage, document.RowsPerPage));
		}
		public DocumentData GetDocumentData(DocumentId documentId) {
			Document document = DocumentStore.Get<Document>(documentId.Value);
			return new DocumentData { Name = document.Name, PageCount = document.PageCount };
		}
		public PrintId StartPrint(DocumentId documentId) {
			PrintId id = new PrintId();
			// Printed at once here too, unlike the DevExpress service.
			DocumentStore.Add(id.Value, DocumentStore.Get<Document>(documentId.Value).Export("\t"));
			return id;
		}
		public void StopPrint(PrintId printId) {
			DocumentStore.Remove(printId.Value);
		}
		public PrintStatus GetPrintStatus(PrintId printId) {
			DocumentStore.Get<byte[]>(printId.Value);
			return new PrintStatus { Completed = true };
		}
		public Stream GetPrintDocument(PrintId printId) {
			return new MemoryStream(DocumentStore.Get<byte[]>(printId.Value));
		}
		List<ParameterPath> CollectParameters(XtraReport report) {
			return CreateNestedParameterCollector().Collect(report);
		}
		/// <summary>
		/// Creates the report whose full type name is given, from the loaded assemblies.
		/// </summary>
		protected virtual XtraReport CreateReportByName(string reportName) {
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(reportName)).FirstOrDefault(t => t != null);
			if(type == null)
				throw new InvalidOperationException(string.Format("Cannot find the report type '{0}'.", reportName));
			return (XtraReport)Activator.CreateInstance(type);
		}
		protected virtual NestedParameterCollector CreateNestedParameterCollector() {
			return new NestedParameterCollector();
		}
		protected virtual void AttachVersionHeaderToResponse() {
		}
		public void Dispose() {
		}
	}
}
