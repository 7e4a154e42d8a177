namespace DevExpress.XtraReports.Native {
	/// <summary>
	/// An object containing bunch of strings that are used to get access to API of LightSwitch
	/// </summary>
	public static class LSConstants {
		/// <summary>
		/// A name of LightSwitch type that's responsible for working with a SQL database.
		/// </summary>
		public const string DataWorkspaceTypeName = "LightSwitchApplication.DataWorkspace";
		/// <summary>
		/// A name of LightSwitch domain service property that's responsible for getting report windows launched
		/// </summary>
		public const string XtraReportsDomainServicePropertyName = "XtraReportsServiceData";
		/// <summary>
		/// A name of XtraReports.Service LightSwitch implementation.
		/// </summary>
		public const string XtraReportsDomainServiceTypeName = "LightSwitchApplication.Implementation.XtraReportsServiceDataDomainService";
		/// <summary>
		/// A name of LightSwitch extension property used in report property collection.
		/// </summary>
		public const string ExtensionPropertyDataSourceName = "XtraReportsForLightSwitchDataSourceName";
		/// <summary>
		/// A name of LightSwitch extension property used in report property collection.
		/// </summary>
		public const string ExtensionPropertyCollectionName = "XtraReportsForLightSwitchCollectionName";
	}
}
