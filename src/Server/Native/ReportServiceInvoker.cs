/*
 * Runs one report-service call carried in a message envelope and writes the reply back into the
 * same envelope. The base64 content is decoded into an object array. Its first element names the
 * method, and the remaining elements are passed to a mapped lambda that calls a fresh
 * LightSwitchReportService. The result is serialized with DataContractSerializer and
 * base64-encoded. Stream results are first read into bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;
using DevExpress.XtraPrinting;
using DevExpress.Xpf.Printing.Service;
using DevExpress.Xpf.Printing.Service.DataContracts;
using DevExpress.Xpf.Printing.Service.Native.Services;
using DevExpress.XtraReports.Service.DataContracts;
using DevExpress.XtraReports.LightSwitch.Server.Entities;

namespace DevExpress.XtraReports.LightSwitch.Server.Native {
	static class ReportServiceInvoker {
		/// <summary>
		/// Each lambda casts its arguments by position, so a wrong order or type throws
		/// InvalidCastException. A name that is not in the map throws KeyNotFoundException in
		/// Invoke. Methods with no return value return null, and that null is then serialized.
		/// </summary>
		static readonly Dictionary<string, Func<LightSwitchReportService, object[], object>> methodMapping;
		static ReportServiceInvoker() {
			methodMapping = new Dictionary<string, Func<LightSwitchReportService, object[], object>>() { 
				{ "GetReportInformation", (s, args) => { return s.GetReportInformation((string)args[0]); } },
				{ "StartBuild", (s, args) => { return s.StartBuild((string)args[0], (IEnumerable<ParameterStub>)args[1], (byte[])args[2]); } },
				{ "StopBuild", (s, args) => { s.StopBuild((DocumentId)args[0]); return null; } },
				{ "GetBuildStatus", (s, args) => { return s.GetBuildStatus((DocumentId)args[0]); } },
				{ "GetPage", (s, args) => { return s.GetPage((DocumentId)args[0], (int)args[1]); } },
				{ "GetDocumentData", (s, args) => { return s.GetDocumentData((DocumentId)args[0]); } },
				{ "ClearDocument", (s, args) => { ((ExportService)s).ClearDocument((DocumentId)args[0]); return null; } },
				{ "StartPrint", (s, args) => { return s.StartPrint((DocumentId)args[0]); } },
				{ "StopPrint", (s, args) => { s.StopPrint((PrintId)args[0]); return null; } },
				{ "GetPrintStatus", (s, args) => { return s.GetPrintStatus((PrintId)args[0]); } },
				{ "GetPrintDocument", (s, args) => { return s.GetPrintDocument((PrintId)args[0]); } },
				{ "StartExport", (s, args) => { return ((ExportService)s).StartExport((DocumentId)args[0], (ExportFormat)args[1], (byte[])args[2]); } },
				{ "GetExportStatus", (s, args) => { return ((ExportService)s).GetExportStatus((ExportId)args[0]); } },
				{ "GetExportedDocument", (s, args) => { return ((ExportService)s).GetExportedDocument((ExportId)args[0]); } },
			};
			// Known types are registered in the static constructor so they are in place before any
			// CreateSerializer call reads them.
			PrintingServiceKnownTypeContainer.RegisterKnownTypes(DataContractKnownTypes.Enumerate());
		}
		static DataContractSerializer CreateSerializer(Type type) {
			return new DataContractSerializer(type, PrintingServiceKnownTypeContainer.GetKnownTypes(null));
		}

		internal static Dictionary<string, Func<LightSwitchReportService, object[], object>> MethodMapping {
			get { return methodMapping; }
		}

		public static void Invoke(MessageEnvelope message) {
			object[] args = GetArguments(message.Content);
			// An empty argument array fails here with IndexOutOfRangeException, before GetTail
			// runs.
			string methodKey = (string)args[0];
			object[] tail = GetTail(args);

			using(LightSwitchReportService service = new LightSwitchReportService()) {
				object result = methodMapping[methodKey].Invoke(service, tail);
				// The result is serialized inside the using block, so a returned Stream is read
				// before the service is disposed.
				message.Content = CreateResult(result);
			}
		}

		internal static object[] GetArguments(string argumentBase64) {
			byte[] bytes = Convert.FromBase64String(argumentBase64);
			using(MemoryStream stream = new MemoryStream(bytes))
				return (object[])CreateSerializer(typeof(object[])).ReadObject(stream);
		}
		internal static string CreateResult(object result) {
			Stream sourceStream = result as Stream;
			// A Stream cannot be data-contract serialized directly, so its contents are sent as a
			// byte array.
			if(sourceStream != null) {
				result = ReadStream(sourceStream);
			}
			byte[] bytes = SerializeObject(result);
			return Convert.ToBase64String(bytes);
		}
		static byte[] ReadStream(Stream stream) {
			using(MemoryStream target = new MemoryStream()) {
				byte[] buffer = new byte[32768];
				int read;
				// Reads until Read returns 0, copying at most 32768 bytes per pass.
				while((read = stream.Read(buffer, 0, buffer.Length)) > 0) {
					target.Write(buffer, 0, read);
				}
				return target.ToArray();
			}
		}
		static byte[] SerializeObject(object graph) {
			using(MemoryStream stream = new MemoryStream()) {
				// The graph is serialized as object, so its runtime type must be among the
				// registered known types.
				CreateSerializer(typeof(object)).WriteObject(stream, graph);
				return stream.ToArray();
			}
		}
		/// <summary>
		/// This drops the method key. For example, ["GetPage", id, 3] becomes [id, 3].
		/// </summary>
		internal static object[] GetTail(object[] array) {
			object[] result = new object[array.Length - 1];
			Array.Copy(array, 1, result, 0, result.Length);
			return result;
		}
	}
}
