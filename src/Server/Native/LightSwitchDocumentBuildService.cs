/*
 * Document build service that overrides only builder creation, so each document is built by a
 * LightSwitchDocumentBuilder from the document id, report and page data.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.Service.Native;
using DevExpress.XtraReports.Service;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Printing.Service.DataContracts;
using DevExpress.XtraReports.Service.Native.Services;

namespace DevExpress.XtraReports.LightSwitch.Server.Native {
	class LightSwitchDocumentBuildService : DocumentBuildService {
		protected override Service.Common.IDocumentBuilder CreateDocumentBuilder(DocumentId documentId, XtraReport report, PageData pageData) {
			return new LightSwitchDocumentBuilder(documentId, report, pageData);
		}
	}
}
