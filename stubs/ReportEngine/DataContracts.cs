// Stand-in for the report engine's data contracts: what the report service's calls
// take and give, written and read by DataContractSerializer.
using System;
using System.Runtime.Serialization;

namespace DevExpress.Xpf.Printing.Service.DataContracts {
	[DataContract]
	public class DocumentId {
		[DataMember]
		public string Value { get; set; } = Guid.NewGuid().ToString();
	}
	[DataContract]
	public class ExportId {
		[DataMember]
		public string Value { get; set; } = Guid.NewGuid().ToString();
	}
	[DataContract]
	public class ExportStatus {
		[DataMember]
		public bool Completed { get; set; }
	}
}

namespace DevExpress.XtraReports.Service.DataContracts {
	[DataContract]
	public class PrintId {
		[DataMember]
		public string Value { get; set; } = Guid.NewGuid().ToString();
	}
	[DataContract]
	public class ParameterStub {
		[DataMember]
		public string Path { get; set; }
		[DataMember]
		public object Value { get; set; }
	}
	[DataContract]
	public class ReportParameterContainer {
		[DataMember]
		public ParameterStub[] Parameters { get; set; }
	}
	[DataContract]
	public class BuildStatus {
		[DataMember]
		public bool Completed { get; set; }
		[DataMember]
		public string Fault { get; set; }
		[DataMember]
		public int PageCount { get; set; }
	}
	[DataContract]
	public class PrintStatus {
		[DataMember]
		public bool Completed { get; set; }
	}
	[DataContract]
	public class DocumentData {
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public int PageCount { get; set; }
	}
}

namespace DevExpress.XtraPrinting {
	/// <summary>
	/// This stub has only Txt and Csv, whereas DevExpress's ExportFormat also has formats such as
	/// Pdf and Xlsx.
	/// </summary>
	public enum ExportFormat {
		Txt,
		Csv
	}
	public enum ExportOptionKind {
	}
}

namespace DevExpress.XtraPrinting.Native {
	/// <summary>
	/// The page settings that a document is laid out with.
	/// </summary>
	[DataContract]
	public class PageData {
		[DataMember]
		public int RowsPerPage { get; set; } = 20;
	}
}
