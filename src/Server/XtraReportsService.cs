using System.Linq;
using System.ServiceModel.DomainServices.Server;
using System.Collections.Generic;
using DevExpress.XtraReports.LightSwitch.Server.Entities;
using DevExpress.XtraReports;
using System;

namespace DevExpress.XtraReports.LightSwitch.Server {
	using DevExpress.Xpf.Printing.Service.Native;
	using DevExpress.XtraReports.LightSwitch.Server.Native;
	using DevExpress.XtraReports.LightSwitch.Server.Native.Services;
	using DevExpress.XtraReports.Service.Native.Services;

	/// <summary>
	/// Domain service for using with XtraReports for LightSwitch
	/// </summary>
	public class XtraReportsService : DomainService {
		/// <summary>
		/// Runs once per AppDomain, before the first instance, so the shared container is
		/// configured before any message is processed.
		/// </summary>
		static XtraReportsService() {
			LightSwitchDataSource.FillDataSource += new EventHandler<FillDataSourceEventArgs>(DataSupplier.FillDataSource);
			XRServiceContainer.Builder = new LightSwitchDocumentBuildService();
			XRServiceContainer.ThreadFactory = new ThreadWebFactoryService();
		}
		/// <summary>
		/// As usual, the sub should do nothing. But it is required by LightSwitch.
		/// </summary>
		[Query(IsDefault = true)]
		public IQueryable<MessageEnvelope> GetMessageEnvelopes() {
			// Always empty, because envelopes are never stored and only carry a call.
			return new List<MessageEnvelope>().AsQueryable();
		}
		/// <summary>
		/// Processes the incoming message by invoking the requested report service method and storing its result in the message.
		/// </summary>
		/// <param name="envelope"><see cref="DevExpress.XtraReports.LightSwitch.Server.Entities.MessageEnvelope"/> that contains information about the current service method call.</param>
		public void InsertMessageEnvelope(MessageEnvelope envelope) {
			// Inserting an envelope is how a call arrives. Invoke overwrites its content with the
			// serialized result.
			ReportServiceInvoker.Invoke(envelope);
		}
		/// <summary>
		/// As usual, the sub should do nothing. But it is required by LightSwitch.
		/// </summary>
		public void DeleteMessageEnvelope(MessageEnvelope envelope) {
		}
	}
}
