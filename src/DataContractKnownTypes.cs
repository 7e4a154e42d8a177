/*
 * Yields a fixed sequence of service contract types: document, print and export ids, parameter
 * containers and stubs, build, export and print statuses, document data, byte arrays and export
 * enums.
 */
using DevExpress.XtraReports.Service.DataContracts;
using DevExpress.XtraReports.Service;
using System.Collections.Generic;
using System;

namespace DevExpress.XtraReports.LightSwitch {
	static class DataContractKnownTypes {
		/// <summary>
		/// An iterator, so each enumeration starts again from the first type. ParameterStub and
		/// ParameterStub[] are both listed because an array is a distinct Type.
		/// </summary>
		public static IEnumerable<Type> Enumerate() {
			yield return typeof(DevExpress.Xpf.Printing.Service.DataContracts.DocumentId);
			yield return typeof(DevExpress.XtraReports.Service.DataContracts.PrintId);
			yield return typeof(DevExpress.Xpf.Printing.Service.DataContracts.ExportId);
			yield return typeof(DevExpress.XtraReports.Service.DataContracts.ReportParameterContainer);
			yield return typeof(DevExpress.XtraReports.Service.DataContracts.ParameterStub);
			yield return typeof(DevExpress.XtraReports.Service.DataContracts.ParameterStub[]);
			yield return typeof(byte[]);
			yield return typeof(DevExpress.XtraPrinting.ExportFormat);
			yield return typeof(DevExpress.XtraReports.Service.DataContracts.BuildStatus);
			yield return typeof(DevExpress.Xpf.Printing.Service.DataContracts.ExportStatus);
			yield return typeof(DevExpress.XtraReports.Service.DataContracts.DocumentData);
			yield return typeof(DevExpress.XtraPrinting.ExportOptionKind);
			yield return typeof(DevExpress.XtraReports.Service.DataContracts.PrintStatus);
		}
	}
}
